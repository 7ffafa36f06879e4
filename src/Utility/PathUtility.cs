/*
 * Joins two path parts through System.IO.Path.Combine and its separator rules.
 */
namespace Utility
{
    public static class PathUtility
    {
        public static string Combine(string path1, string path2)
        {
            return System.IO.Path.Combine(path1, path2);
        }
    }
}
