using System;
using System.IO;
using Ralvanex.Products.SmartSignage;
using Xunit;

namespace SmartSignage.Tests
{
    public class DialogCommonTests
    {
        [Fact]
        public void AnEmptyPathIsTheComputer()
        {
            // An empty path stands for the computer itself. It gets a fixed name and icon and no
            // full path.
            var info = DialogCommon.GetDialogFolderInfo(string.Empty);

            Assert.Equal("コンピュータ", info.Name);
            Assert.Equal(string.Empty, info.FullPath);
            Assert.Equal("Images/computer.png", info.ImagePath);
        }

        [Fact]
        public void AnOrdinaryFolderShowsItsLastSegment()
        {
            using (var folder = new TempFolder())
            {
                // FullName is used so the comparison matches the fully resolved path the dialog
                // info keeps.
                var path = Directory.CreateDirectory(Path.Combine(folder.Path, "Signs")).FullName;

                var info = DialogCommon.GetDialogFolderInfo(path);

                Assert.Equal("Signs", info.Name);
                Assert.Equal(path, info.FullPath);
                Assert.Equal("Images/folder_open.png", info.ImagePath);
                Assert.True(info.IsReady);
                // ImageOpenUri is the same image as a relative Uri.
                Assert.Equal(new Uri("Images/folder_open.png", UriKind.Relative), info.ImageOpenUri);
            }
        }

        [Fact]
        public void TheUserProfileShowsItsFolderName()
        {
            // The user profile gets its own icon rather than the ordinary folder icon.
            var profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

            var info = DialogCommon.GetDialogFolderInfo(profile);

            Assert.Equal(Path.GetFileName(profile), info.Name);
            Assert.Equal("Images/user_folder.png", info.ImagePath);
        }
    }
}
