namespace Utility.TreeModel
{
    public static class TreeNodeUtility
    {
        public const char PathSeparator = '/';

        /// <summary>
        /// Removes every child of the node; recursive also empties the children's own subtrees.
        /// </summary>
        public static void RemoveAllChild<TNode>(BaseTreeNode_Dict<TNode> node, bool recursive)
            where TNode : BaseTreeNode_Dict<TNode>
        {
            node.ClearChildren(recursive);
        }

        /// <summary>
        /// Joins two node paths with the separator that child lookups split on.
        /// </summary>
        public static string CombinePath(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1)) return path2;
            if (string.IsNullOrEmpty(path2)) return path1;
            return path1 + PathSeparator + path2;
        }
    }
}
