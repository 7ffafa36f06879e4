/*
 * String extensions that wrap text in tags; each returns the wrapped string, so calls chain with
 * the later call's tag outermost.
 */
namespace Utility.TextSystem.UnityRichText
{
    /// <summary>
    /// Unity rich text tags.
    /// </summary>
    public static class RichText
    {
        public static string Bold(this string text) => "<b>" + text + "</b>";

        public static string Color(this string text, UnityEngine.Color color)
        {
            // Clamps a channel to 0..1 and rounds it to 0..255: 0.5 gives 127.5 + 0.5, truncated
            // to 128, written 80.
            int Byte(float value) => (int)(UnityEngine.Mathf.Clamp01(value) * 255 + 0.5f);
            return $"<color=#{Byte(color.r):X2}{Byte(color.g):X2}{Byte(color.b):X2}{Byte(color.a):X2}>{text}</color>";
        }
    }
}
