// Stand-in for UnityEngine.KeyCode (Unity engine host): the keys the project reads.
namespace UnityEngine
{
    public enum KeyCode
    {
        Space = 32,
        E = 101,
        F = 102,
        Q = 113,
        W = 119,
        Z = 122,
    }
}
