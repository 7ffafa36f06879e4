/*
 * A tree of nodes that mirrors save folders and files, where each node knows its manager and full
 * path. Directory nodes pass Save, LoadData and LoadInfo on to their children; LoadInfo fully
 * loads only children keyed "Info" and recurses into the rest. SaveNode_Directory's factory
 * methods combine the child path and call Init before inserting the node. SaveNode_ChildGroup
 * instead rebuilds its children from what is on disk whenever LoadInfo runs.
 */
using System.IO;
using Utility.GameSystem.SaveSystem.Internal;
using Utility.TreeModel;

namespace Utility.GameSystem.SaveSystem
{
    public abstract class SaveNode : BaseTreeNode_Dict<SaveNode>
    {
        public BaseSaveManager Manager { get; private set; }
        public string Path { get; private set; }
        
        /// <summary>
        /// Must run before any other member; Path and Manager stay null until it does.
        /// </summary>
        public virtual void Init(BaseSaveManager manager, string path)
        {
            Manager = manager;
            Path = path;
        }
        
        public abstract bool Exist();

        public abstract bool LoadInfo();
        public abstract bool LoadData();
        public abstract void Save();
        public abstract void Delete();
    }
}


namespace Utility.GameSystem.SaveSystem
{
    public abstract class SaveNode_BaseDirectory : SaveNode
    {
        protected DirectoryInfo dirInfo;

        public override void Init(BaseSaveManager manager, string path)
        {
            base.Init(manager, path);
            // The DirectoryInfo is built once from Path, so Exist, Delete and the child scans
            // depend on Init having run.
            dirInfo = new DirectoryInfo(Path);
        }
        
        
        public override bool Exist()
        {
            // DirectoryInfo caches its first answer, so it is refreshed to see folders made since.
            dirInfo.Refresh();
            return dirInfo.Exists;
        }


        public override void Save()
        {
            // No existence check is made here; each child handles its own writing.
            foreach (var node in childDict.Values) node.Save();
        }

        public override void Delete()
        {
            // The recursive delete removes every file and subfolder on disk, but in a plain
            // directory the child nodes stay in the tree.
            if (Exist()) dirInfo.Delete(true);
        }
        
        
        public SaveNode_File GetFile(string key)
        {
            // The cast throws InvalidCastException when the child under key is a different node
            // type.
            return (SaveNode_File)childDict.TryGetValue(key, false);
        }

        public SaveNode_BaseDirectory GetDirectory(string key)
        {
            return (SaveNode_BaseDirectory)childDict.TryGetValue(key, false);
        }

        public T GetDirectory<T>(string key) where T : SaveNode_BaseDirectory
        {
            return (T)childDict.TryGetValue(key, false);
        }

        /// <summary>
        /// Children keyed "Info" load their data, and every other child runs its own LoadInfo. A
        /// directory tree therefore reads all its info files without reading data files. False is
        /// returned only when this folder is missing; the children's results are ignored.
        /// </summary>
        public override bool LoadInfo()
        {
            if (!Exist()) return false;

            foreach (var kv in childDict)
            {
                if (kv.Key == "Info")
                {
                    kv.Value.LoadData();
                }
                else
                {
                    kv.Value.LoadInfo();
                }
            }

            return true;
        }

        /// <summary>
        /// The children's results are ignored; only this folder's existence decides the return
        /// value.
        /// </summary>
        public override bool LoadData()
        {
            if (!Exist()) return false;

            foreach (var kv in childDict)
            {
                kv.Value.LoadData();
            }

            return true;
        }
    }
}


namespace Utility.GameSystem.SaveSystem
{
    public class SaveNode_Directory : SaveNode_BaseDirectory
    {
        /// <summary>
        /// A duplicate key throws from Add after the node has already been initialised.
        /// </summary>
        public void Add(string key, SaveNode node)
        {
            var nodePath = PathUtility.Combine(Path, key);

            node.Init(Manager, nodePath);
            childDict.Add(key, node);
        }

        public SaveNode_Directory AddNewDirectory(string key)
        {
            var node = new SaveNode_Directory();
            Add(key, node);
            return node;
        }

        public SaveNode_Directory AddOrGetDirectory(string key)
        {
            // The cast throws if the existing child is not a SaveNode_Directory or a subclass of
            // it.
            if (childDict.ContainsKey(key)) return (SaveNode_Directory)childDict[key];

            return AddNewDirectory(key);
        }

        public SaveNode_DirectoryWithInfo<TInfo> AddNewDirectoryWithInfo<TInfo>(string key) where TInfo : SaveInfo
        {
            var node = new SaveNode_DirectoryWithInfo<TInfo>();
            Add(key, node);
            return node;
        }

        public SaveNode_ChildGroup AddNewChildGroup(string key, System.Type childType)
        {
            var node = new SaveNode_ChildGroup();
            Add(key, node);

            // The child type is checked after the node is already in the tree, so an invalid type
            // throws but leaves the node added.
            node.SetChildType(childType);
            return node;
        }


        public SaveNode_File AddFileNode(string key)
        {
            var node = new SaveNode_File();
            Add(key, node);
            return node;
        }

        public SaveNode_File<TData> AddFileNode<TData>(string key)
        {
            var node = new SaveNode_File<TData>();
            Add(key, node);
            return node;
        }

        /// <summary>
        /// The "Info" key is the same one LoadInfo and GetInfo look for; a second call on the same
        /// directory throws a duplicate-key error.
        /// </summary>
        public SaveNode_File<T> AddNewInfo<T>() where T : SaveInfo
        {
            var node = new SaveNode_File<T>();
            Add("Info", node);
            node.EnableEncrypt = false; //唯一不加密的File
            // Backups are turned off for the Info file as well.
            node.EnableBackUp = false;
            return node;
        }
    }
}


namespace Utility.GameSystem.SaveSystem
{
    public class SaveNode_DirectoryWithInfo<TInfo> : SaveNode_Directory where TInfo : SaveInfo
    {
        public override void Init(BaseSaveManager manager, string path)
        {
            base.Init(manager, path);
            // base.Init sets Path first, so the Info file gets the right combined path. Every such
            // directory has its Info node from the moment it is added to a parent.
            AddNewInfo<TInfo>();
        }


        public TInfo GetInfo()
        {
            var fileNode = (SaveNode_File)childDict.TryGetValue("Info", false);
            // Returns null when Info has been neither loaded nor set. The cast throws if the
            // stored value is not a TInfo.
            return (TInfo)fileNode.DataObj;
        }

        public void SetInfo(TInfo info)
        {
            var fileNode = (SaveNode_File)childDict.TryGetValue("Info", false);
            fileNode.DataObj = info;
        }
    }
}

namespace Utility.GameSystem.SaveSystem
{
    public class SaveNode_ChildGroup : SaveNode_BaseDirectory
    {
        private System.Type m_childType;


        
        public void SetChildType(System.Type type)
        {
            // Only concrete SaveNode subclasses are accepted. This has to run before AddChild or
            // RefreshChildNodes, because both rely on m_childType.
            if (!type.IsSubclassOf(typeof(SaveNode)) || type.IsAbstract)
            {
                throw new($"Invalid child type: {type}");
            }
            
            m_childType = type;
        }

        public SaveNode AddChild(string key)
        {
            // The child type needs a public parameterless constructor.
            var childNode = (SaveNode)System.Activator.CreateInstance(m_childType);

            var nodePath = PathUtility.Combine(Path, key);
            childNode.Init(Manager, nodePath);

            childDict.Add(key, childNode);
            return childNode;
        }

        private void RefreshChildNodes()
        {
            // Existing children are dropped first, so any in-memory data they held is lost on
            // every refresh.
            TreeNodeUtility.RemoveAllChild(this, true);

            if (!Exist()) return;

            // The two checks are independent: directory types take subfolders, file types take
            // files, and any other type gets no children.
            if (m_childType.IsOrSubclassOf(typeof(SaveNode_Directory)))
            {
                foreach (var info in dirInfo.GetDirectories())
                {
                    // Entries that SaveUtility.IsBackUp recognises are skipped; each remaining
                    // name, extension included, becomes the child key.
                    if (!SaveUtility.IsBackUp(info.Name)) AddChild(info.Name);
                }
            }

            if (m_childType.IsOrSubclassOf(typeof(SaveNode_File)))
            {
                foreach (var info in dirInfo.GetFiles())
                {
                    if (!SaveUtility.IsBackUp(info.Name)) AddChild(info.Name);
                }
            }
        }

        public override bool LoadInfo()
        {
            if (!Exist()) return false;

            RefreshChildNodes();

            // The base LoadInfo then loads each rebuilt child.
            return base.LoadInfo();
        }

        public override void Delete()
        {
            base.Delete();
            // The child nodes are removed too, so none is left pointing at a deleted path.
            TreeNodeUtility.RemoveAllChild(this, true);
        }
    }
}
