// Stand-in for UnityEngine.RuntimeAnimatorController (Unity engine host): an animator controller asset.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }
}
