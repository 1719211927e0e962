using System;
using System.IO;

namespace Ralvanex.Products.SmartSignage
{
    /// <summary>
    /// One folder, drive or the computer entry as FolderBrowserDialog shows it.
    /// </summary>
    public class DialogFolderInfo
    {
        public DialogFolderInfo()
        {
            // Only GetDriveInfo sets it; ordinary folders are always listed.
            this.IsReady = true;
        }

        public string FullPath { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Icon path, relative to the program's resources.
        /// </summary>
        public string ImagePath { get; set; }

        /// <summary>
        /// Icon path while open; empty where the folder has no open icon of its own.
        /// </summary>
        public string ImageOpenPath { get; set; }

        public bool IsReady { get; set; }

        /// <summary>
        /// The open icon, or the plain icon where no open icon is set.
        /// </summary>
        public Uri ImageOpenUri
        {
            get
            {
                string path = string.IsNullOrEmpty(this.ImageOpenPath) ? this.ImagePath : this.ImageOpenPath;
                return new Uri(path, UriKind.Relative);
            }
        }

        /// <summary>
        /// The folder's full path without a trailing separator, except at a root such as "C:\".
        /// </summary>
        public static string GetSpecialFolderPath(string folderPath)
        {
            string fullPath = new DirectoryInfo(folderPath).FullName;
            if (string.Compare(fullPath, Path.GetPathRoot(fullPath), true) == 0)
            {
                return fullPath;
            }
            return fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
