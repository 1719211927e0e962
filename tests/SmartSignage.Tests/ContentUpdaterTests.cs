using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Ralvanex.Products.Fdse.Content;
using Xunit;

namespace SmartSignage.Tests
{
    public class ContentUpdaterTests
    {
        /// <summary>
        /// Every file these tests write ends in .jpg, so the updater is only ever given image
        /// media.
        /// </summary>
        private static readonly MediaTypes[] Images = { MediaTypes.Image };

        /// <summary>
        /// Calls check until it holds, as the player's timer keeps asking, for at most 10 s.
        /// </summary>
        private static void WaitFor(Func<bool> check)
        {
            // Fails the test after 10 s instead of hanging if no change is ever reported. It polls
            // every 20 ms.
            var watch = Stopwatch.StartNew();
            while (!check())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "the folder watcher saw nothing");
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void UpdateRebuildsOnlyAfterANewFileAndKeepsTheMediaShown()
        {
            using (var folder = new TempFolder())
            {
                var a = folder.Write("a.jpg", "a");
                folder.Write("b.jpg", "b");
                var updater = new ContentUpdater(folder.Path, Images);
                updater.WatchStart();
                var first = updater.Update();
                var shown = first.GetMediaByPath(a);

                // With nothing changed on disk, Update hands back the same ContentInfo instance
                // rather than a rebuilt one.
                Assert.Same(first, updater.Update(shown));

                folder.Write("c.jpg", "c");
                // Seeded with first so the loop can compare against it. The lambda keeps the last
                // result, so the asserts below check the rebuilt list.
                ContentInfo rebuilt = first;
                WaitFor(() => (rebuilt = updater.Update(shown)) != first);

                Assert.Equal(3, rebuilt.List.Count);
                // After a rebuild, the media passed to Update stays the current one.
                Assert.Equal(a, rebuilt.GetMedia().Path);
                // The change is consumed by one rebuild. The next call returns that same instance
                // again.
                Assert.Same(rebuilt, updater.Update(shown));
            }
        }

        [Fact]
        public void AnUpdateFileReplacesItsTargetAtTheNextUpdate()
        {
            using (var folder = new TempFolder())
            {
                var x = folder.Write("x.jpg", "old");
                var updater = new ContentUpdater(folder.Path, Images);
                updater.WatchStart();
                var first = updater.Update();

                // A file named after its target plus UpdateExtension replaces the target.
                // Afterwards only the target is left in the folder.
                folder.Write("x.jpg" + ContentUpdater.UpdateExtension, "new");
                ContentInfo rebuilt = first;
                WaitFor(() => (rebuilt = updater.Update()) != first);

                Assert.Equal("new", File.ReadAllText(x));
                Assert.Equal(new[] { x }, Directory.GetFiles(folder.Path));
                // The replaced file's hash is recomputed from its new contents.
                Assert.Equal(Utilities.GetMd5HashStringFromFile(x), rebuilt.GetMediaByPath(x).HashString);
            }
        }

        [Fact]
        public void AnotherFolderIsListedAtTheNextUpdate()
        {
            using (var first = new TempFolder())
            using (var second = new TempFolder())
            {
                first.Write("a.jpg", "a");
                var b = second.Write("b.jpg", "b");
                var updater = new ContentUpdater(first.Path, Images);
                // WatchStart is never called here. ChangeDirectory alone is enough for the next
                // Update to list the new folder.
                updater.Update();

                updater.ChangeDirectory(second.Path);

                Assert.Equal(b, updater.Update().List.Single().Path);
            }
        }

        [Fact]
        public void AChangedListedFileGetsItsNewHashWithoutARebuild()
        {
            using (var folder = new TempFolder())
            {
                var x = folder.Write("x.jpg", "old");
                var updater = new ContentUpdater(folder.Path, Images);
                updater.WatchStart();
                var first = updater.Update();
                var media = first.List.Single();

                File.WriteAllText(x, "changed");
                var changedHash = Utilities.GetMd5HashStringFromFile(x);
                // The hash is refreshed on the existing MediaInfo object, so this polls that
                // object rather than Update.
                WaitFor(() => media.HashString == changedHash);

                // A content change to a listed file does not cause a new ContentInfo.
                Assert.Same(first, updater.Update());
            }
        }
    }
}
