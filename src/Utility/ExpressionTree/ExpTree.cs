using System.Collections.Generic;

namespace Utility.ExpressionTree
{
    /// <summary>
    /// A runnable tree spawned from its setting. Execute runs the root's children in order; a
    /// bool node among them is a guard whose false Value stops the rest.
    /// </summary>
    public class ExpTree
    {
        private readonly List<ExpTreeNode> m_nodes = new List<ExpTreeNode>();

        public string Name { get; set; }

        public static T SpawnTree<T>(ExpTreeSetting setting) where T : ExpTree, new()
        {
            var tree = new T();
            foreach (var child in setting.SettingObject.Root.children)
            {
                tree.m_nodes.Add(child.SpawnNode());
            }

            return tree;
        }

        public void Execute(ExpTreeContext context)
        {
            context.Logger?.AppendLine(Name);
            foreach (var node in m_nodes)
            {
                node.Execute(context);
                if (node is BoolNode boolNode && !boolNode.Value)
                {
                    return;
                }
            }
        }
    }
}
