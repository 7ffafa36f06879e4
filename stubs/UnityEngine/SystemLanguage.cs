// Stand-in for UnityEngine.SystemLanguage (Unity engine host): the languages used here, with Unity's values.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10,
        ChineseSimplified = 40,
    }
}
