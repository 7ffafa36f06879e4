// Stand-in for the Editor Toolbox enum ButtonActivityType (third-party, editor only): when an
// EditorButton can be pressed.
namespace UnityEngine
{
    public enum ButtonActivityType
    {
        OnPlayMode,
    }
}
