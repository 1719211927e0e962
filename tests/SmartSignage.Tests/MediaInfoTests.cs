using System.IO;
using Ralvanex.Products.Fdse.Content;
using Xunit;

namespace SmartSignage.Tests
{
    public class MediaInfoTests
    {
        [Fact]
        public void PathSetsTheMediaTypeFromItsExtension()
        {
            // The extension match ignores case. Setting Path again reclassifies the media.
            var media = new MediaInfo("/m/a.JPG");
            Assert.Equal(MediaTypes.Image, media.MediaType);

            media.Path = "/m/a.mpeg";
            Assert.Equal(MediaTypes.Movie, media.MediaType);

            media.Path = "/m/a.xyz";
            Assert.Equal(MediaTypes.Unknowen, media.MediaType);

            // A name with no dot has no extension, even if it spells one.
            media.Path = "/m/jpg";
            Assert.Equal(MediaTypes.Unknowen, media.MediaType);
        }

        [Fact]
        public void HashesAreUpperCaseHexAndEmptyForAMissingFile()
        {
            using (var folder = new TempFolder())
            {
                var file = folder.Write("abc.bin", "abc");

                // Standard MD5 and SHA-1 digests of "abc", as upper-case hex with no separators.
                Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Utilities.GetMd5HashStringFromFile(file));
                Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", Utilities.GetSha1HashStringFromFile(file));
                // A missing file gives an empty string rather than an exception.
                Assert.Equal(string.Empty, Utilities.GetMd5HashStringFromFile(Path.Combine(folder.Path, "missing")));
            }
        }
    }
}
