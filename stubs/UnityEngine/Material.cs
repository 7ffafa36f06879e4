// Stand-in for UnityEngine.Material (Unity engine host): a material asset known by its name.
namespace UnityEngine
{
    public class Material : Object
    {
    }
}
