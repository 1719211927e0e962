using System.IO;
using Ralvanex.Products.Fdse.Shell;
using Xunit;

namespace SmartSignage.Tests
{
    public class ShortCutTests
    {
        [Fact]
        public void UniqueFileNameNumbersATakenName()
        {
            using (var folder = new TempFolder())
            {
                var path = Path.Combine(folder.Path, "a.lnk");
                // A free name comes back unchanged. A taken one gets 1, 2, … before the extension,
                // each checked against the disk.
                Assert.Equal(path, ShortCut.GetUniquFileName(path));

                folder.Write("a.lnk", string.Empty);
                Assert.Equal(Path.Combine(folder.Path, "a1.lnk"), ShortCut.GetUniquFileName(path));

                folder.Write("a1.lnk", string.Empty);
                Assert.Equal(Path.Combine(folder.Path, "a2.lnk"), ShortCut.GetUniquFileName(path));
            }
        }
    }
}
