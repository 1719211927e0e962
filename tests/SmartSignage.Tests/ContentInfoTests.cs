using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Ralvanex.Products.Fdse.Content;
using Xunit;

namespace SmartSignage.Tests
{
    public class ContentInfoTests
    {
        private static string Md5(string text)
        {
            // Convert.ToHexString gives uppercase hex, so the hash assertion also fixes the casing
            // of HashString.
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        private static ContentInfo ListOf(bool loop, params string[] paths)
        {
            var content = new ContentInfo(loop);
            foreach (var path in paths)
            {
                content.Add(new MediaInfo(path, true));
            }
            // MoveFirst sets CurrentIndex to 0, and the navigation tests below start from the
            // first item.
            content.MoveFirst();
            return content;
        }

        [Fact]
        public void SetListKeepsOnlyTargetTypesWithTheirHashes()
        {
            using (var folder = new TempFolder())
            {
                var image = folder.Write("a.jpg", "image");
                // The upper-case extension checks that file-type matching ignores case.
                var movie = folder.Write("b.WMV", "movie");
                folder.Write("c.txt", "text");
                folder.Write("d.xyz", "unknown");
                var content = new ContentInfo(true, new[] { MediaTypes.Image, MediaTypes.Movie });

                Assert.True(content.SetList(folder.Path));

                // The paths are sorted so that the test does not depend on the order SetList
                // produces.
                Assert.Equal(new[] { image, movie }, content.List.Select(m => m.Path).OrderBy(p => p, StringComparer.Ordinal));
                Assert.Equal(Md5("image"), content.GetMediaByPath(image).HashString);
                Assert.Equal(MediaTypes.Movie, content.GetMediaByPath(movie).MediaType);
                Assert.Equal(folder.Path, content.Directory);
            }
        }

        [Fact]
        public void SetListOfAMissingOrEmptyPathReturnsFalseAndKeepsTheList()
        {
            using (var folder = new TempFolder())
            {
                folder.Write("a.png", "image");
                var content = new ContentInfo(true, new[] { MediaTypes.Image });
                content.SetList(folder.Path);

                Assert.False(content.SetList(System.IO.Path.Combine(folder.Path, "missing")));
                Assert.False(content.SetList(string.Empty));

                // Neither failed call clears the list or changes the Directory set by the first
                // load.
                Assert.Single(content.List);
                Assert.Equal(folder.Path, content.Directory);
            }
        }

        [Fact]
        public void SetListOfAFolderWithNoTargetFileReturnsFalse()
        {
            using (var folder = new TempFolder())
            {
                folder.Write("c.txt", "text");
                var content = new ContentInfo(true, new[] { MediaTypes.Image });

                Assert.False(content.SetList(folder.Path));
                Assert.Empty(content.List);
                // An empty list leaves CurrentIndex at -1, which means there is no current item.
                Assert.Equal(-1, content.CurrentIndex);
            }
        }

        [Fact]
        public void MoveNextAndPreviousWrapOnlyWithLoop()
        {
            var looped = ListOf(true, "/m/a.jpg", "/m/b.jpg");
            Assert.True(looped.MoveNext());
            // With two items, the second MoveNext wraps from b back to a.
            Assert.True(looped.MoveNext());
            Assert.Equal("/m/a.jpg", looped.GetMedia().Path);
            Assert.True(looped.MovePrevious());
            Assert.Equal("/m/b.jpg", looped.GetMedia().Path);

            var once = ListOf(false, "/m/a.jpg", "/m/b.jpg");
            Assert.True(once.MoveNext());
            // Without loop, stepping past the end returns false and leaves no current item.
            Assert.False(once.MoveNext());
            Assert.Equal(-1, once.CurrentIndex);
            Assert.Null(once.GetMedia());

            once.MoveFirst();
            Assert.False(once.MovePrevious());
            Assert.Equal(-1, once.CurrentIndex);
        }

        [Fact]
        public void NextAndPreviousMediaLookAheadWithoutMoving()
        {
            var looped = ListOf(true, "/m/a.jpg", "/m/b.jpg", "/m/c.jpg");
            Assert.Equal("/m/b.jpg", looped.GetNextMedia().Path);
            // From index 0 in a looped list, the previous item wraps to the last one.
            Assert.Equal("/m/c.jpg", looped.GetPreviousMedia().Path);
            Assert.Equal(0, looped.CurrentIndex);

            var once = ListOf(false, "/m/a.jpg", "/m/b.jpg");
            Assert.Null(once.GetPreviousMedia());
            once.MoveEnd();
            Assert.Null(once.GetNextMedia());
            Assert.Equal("/m/a.jpg", once.GetPreviousMedia().Path);
        }

        [Fact]
        public void SetCurrentMediaByPathIgnoresCaseAndFallsBackToTheFirst()
        {
            var content = ListOf(true, "/m/a.jpg", "/m/b.jpg", "/m/c.jpg");

            content.SetCurrentMediaByPath("/M/C.JPG");
            Assert.Equal(2, content.CurrentIndex);

            // An unknown path moves to the first item instead of keeping the current one.
            content.SetCurrentMediaByPath("/m/unknown.jpg");
            Assert.Equal(0, content.CurrentIndex);
        }
    }
}
