/*
 * Maps a folder path to the display name and icon paths that the dialogs show for it.
 * GetDialogFolderInfo tests the path in a fixed order: first empty, which means the computer root,
 * then a case-insensitive match against well-known user folders, then a local drive root, and
 * otherwise the last path segment. Drive roots are passed to GetDriveInfo, which picks the icon
 * and label from the drive's type and readiness. GetFolderSymbolName keeps only the resulting
 * name.
 */
using System;
using System.Windows;
using System.IO;
using System.Xml.Serialization;

namespace Ralvanex.Products.SmartSignage
{
    public static class DialogCommon
    {
        /// <summary>
        /// Builds the full folder info and keeps only the name, so it follows the same naming
        /// rules.
        /// </summary>
        public static string GetFolderSymbolName(string folderPath)
        {
            return GetDialogFolderInfo(folderPath).Name;
        }

        public static DialogFolderInfo GetDialogFolderInfo(string folderPath)
        {
            DialogFolderInfo folderInfo = new DialogFolderInfo();

            folderInfo.FullPath = folderPath;

            // コンピュータ
            if (String.IsNullOrEmpty(folderPath))
            {
                folderInfo.Name = "コンピュータ";
                // A null input is stored as an empty string, so callers get one value for the
                // computer root.
                folderInfo.FullPath = String.Empty;
                folderInfo.ImagePath = "Images/computer.png";
                return folderInfo;
            }

            // Default icon for any non-empty path; the special-folder and drive branches replace
            // it.
            folderInfo.ImagePath = "Images/folder_open.png";

            // マイ ドキュメント
            if (String.Compare(folderPath, Environment.GetFolderPath(Environment.SpecialFolder.Personal), true) == 0)
            {
                // The special folders are tested in this order, so the first match wins.
                folderInfo.Name = "マイ ドキュメント";
                folderInfo.ImagePath = "Images/mydocuments_folder.png";

            }
            // マイ ミュージック
            else if (String.Compare(folderPath, Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), true) == 0)
            {
                folderInfo.Name = "マイ ミュージック";
                folderInfo.ImagePath = "Images/mymusic_folder.png";

            }
            // マイ ピクチャ
            else if (String.Compare(folderPath, Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), true) == 0)
            {
                folderInfo.Name = "マイ ピクチャ";
                folderInfo.ImagePath = "Images/mypictures_folder.png";
            }
            // マイ ビデオ
            else if (String.Compare(folderPath, Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), true) == 0)
            {
                folderInfo.Name = "マイ ビデオ";
                folderInfo.ImagePath = "Images/myvideos_folder.png";
            }
            // デスクトップ
            else if (String.Compare(folderPath, Environment.GetFolderPath(Environment.SpecialFolder.Desktop), true) == 0)
            {
                folderInfo.Name = "デスクトップ";
                folderInfo.ImagePath = "Images/desktop_folder.png";
            }
            // お気に入り 
            else if (String.Compare(folderPath, Environment.GetFolderPath(Environment.SpecialFolder.Favorites), true) == 0)
            {
                folderInfo.Name = "お気に入り";
                folderInfo.ImagePath = "Images/myfavorites_folder.png";
            }
            // ユーザー フォルダ
            else if (String.Compare(folderPath, Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), true) == 0)
            {
                // The profile folder keeps its last path segment as its name; only the icon
                // differs.
                folderInfo.Name = Path.GetFileName(folderPath);
                folderInfo.ImagePath = "Images/user_folder.png";
            }
            // ドライブ (the root of a network share starts with a backslash, not a drive letter,
            // and is shown as an ordinary folder)
            else if (String.Compare(folderPath, Path.GetPathRoot(folderPath), true) == 0 && folderPath[0] != '\\')
            {
                // A root such as "C:\" equals its own GetPathRoot result, so only its first
                // character is passed on as the drive letter.
                folderInfo = GetDriveInfo(folderPath.Substring(0, 1));
                // GetDriveInfo returns a new object with no path, so the original path is put back
                // here.
                folderInfo.FullPath = folderPath;
            }
            else
            {
                // Ordinary folders show their last segment, e.g. "D:\Media\Ads" gives "Ads".
                folderInfo.Name = Path.GetFileName(folderPath);
            }

            return folderInfo;
        }

        public static DialogFolderInfo GetDriveInfo(string driveLetter)
        {
            DialogFolderInfo di = new DialogFolderInfo();
            string description = String.Empty;            
            DriveInfo driveInfo = new DriveInfo(driveLetter);
            DriveType driveType = driveInfo.DriveType;

            // Each case sets both image paths to the same icon; any type not listed falls to the
            // default case.
            switch (driveType)
            {
                case DriveType.CDRom:
                    di.ImagePath = "Images/cddrive.png";
                    di.ImageOpenPath = "Images/cddrive.png";
                    description = "CD/DVDドライブ";
                    break;
                case DriveType.Fixed:
                    di.ImagePath = "Images/hddrive.png";
                    di.ImageOpenPath = "Images/hddrive.png";
                    description = "ローカルディスク";
                    break;
                case DriveType.Removable:
                    di.ImagePath = "Images/usb.png";
                    di.ImageOpenPath = "Images/usb.png";
                    description = "リムーバブルディスク";
                    break;
                case DriveType.Ram:
                    di.ImagePath = "Images/protectedrive.png";
                    di.ImageOpenPath = "Images/protectedrive.png";
                    description = "RAMディスク";
                    break;
                case DriveType.Network:
                    di.ImagePath = "Images/shareddrive.png";
                    di.ImageOpenPath = "Images/shareddrive.png";
                    description = "ネットワークドライブ";
                    break;
                default:
                    di.ImagePath = "Images/question.png";
                    di.ImageOpenPath = "Images/question.png";
                    description = "不明なディスク";
                    break;
            }

            // The assignment stores readiness in the result and also limits reading the volume
            // label to drives that are ready.
            if (di.IsReady = driveInfo.IsReady)
            {
                di.Name = driveInfo.VolumeLabel;
            }

            // A drive that is not ready or has an empty label is named after its type description.
            if (String.IsNullOrEmpty(di.Name))
            {
                di.Name = description;
            }

            // Appends the letter, e.g. an unlabeled fixed drive "C" becomes "ローカルディスク (C:)" and a
            // drive "D" labeled "Data" becomes "Data (D:)".
            di.Name = String.Format("{0} ({1}:)", di.Name, driveLetter);

            return di;
        }
    }
}
