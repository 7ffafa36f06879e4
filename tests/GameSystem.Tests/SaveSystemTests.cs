/*
 * Runs the save layer against a fresh folder on disk and checks results through newly built
 * objects, so each assertion reflects what was written rather than what is held in memory. The
 * multi-file manager covers plain and encrypted files, the info record, deletion and backup
 * fallback, and GeneralSaveUtility keeps keyed values per context. PipelineSaveUtility rebuilds an
 * object graph through BaseSaveData classes, a custom BaseSaveManager tree is saved and rebuilt,
 * and pooled run contexts are reset on despawn. JsonUtility.Init and the data path must be set
 * before any manager is built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Utility.GameSystem;
using Utility.GameSystem.SaveSystem;
using Utility.Json;
using Utility.PoolSystem;
using Xunit;

namespace GameSystem.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, as these need since the data path, save
    /// utilities and pools are global.
    /// </summary>
    [Collection("Global")]
    public class SaveSystemTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own Guid-named folder.
        /// </summary>
        public SaveSystemTests()
        {
            JsonUtility.Init();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "gs-save-" + Guid.NewGuid());
        }

        /// <summary>
        /// Mirrors the layout the managers write: a tree named Slots lands in
        /// &lt;temp&gt;/gs-save-&lt;guid&gt;/Save/Slots, so tests can damage or check files
        /// directly.
        /// </summary>
        private static string SaveDir(string name) => Path.Combine(Application.persistentDataPath, "Save", name);

        /// <summary>
        /// Every call declares the same Slots tree, so a new manager over the same folder acts as a
        /// restarted game; the pass phrase only reaches the encrypted secret file.
        /// </summary>
        private static MultipleFilesSaveManager<List<int>> NewManager(string passPhrase = "")
        {
            var manager = new MultipleFilesSaveManager<List<int>>();
            manager.InitSaveTree(new MultipleSaveFilesInfo("Slots",
                new SaveFileInfo { fileName = "plain" },
                new SaveFileInfo { fileName = "secret", enableEncrypt = true, passPhrase = passPhrase }));
            return manager;
        }

        [Fact]
        public void MultipleFilesSaveManager_SavesLoadsAndDeletesAcrossManagers()
        {
            var manager = NewManager("pw");
            manager.SaveData("plain", new List<int> { 1, 2 });
            manager.SaveData("secret", new List<int> { 3 });
            manager.SetSaveInfo();
            NewManager("pw").SetSaveInfo(); // a session that loads no slot writes only the Info

            var restarted = NewManager("pw");
            Assert.Equal(new[] { 1, 2 }, restarted.LoadData("plain"));
            Assert.Equal(new[] { 3 }, restarted.LoadData("secret"));
            // A manager whose secret file uses another pass phrase gets null for it rather than an
            // exception.
            Assert.Null(NewManager("wrong").LoadData("secret"));
            Assert.Equal(UnityEngine.Application.version,
                restarted.GetSaveInfo(new MultipleSaveFilesInfo("Slots")).version);

            restarted.DeleteData("plain");
            Assert.Null(NewManager("pw").LoadData("plain"));
        }

        [Fact]
        public void MultipleFilesSaveManager_DamagedFileFallsBackToBackup()
        {
            var manager = NewManager();
            // The second save of plain keeps the first as backup, so once the main file holds
            // broken JSON a fresh manager loads [1], not [2] and not null.
            manager.SaveData("plain", new List<int> { 1 });
            manager.SaveData("plain", new List<int> { 2 });
            File.WriteAllText(Path.Combine(SaveDir("Slots"), "plain"), "{ broken");

            Assert.Equal(new[] { 1 }, NewManager().LoadData("plain"));
        }

        private class Prefs
        {
            public int volume;
        }

        [Fact]
        public void GeneralSaveUtility_StoresObjectsByKeyAndReloads()
        {
            // Before InitContext declares the Prefs tree, loads return false instead of throwing,
            // and an unknown context name fails the same way.
            Assert.False(GeneralSaveUtility.LoadObject("prefs", "audio", out Prefs _));
            GeneralSaveUtility.InitContext(new MultipleSaveFilesInfo("Prefs", new SaveFileInfo { fileName = "prefs" }));
            Assert.False(GeneralSaveUtility.LoadObject("unknown", "audio", out Prefs _));
            GeneralSaveUtility.LoadContext("prefs"); // not on disk yet: an empty context
            Assert.False(GeneralSaveUtility.LoadObject("prefs", "audio", out Prefs _));

            GeneralSaveUtility.SaveObject("prefs", new Prefs { volume = 7 }, "audio");
            GeneralSaveUtility.SaveObject("prefs", new Prefs { volume = 9 }, "music");
            GeneralSaveUtility.SaveObject("prefs", "en", "language");
            GeneralSaveUtility.SaveObject("prefs", 3, "count");
            GeneralSaveUtility.DeleteObject<Prefs>("prefs", "music");
            // Only what the context holds at this point reaches the disk: audio at volume 7, a
            // string, an int and no music entry.
            GeneralSaveUtility.SaveContexts();
            // This edit stays in memory; LoadContext below replaces the context from disk, so the
            // reload sees volume 7, not 1.
            GeneralSaveUtility.SaveObject("prefs", new Prefs { volume = 1 }, "audio");

            GeneralSaveUtility.LoadContext("prefs");
            Assert.True(GeneralSaveUtility.LoadObjects("prefs", out Prefs[] prefs));
            Assert.Equal(7, prefs.Single().volume);
            Assert.True(GeneralSaveUtility.LoadObject("prefs", "language", out string language));
            Assert.Equal("en", language);
            Assert.True(GeneralSaveUtility.LoadObject("prefs", "count", out int count));
            Assert.Equal(3, count);
        }

        private class Node : ISavable
        {
            public string name;
            public List<Node> links = new List<Node>();
            public Type SaveDataType => typeof(NodeData);
        }

        /// <summary>
        /// Holds a Node's saved form, its name plus its links turned into NodeData through the
        /// context; on load, links to the same saved node resolve to one instance, cycles included,
        /// as the graph test checks.
        /// </summary>
        private class NodeData : BaseSaveData<Node>
        {
            public string name;
            public List<NodeData> links = new List<NodeData>();

            protected override void OnSaveData(SaveContext context)
            {
                name = Obj.name;
                context.SaveDatas(Obj.links, links);
            }

            protected override void OnLoadObj(LoadContext context)
            {
                Obj.name = name;
                foreach (var link in links) Obj.links.Add(context.LoadObj<Node>(link));
            }

            public override bool IsValid() => name != null;
        }

        [Fact]
        public void PipelineSaveUtility_KeepsSharedAndCyclicReferences()
        {
            // A graph with shared and cyclic links: root points to a and b, a to b, and b back to
            // a and to root.
            var root = new Node { name = "root" };
            var a = new Node { name = "a" };
            var b = new Node { name = "b" };
            root.links.AddRange(new[] { a, b });
            a.links.Add(b);
            b.links.AddRange(new[] { a, root });

            PipelineSaveUtility.InitContext(new MultipleSaveFilesInfo("Game", new SaveFileInfo { fileName = "slot" }));
            PipelineSaveUtility.SaveObject(root, "slot");
            var (first, second) = (new Node(), new Node());
            PipelineSaveUtility.LoadObject(first, "slot");
            PipelineSaveUtility.LoadObject(second, "slot");
            Assert.NotSame(first.links[0], second.links[0]); // neither the live a nor the last load's
            // SaveContexts writes to disk and LoadContext reads it back, so the checks below run
            // on data that went through a file.
            PipelineSaveUtility.SaveContexts();
            PipelineSaveUtility.LoadContext("slot");
            Assert.True(PipelineSaveUtility.CheckObject("slot"));

            var loaded = new Node();
            Assert.True(PipelineSaveUtility.LoadObject(loaded, "slot"));
            var (la, lb) = (loaded.links[0], loaded.links[1]);
            Assert.Equal(new[] { "root", "a", "b" }, new[] { loaded.name, la.name, lb.name });
            // The loaded graph is made of new objects, yet inside it b is shared by root and a,
            // and b links back to a and to the loaded root.
            Assert.NotSame(a, la);
            Assert.Same(lb, la.links.Single());
            Assert.Same(la, lb.links[0]);
            Assert.Same(loaded, lb.links[1]);
        }

        /// <summary>
        /// Declares World with a fixed Settings file and a Slots group whose children are
        /// SaveNode_File&lt;int&gt; nodes added at run time.
        /// </summary>
        private class TreeManager : BaseSaveManager
        {
            public SaveNode_Directory Tree => Root;

            protected override void InitSaveTree(SaveNode_Directory root)
            {
                var world = root.AddNewDirectory("World");
                world.AddFileNode<string>("Settings");
                world.AddNewChildGroup("Slots", typeof(SaveNode_File<int>));
            }
        }

        [Fact]
        public void BaseSaveManager_CustomTreeSavesAndRebuildsFromDisk()
        {
            var world = new TreeManager().Tree.GetDirectory("World");
            Assert.False(world.Exist());
            ((SaveNode_File<string>)world.GetFile("Settings")).DataObj = "hard";
            var slot = (SaveNode_File<int>)world.GetDirectory<SaveNode_ChildGroup>("Slots").AddChild("one");
            slot.DataObj = 5;
            world.Save();
            Assert.True(world.Exist());

            // LoadInfo then LoadData bring back from disk the slot named one, which the declared
            // tree does not contain.
            var tree = new TreeManager().Tree;
            Assert.True(tree.LoadInfo());
            Assert.True(tree.LoadData());
            var loaded = tree.GetDirectory("World");
            Assert.Equal("hard", ((SaveNode_File<string>)loaded.GetFile("Settings")).DataObj);
            Assert.Equal(5, ((SaveNode_File<int>)loaded.GetDirectory("Slots").GetFile("one")).DataObj);

            loaded.GetDirectory("Slots").Delete();
            Assert.False(Directory.Exists(Path.Combine(SaveDir("World"), "Slots")));
        }

        private class RunParam : BaseRunContext<RunParam, RunResult>.BaseParam
        {
            public int value;
            public override void Reset() => value = 0;
        }

        private class RunResult : BaseRunContext<RunParam, RunResult>.BaseResult
        {
            public string text;
            public override void Reset() => text = null;
        }

        private class Run : BaseRunContext<RunParam, RunResult>
        {
        }

        [Fact]
        public void BaseRunContext_DespawnResetsParamAndResult()
        {
            // The pool hands back the despawned instance itself, and Despawn has run Reset on both
            // param and result, so value is 0 and text null.
            var run = SimplePools.Spawn<Run>();
            run.param.value = 4;
            run.result.text = "done";
            run.Despawn();

            var again = SimplePools.Spawn<Run>();
            Assert.Same(run, again);
            Assert.Equal(0, again.param.value);
            Assert.Null(again.result.text);
        }
    }
}
