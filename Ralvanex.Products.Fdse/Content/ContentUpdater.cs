/*
 * Keeps a ContentInfo media list in step with one folder by watching it with a FileSystemWatcher.
 * The watcher callbacks run on other threads and do not rebuild the list. They only stamp
 * LastEventOnDirectory with the clock, and an edit to a listed file just refreshes that item's
 * stored hash. A later Update call compares the stamp with LastUpdate; when the stamp is newer, it
 * swaps pending ._fdu files over their targets and builds a fresh list. The renames and deletes
 * that the swap makes use the ._fdu and ._fdr names, which the handlers skip, and events stay off
 * until WatchStart is called.
 */
using System.IO;

namespace Ralvanex.Products.Fdse.Content
{
    public class ContentUpdater
    {
        /// <summary>
        /// Suffix for a file that is being replaced. The current file is renamed to its name plus
        /// this suffix before the new one moves in, and the renamed copy is then deleted.
        /// </summary>
        public const string RemoveExtension = "._fdr";
        /// <summary>
        /// Suffix of a pending replacement: "a.jpg._fdu" is moved over "a.jpg" by
        /// ReplaceUpdateFilesToFiles.
        /// </summary>
        public const string UpdateExtension = "._fdu";

        public ContentUpdater(string directory)
        {
            var content = new ContentInfo(true);
            content.SetList(directory);
            this.Constractor(content);
        }

        public ContentUpdater(string directory, MediaTypes[] targetTypes)
        {
            var content = new ContentInfo(true, targetTypes);
            content.SetList(directory);
            this.Constractor(content);
        }

        public ContentUpdater(ContentInfo contentInfo)
        {
            Constractor(contentInfo);
        }

        /// <summary>
        /// All constructors end here. The watcher is created with events off, which is
        /// FileSystemWatcher's default, and it watches the list's Directory, so construction throws
        /// if that folder does not exist.
        /// </summary>
        private void Constractor(ContentInfo contentInfo)
        {
            _content = contentInfo;

            _directory = contentInfo.Directory;

            _watcher = new FileSystemWatcher(_directory);
            _watcher.Changed += new FileSystemEventHandler(_watcher_Changed);
            _watcher.Created += new FileSystemEventHandler(_watcher_Changed);
            _watcher.Deleted += new FileSystemEventHandler(_watcher_Changed);
            _watcher.Renamed += new RenamedEventHandler(_watcher_Renamed);
        }

        /// <summary>
        /// The two time stamps have their own locks, so setting a stamp does not wait on the
        /// lock(this) that Update holds during a rebuild.
        /// </summary>
        private object _lastUpdateLock = new object();
        private object _lastEventOnDirectoryLock = new object();
        private FileSystemWatcher _watcher;
        private string _directory;
        private ContentInfo _content;
        /// <summary>
        /// Guarded by lock(this), the same monitor Update holds, so a watcher thread that reads it
        /// waits until a rebuild in progress ends. Update reads it while already holding that lock,
        /// which works because the monitor is re-entrant.
        /// </summary>
        private ContentInfo Content
        {
            get
            {
                lock (this)
                {
                    return _content;
                }
            }
            set
            {
                lock (this)
                {
                    _content = value;
                }
            }            
        }
        private long _lastUpdate;
        private long LastUpdate
        {
            get
            {
                lock (_lastUpdateLock)
                {
                    return _lastUpdate;
                }
            }
            set
            {
                lock (_lastUpdateLock)
                {
                    _lastUpdate = value;
                }
            }            
        }

        /// <summary>
        /// Clock reading of the latest watched change that calls for a rebuild; Update rebuilds
        /// only while it is later than LastUpdate.
        /// </summary>
        private long _lastEventOnDirectory;
        private long LastEventOnDirectory
        {
            get
            {
                lock (_lastEventOnDirectoryLock)
                {
                    return _lastEventOnDirectory;
                }
            }
            set
            {
                lock (_lastEventOnDirectoryLock)
                {
                    _lastEventOnDirectory = value;
                }
            }            
        }

        /// <summary>
        /// A rename to a ._fdr name, or from a ._fdu name, is one step of the swap in
        /// ReplaceUpdateFilesToFiles and is ignored; any other rename marks the folder changed.
        /// </summary>
        void _watcher_Renamed(object sender, RenamedEventArgs e)
        {
            var ext = Path.GetExtension(e.Name);
            if (string.Compare(ext, RemoveExtension, true) == 0)
            {
                //Remove
                return;
            }

            var oldExt = Path.GetExtension(e.OldName);
            if (string.Compare(oldExt, UpdateExtension, true) == 0)
            {
                //Update
                return;
            }

            LastEventOnDirectory = Utilities.TickCount;
        }

        void _watcher_Changed(object sender, FileSystemEventArgs e)
        {
            var ext = Path.GetExtension(e.Name);

            if (string.Compare(ext, RemoveExtension, true) == 0)
            {
                //Remove
                return;
            }

            // A pending update file matters only when it appears. Creating "a.jpg._fdu" falls
            // through and marks the folder, so the next Update swaps it in; edits to it and its
            // deletion are ignored.
            if (string.Compare(ext, UpdateExtension, true) == 0)
            {
                //Updateファイル
                if (e.ChangeType == WatcherChangeTypes.Deleted || e.ChangeType == WatcherChangeTypes.Changed)
                {
                    return;
                }
            }

            var media = this.Content.GetMediaByPath(e.FullPath);

            // An edit never triggers a rebuild. A listed file is rehashed with its own hash type,
            // and if the hex differs (ignoring case) the new hash is written into the shared
            // MediaInfo in place; edits to unlisted files are dropped.
            if (e.ChangeType == WatcherChangeTypes.Changed)
            {
                //書き換えで同じだったら無視．内容が違ったらハッシュコードを変えて更新する
                if (media != null)
                {
                    var curHashString = Utilities.GetHashStringFromFile(e.FullPath, media.HashType);
                    if (string.Compare(curHashString, media.HashString, true) != 0)
                    {
                        //更新される
                        media.HashString = curHashString;
                    }
                }
                return;
            }

            // A deletion counts only when the file was listed; created files and deletions of
            // listed files fall through to the stamp.
            if (e.ChangeType == WatcherChangeTypes.Deleted)
            {
                //内容に不必要なフォルダであれば無視
                if (media == null)
                {
                    return;
                }
            }
            LastEventOnDirectory = Utilities.TickCount;
        }

        public void WatchStart()
        {
            _watcher.EnableRaisingEvents = true;
        }

        public void WatchStop()
        {
            _watcher.EnableRaisingEvents = false;
        }

        /// <summary>
        /// Points the watcher back at the list's own folder; since that folder matches the list, no
        /// rebuild is stamped.
        /// </summary>
        public void ChangeDirectory()
        {
            this.ChangeDirectory(_content.Directory);
        }

        /// <summary>
        /// Pending update files in the new folder are swapped in before the previous watching state
        /// is restored. A folder other than the list's is read at the next Update.
        /// </summary>
        public void ChangeDirectory(string directory)
        {
            // Events stay off during the swap and the caller's watch state is restored afterwards,
            // so this works whether or not watching was on.
            var isWatch = _watcher.EnableRaisingEvents;
            this.WatchStop();

            _directory = directory;
            ReplaceUpdateFilesToFiles(_directory);

            // While the list in hand is another folder's, the next Update rebuilds it.
            if (string.Compare(directory, _content.Directory, true) != 0)
            {
                LastEventOnDirectory = Utilities.TickCount;
            }

            _watcher.Path = _directory;

            _watcher.EnableRaisingEvents = isWatch;
        }

        public ContentInfo Update()
        {
            return this.Update(null);
        }

        /// <summary>
        /// Rebuilds only when a change has been stamped since the last rebuild; otherwise it
        /// returns the current list unchanged. Holding lock(this) keeps two callers from rebuilding
        /// at the same time.
        /// </summary>
        public ContentInfo Update(MediaInfo media)
        {
            lock (this)
            {
                if (LastEventOnDirectory > LastUpdate)
                {
                    // Stamped before the swap and the rescan, so any change the watcher records
                    // after this moment makes a later call rebuild again.
                    LastUpdate = Utilities.TickCount;

                    ReplaceUpdateFilesToFiles(_directory);

                    // The new list keeps the old list's loop flag and target media types but reads
                    // _directory, which may be a different folder after ChangeDirectory.
                    var newContent = new ContentInfo(this.Content.Loop, _content.TargetMediaTypes);
                    if (newContent.SetList(_directory))
                    {
                        if (media != null)
                        {
                            newContent.SetCurrentMediaByPath(media.Path);
                        }
                        else
                        {
                            newContent.MoveFirst();
                        }
                    }
                    else
                    {
                        // Even when SetList reports failure, the new list replaces the old one,
                        // positioned at its start.
                        newContent.MoveFirst();
                    }

                    _content = newContent;
                }

                return _content;
            }
        }

        /// <summary>
        /// For "a.jpg._fdu" the target is "a.jpg". An existing "a.jpg" is renamed to "a.jpg._fdr"
        /// after any leftover of that name is deleted; the update file is then moved to "a.jpg",
        /// and the ._fdr copy is deleted.
        /// </summary>
        public static void ReplaceUpdateFilesToFiles(string directory)
        {
            try
            {
                var files = System.IO.Directory.GetFiles(directory, "*" + ContentUpdater.UpdateExtension);
                foreach (var updateFile in files)
                {
                    // A failure on one file skips that file and moves on to the next; a failure to
                    // list the folder ends the call silently.
                    try
                    {
                        var dir = System.IO.Path.GetDirectoryName(updateFile);
                        var dstFile = System.IO.Path.Combine(dir, System.IO.Path.GetFileNameWithoutExtension(updateFile));
                        var tmpDstName = dstFile + ContentUpdater.RemoveExtension;

                        // The old file is moved aside rather than deleted, so if moving the update
                        // file fails, the old content remains under the ._fdr name.
                        if (System.IO.File.Exists(dstFile))
                        {
                            System.IO.File.Delete(tmpDstName);
                            System.IO.File.Move(dstFile, tmpDstName);
                        }

                        System.IO.File.Move(updateFile, dstFile);
                        System.IO.File.Delete(tmpDstName);
                    }
                    catch { }
                }
            }
            catch { }
        }
    }
}
