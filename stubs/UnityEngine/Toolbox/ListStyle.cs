// Stand-in for the Editor Toolbox list style (editor only): how a reorderable list is drawn.
namespace UnityEngine
{
    public enum ListStyle
    {
        Lined,
    }
}
