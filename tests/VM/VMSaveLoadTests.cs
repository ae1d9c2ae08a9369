using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using VM;
using Xunit;

namespace Tests
{
    public class VMSaveLoadTests
    {
        [Fact]
        public void SaveIsReadBackIntoFreshRoots()
        {
            var world = new VMTestWorld();
            var a = world.AddRoot<TestState>();
            var b = world.AddRoot<TestOtherState>();
            var shared = ScriptableObject.CreateInstance<TestItem>();
            shared.Label = "shared";
            (a.Number, a.Names, a.Item, a.Other, a.Asset) = (7, new List<string> { "x", "y" }, shared, b, world.Settings);
            (b.Number, b.Item) = (8, shared);

            bool saved = false, written = false;
            world.Owner.Factory.Create<VMGameSaveCommand>(world.Owner).Run("Slot", () => saved = true, () => written = true,
                Stopwatch.StartNew(), saveMetaValues: new[] { (world.Settings.MetaKeyGameID, "42") });
            Assert.True(saved && world.Manager.Saving);
            world.RunFrames(() => !world.Manager.Saving);
            Assert.True(written);
            Assert.True(VMSaveLoadCommandAbstract.IsFileExist(world.Settings, "Slot"));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Saves", "Slot.json")));

            var meta = world.Owner.Factory.Create<VMReadMetaCommand>().Run(world.Settings.RelativePathLoadFile);
            Assert.Equal("42", meta.Meta[world.Settings.MetaKeyGameID]);

            world.Roots.Roots.Clear();
            var freshA = world.AddRoot<TestState>();
            var freshB = world.AddRoot<TestOtherState>();
            var progress = new List<float>();
            bool loaded = false;
            var load = world.Owner.Factory.Create<VMGameLoadCommand>();
            load.EventLoadingProgress += progress.Add;
            load.Run(world.Settings.RelativePathLoadFile, () => loaded = true, Stopwatch.StartNew());
            world.RunFrames(() => loaded);

            Assert.True(loaded && load.IsDone);
            Assert.Equal(1f, progress[^1]);
            Assert.Equal(7, freshA.Number);
            Assert.Equal(new[] { "x", "y" }, freshA.Names);
            Assert.Same(freshB, freshA.Other);
            Assert.Equal(8, freshB.Number);
            Assert.NotSame(shared, freshA.Item);
            Assert.Same(freshA.Item, freshB.Item);
            Assert.Equal("shared", freshA.Item.Label);
            Assert.Same(world.Settings, freshA.Asset);
            Assert.Same(world.Settings, freshA.Injected);
        }

        [Fact]
        public void UnreadableSaveEndsInHandleLoadingError()
        {
            var world = new VMTestWorld();
            world.AddRoot<TestState>();
            world.Settings.LoadFile = "Broken";
            string path = Path.Combine(Application.persistentDataPath, world.Settings.RelativePathLoadFile);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "{ not json");

            Assert.Null(world.Owner.Factory.Create<VMReadMetaCommand>().Run(world.Settings.RelativePathLoadFile));
            bool loaded = false;
            var load = world.Owner.Factory.Create<VMGameLoadCommand>();
            load.Run(world.Settings.RelativePathLoadFile, () => loaded = true, null);
            world.RunFrames(() => world.Roots.LoadingErrors > 0);
            world.RunFrames(() => false);

            Assert.Equal(1, world.Roots.LoadingErrors);
            Assert.False(loaded || load.IsDone);
        }
    }
}
