/*
 * Builds an in-memory text tree for one language from its settings. LanguagePack takes the key and
 * GUI XML from a LanguagePackSetting and makes a root node whose children are the roots of each
 * text-pack tree. Each LanguagePackNode copies its setting node recursively, so leaves hold
 * key-to-text dictionaries and inner nodes hold only children. A lookup walks a block path to a
 * node, then reads a text key from that node.
 */
using Utility.TreeModel;
using System.Collections.Generic;

namespace Utility.GameSystem.LocalizationSystem
{
    public class LanguagePack : BaseTree_Dict<LanguagePackNode>
    {
        public string Key { get; }

        public string FairyGuiXml { get; }

        public LanguagePack(LanguagePackSetting setting)
        {
            Key = setting.Key;
            FairyGuiXml = setting.FairyGuiXml;
            Root = new LanguagePackNode(setting.TextPacks);
        }

        public LanguagePackNode GetBlock(string path)
        {
            return Root.GetDescendant(path);
        }

        public string GetText(string blockPath, string textKey)
        {
            // Returns null when the block path does not resolve, because the null-conditional then
            // skips the call.
            return GetBlock(blockPath)?.GetText(textKey);
        }
    }

    public class LanguagePackNode : TreeNode_Dict<LanguagePackNode>
    {
        public Dictionary<string, string> Texts { get; } = new Dictionary<string, string>();

        public LanguagePackNode(List<LanguagePackTreeSetting> treeSettings)
        {
            foreach (var treeSetting in treeSettings)
            {
                // Each tree setting adds one child keyed by its root node's key, and that root
                // becomes the child itself rather than being wrapped.
                AddChild(treeSetting.GetRoot().Key, new LanguagePackNode(treeSetting.GetRoot()));
            }
        }

        public LanguagePackNode(LanguagePackTreeNodeSetting nodeSetting)
        {
            Texts = new Dictionary<string, string>();
            nodeKey = nodeSetting.Key;
            if (nodeSetting.IsLeaf())
            {
                Texts.Clear();
                Texts.AddRangeUnique(nodeSetting.TextDictionary);
            }
            else
            {
                foreach (var childSetting in nodeSetting.ChildList)
                {
                    AddChild(childSetting.Key, new LanguagePackNode(childSetting));
                }
            }
        }

        public string GetText(string key)
        {
            // Only leaves carry texts, so asking an inner node yields null.
            if (!IsLeaf()) return null;
            return Texts.TryGetValue(key);
        }
    }
}
