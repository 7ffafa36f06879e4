/*
 * Builds the save tree lazily. The first read of Root creates a directory node at
 * SaveRootDirectory/Name_SaveDirectory, initialises it with this manager, and then hands it to
 * InitSaveTree so a subclass can add its nodes.
 */
using Utility.SettingSystem;

namespace Utility.GameSystem.SaveSystem
{
    public abstract class BaseSaveManager
    {
        private SaveNode_Directory m_root;


        protected abstract void InitSaveTree(SaveNode_Directory root);
        

        public virtual string SaveRootDirectory => UnityEngine.Application.persistentDataPath;

        public virtual string Name_SaveDirectory => "Save";

        protected SaveNode_Directory Root
        {
            get
            {
                if (m_root == null)
                {
                    var rootDirectory = PathUtility.Combine(SaveRootDirectory, Name_SaveDirectory);

                    // m_root is assigned before InitSaveTree runs, so any Root access inside that
                    // override returns this node instead of recursing.
                    m_root = new SaveNode_Directory();
                    m_root.Init(this, rootDirectory);

                    InitSaveTree(m_root);
                }

                return m_root;
            }
        }
    }
}
