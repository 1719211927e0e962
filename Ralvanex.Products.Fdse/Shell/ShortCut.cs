/*
 * Creates and reads Windows .lnk shortcuts through the Windows Script Host COM shell object,
 * keeping the shortcut's settings in plain fields. CreateShortcutFile writes those fields into a
 * shortcut and saves it, and GetShorCutProparty copies an existing file's settings back into them.
 * Both return false instead of throwing and release their COM objects. The static helpers use them
 * to add a shortcut to the current user's Startup folder under an unused name, and to find Startup
 * shortcuts that point at a given target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using IWshRuntimeLibrary;
using System.IO;
using System.Windows;

namespace Ralvanex.Products.Fdse.Shell
{
    /// <summary>
    /// ショートカットの作成
    /// .Netから
    /// COM参照を追加
    /// Windows Script Host Object Model
    /// </summary>
    public class ShortCut
    {
        /// <summary>
        /// ショートカット作成予定のフルパスファイル名
        /// </summary>
        public string ShortcutFilePath
        {
            get
            {
                return this.shortcutFilePath;
            }
            set
            {
                this.shortcutFilePath = value;
            }
        }

        /// <summary>
        /// ターゲットファイルのフルパスファイル名
        /// </summary>
        public string TargetPath
        {
            get
            {
                return this.targetPath;
            }
            set
            {
                this.targetPath = value;
            }
        }

        /// <summary>
        /// ショートカットがターゲットファイルに渡す引数
        /// </summary>
        public string Arguments
        {
            get
            {
                return this.arguments;
            }
            set
            {
                this.arguments = value;
            }
        }

        /// <summary>
        /// ターゲットファイルの作業ディレクトリディレクトリパス
        /// </summary>
        public string WorkingDirectory
        {
            get
            {
                return this.workingDirectory;
            }
            set
            {
                this.workingDirectory = value;
            }
        }

        /// <summary>
        /// ショートカットのホットキー。アルファベットキーひとつ
        /// </summary>
        public string Hotkey
        {
            get
            {
                return this.hotkey;
            }
            set
            {
                this.hotkey = value;
            }
        }

        /// <summary>
        /// windowStyle属性
        /// 1 標準
        /// 3 最大化
        /// 7 最小化
        /// </summary>
        public int WindowStyle
        {
            get
            {
                return this.windowStyle;
            }
            set
            {
                this.windowStyle = value;
            }
        }

        /// <summary>
        /// ショートカットの説明文
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                this.description = value;
            }
        }

        /// <summary>
        /// 複数あるアイコンから使用するアイコンを指定。
        /// ターゲットと同じアイコンを使用させるには、ターゲットファイルを指定する。
        /// </summary>
        public string IconLocation
        {
            get
            {
                return this.iconLocation;
            }
            set
            {
                this.iconLocation = value;
            }
        }

        // COMで生成するオブジェクトから取得するプロパティの初期化文字列
        private string shortcutFilePath = string.Empty;
        /// <summary>
        /// Every field starts empty except windowStyle. A ShortCut built from a path alone
        /// therefore writes empty strings and window style 1, and CreateShortcutFile's defaults
        /// supply the target's folder and icon.
        /// </summary>
        private string targetPath = string.Empty;
        private string arguments = string.Empty;
        private string workingDirectory = string.Empty;
        private string hotkey = string.Empty;
        private int windowStyle = 1;
        private string description = string.Empty;
        private string iconLocation = string.Empty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filePath"></param>
        public ShortCut( string filePath )
        {
            // Only records the path; nothing is read or written until CreateShortcutFile or
            // GetShorCutProparty is called.
            this.shortcutFilePath = filePath;
        }

        /// <summary>
        /// ショートカットファイルを作成する
        /// </summary>
        public bool CreateShortcutFile( )
        {
            IWshShell wsh = null;
            IWshShortcut shortcut = null;
            try
            {
                wsh = new WshShellClass( );
                // CreateShortcut returns a shortcut object for the path; the file itself is
                // written only by Save below.
                shortcut = (IWshShortcut)wsh.CreateShortcut( this.shortcutFilePath );

                shortcut.TargetPath = this.targetPath;
                shortcut.Arguments = this.arguments;
                // An empty WorkingDirectory falls back to the target's folder, so a target of
                // C:\App\run.exe gives C:\App. An empty IconLocation falls back to the target
                // itself.
                shortcut.WorkingDirectory
                    = string.IsNullOrEmpty( this.workingDirectory ) ?
                        Path.GetDirectoryName( this.targetPath ) : this.workingDirectory;
                shortcut.Hotkey = this.hotkey;
                shortcut.WindowStyle = this.windowStyle;
                shortcut.Description = this.description;
                shortcut.IconLocation
                    = string.IsNullOrEmpty( this.iconLocation ) ?
                        this.targetPath : this.iconLocation;

                shortcut.Save( );
            }
            catch
            {
                // Any failure, from creating the COM object to saving, is reported as false.
                return false;
            }
            finally
            {
                // The finally block releases both COM references whether or not the save
                // succeeded, the shortcut first.
                if( shortcut != null )
                {
                    Marshal.ReleaseComObject( shortcut );
                }
                if( wsh != null )
                {
                    Marshal.ReleaseComObject( wsh );
                }
            }
            return true;
        }

        /// <summary>
        /// 読み込んだ.lnkファイルのプロパティを取得
        /// </summary>
        /// <returns></returns>
        public bool GetShorCutProparty( )
        {
            IWshShell wsh = null;
            IWshShortcut shortcut = null;
            try
            {
                wsh = new WshShellClass( );
                // For an existing .lnk file, CreateShortcut loads its stored settings, which are
                // then copied into the fields. Every field is overwritten, including any set
                // earlier on this instance.
                shortcut = (IWshShortcut)wsh.CreateShortcut( this.shortcutFilePath );
                this.targetPath     = shortcut.TargetPath;
                this.arguments      = shortcut.Arguments;
                this.workingDirectory = shortcut.WorkingDirectory;
                this.hotkey         = shortcut.Hotkey;
                this.windowStyle    = shortcut.WindowStyle;
                this.description    = shortcut.Description;
                this.iconLocation   = shortcut.IconLocation;
            }
            catch
            {
                return false;
            }
            finally
            {
                if( shortcut != null )
                {
                    Marshal.ReleaseComObject( shortcut );
                }
                if( wsh != null )
                {
                    Marshal.ReleaseComObject( wsh );
                }
            }
            return true;
        }

        /// <summary>
        /// 指定した.lnkファイルから、
        /// 重複しない.lnkファイル名を作成
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetUniquFileName( string filePath )
        {
            // A free path is returned unchanged. Otherwise a number goes between the name and the
            // extension, trying 1 to 1000 in order, so with Foo.lnk and Foo1.lnk present the
            // result is Foo2.lnk.
            FileInfo fi = new FileInfo( filePath );
            if( !fi.Exists )
            {
                return filePath;
            }

            string dirName = fi.DirectoryName;
            string ext = fi.Extension;
            string fileName = Path.GetFileNameWithoutExtension( fi.Name );

            for( int i = 1; i < 1000 + 1; i++ )
            {
                string v = Path.Combine( dirName, string.Format( "{0}{1}{2}", fileName, i, ext ) );
                if( !File.Exists( v ) )
                {
                    return v;
                }
            }

            for( int j = 1; j < 100 + 1; j++ )
            {
                // Each fallback attempt seeds Random with its loop index, so the 100 candidates
                // between 1001 and 999999999 are the same on every run. If all are taken, the
                // empty string tells the caller to give up.
                Random rand = new Random( j );
                int r = rand.Next( 1001, 1000000000 );

                string v = Path.Combine( dirName, string.Format( "{0}{1}{2}", fileName, r, ext ) );
                if( !File.Exists( v ) )
                {
                    return v;
                }
            }

            return string.Empty;
        }


        /// <summary>
        /// スタートアップフォルダにショートカットを作成
        /// </summary>
        /// <param name="targetPath"></param>
        /// <param name="name"></param>
        public static bool CreateStartupShortCut( string targetPath, string name )
        {
            // The name gets a .lnk extension in the current user's Startup folder.
            // GetUniquFileName keeps an existing shortcut with the same name from being replaced.
            string filePath = Path.Combine(
                Environment.GetFolderPath( Environment.SpecialFolder.Startup ),
                name + ".lnk"
            );
            filePath = ShortCut.GetUniquFileName( filePath ); // わからないので、最後に指定されるようにした
            if( string.IsNullOrEmpty( filePath ) )
            {
                return false;
            }

            // Only TargetPath is set, so CreateShortcutFile's defaults supply the working
            // directory and icon from the target.
            ShortCut sc = new ShortCut( filePath );
            sc.TargetPath = targetPath;
            bool isCreated = sc.CreateShortcutFile( );

            return isCreated;
        }

        /// <summary>
        /// スタートアップフォルダにショートカットが存在するか
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static bool IsExistStartupShortCut( string targetPath )
        {
            // True when GetShortCutByTargetPath finds at least one Startup shortcut whose target
            // equals targetPath, ignoring case.
            ShortCut[ ] sc = ShortCut.GetShortCutByTargetPath( targetPath );
            if( sc == null || sc.Length < 1 )
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// スタートアップフォルダの.lnkファイルから、
        /// プロパティとターゲットのものが同じファイルを取得する
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public static ShortCut[ ] GetShortCutByTargetPath( string targetPath )
        {
            List<ShortCut> items = new List<ShortCut>( );
            string startupFolder = Environment.GetFolderPath( Environment.SpecialFolder.Startup );
            try
            {
                DirectoryInfo di = new DirectoryInfo( startupFolder );
                // 検索文字...結果は小文字、FileSystemは大文字と小文字がある...
                FileInfo[ ] fis = di.GetFiles( "*.lnk" );
                foreach( var fi in fis )
                {
                    ShortCut sc = new ShortCut( fi.FullName );
                    // Shortcuts whose settings cannot be read are skipped, not treated as errors.
                    if( sc.GetShorCutProparty( ) )
                    {
                        // 大文字小文字を区別せずに比較
                        if( string.Compare( sc.TargetPath, targetPath, true ) == 0 )
                        {
                            items.Add( sc );
                        }
                    }
                }
            }
            catch
            {
            }
            // An exception while listing or reading ends the search, and whatever matched so far
            // is returned, possibly an empty array.
            return items.ToArray( );
        }
    }
}
