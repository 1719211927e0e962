/*
 * Sorts file extensions into media kinds and keeps an ordered list of MediaInfo entries with a
 * cursor over it. MediaExtension matches an extension against one regex alternation per kind.
 * ContentInfo.SetList uses it to filter a directory's files, hashing each accepted file with MD5
 * before adding it. The cursor _currentIndex is -1 when no item is current. The Move methods
 * change it and wrap when Loop is set, while GetNextMedia and GetPreviousMedia only look ahead
 * without moving it. Assigning List or calling Clear resets the cursor through MoveFirst.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;

namespace Ralvanex.Products.Fdse.Content
{
    /// <summary>
    /// GetMediaType returns Unknowen for empty or unmatched extensions; Silverlight, Internal and
    /// Extended have no pattern, so MediaExtension never produces them.
    /// </summary>
    public enum MediaTypes
    {
        Image,
        Movie,
        Text,
        Audio,
		Flash,
		Web,
        Silverlight,
        Internal,
        Extended,
        Unknowen
    }

    internal static class MediaExtension
    {
        static MediaExtension()
        {
            _extensions = new Dictionary<MediaTypes, string>();
            var images = "(.jpg)|(.jpeg)|(.gif)|(.png)|(.bmp)";
			_extensions.Add(MediaTypes.Image, images);
            var movies = "(.wmv)|(.asf)|(.avi)|(.mpg)|(.mpeg)|(.mp4)";
            _extensions.Add(MediaTypes.Movie, movies);
            var texts = "(.txt)";
            _extensions.Add(MediaTypes.Text, texts);
			var webs = "(.htm)|(.html)";
			_extensions.Add(MediaTypes.Web, webs);
			var flashes = "(.swf)|(.flv)";
			_extensions.Add(MediaTypes.Flash, flashes);
            var audios = "(.wma)|(.mp3)";
            _extensions.Add(MediaTypes.Audio, audios);
        }
        /// <summary>
        /// Maps each kind to an alternation of extensions; no extension is listed under two kinds,
        /// so the lookup result does not depend on dictionary order.
        /// </summary>
        private static Dictionary<MediaTypes, string> _extensions;

        /// <summary>
        /// Adds a missing leading dot, then anchors the pattern as ^(...)$ with IgnoreCase so the
        /// whole extension must match: "JPG" becomes ".JPG" and gives Image, while "jpgx" becomes
        /// ".jpgx" and gives Unknowen.
        /// </summary>
        public static MediaTypes GetMediaType(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return MediaTypes.Unknowen;
            }
            if (!extension.StartsWith("."))
            {
                extension = "." + extension;
            }
            foreach (var ex in _extensions)
            {
                var reg = new Regex("^(" + ex.Value + ")$", RegexOptions.IgnoreCase);
                if (reg.IsMatch(extension))
                {
                    return ex.Key;
                }
            }
            return MediaTypes.Unknowen;
        }

        /// <summary>
        /// Path.GetExtension keeps the dot, so "clip.MP3" yields ".MP3" and Audio; a name with no
        /// extension yields an empty string and Unknowen.
        /// </summary>
        public static MediaTypes GetMediaTypeByName(string name)
        {
            var ex = Path.GetExtension(name);
            return GetMediaType(ex);
        }

    }

    public class ContentInfo
    {
		/// <summary>
		/// -1 means no item is current, both before the first move and after running off either end
		/// without Loop.
		/// </summary>
		private int _currentIndex = -1;
		private string _directory = string.Empty;

		private List<MediaInfo> _list;
		public List<MediaInfo> List
		{
			get { return _list; }
			set
			{
				_list = value;
				MoveFirst();
			}
		}

		/// <summary>
		/// Null or empty means SetList accepts every file in the directory.
		/// </summary>
		private MediaTypes[] _targetMediaTypes;
		public MediaTypes[] TargetMediaTypes
		{
			get { return _targetMediaTypes; }
			set { _targetMediaTypes = value; }
		}

		public int CurrentIndex
		{
			get { return _currentIndex; }
		}

		private bool _loop;
		public bool Loop
		{
			get { return _loop; }
			set { _loop = value; }
		}

		public string Directory
		{
			get { return _directory; }
			set { _directory = value; }
		}
		
		public ContentInfo()
		{
			Constractor(false, null);
		}
		public ContentInfo(bool loop)
		{
			Constractor(loop, null);
		}
		public ContentInfo(bool loop, MediaTypes[] targetMediaTypes)
		{
			Constractor(loop, targetMediaTypes);
		}
		private void Constractor(bool loop, MediaTypes[] targetMediaTypes)
		{
			this._list = new List<MediaInfo>();
			this._loop = loop;
			this._targetMediaTypes = targetMediaTypes;
		}

		public bool MoveFirst()
		{
			if(_list.Count > 0)
			{
				_currentIndex = 0;
				return true;
			}
			_currentIndex = -1;
			return false;
		}
		public bool MoveEnd()
		{
			if(_list.Count > 0)
			{
				_currentIndex = _list.Count - 1;
				return true;
			}
			_currentIndex = -1;
			return false;
		}
		/// <summary>
		/// From -1 this moves to item 0. With 3 items at index 2 it moves to 3, which is past the
		/// end, so it wraps to 0 with Loop or becomes -1 and returns false without it.
		/// </summary>
		public bool MoveNext()
		{
			_currentIndex++;
			if(_currentIndex >= _list.Count)
			{
				if(_loop)
				{
					return MoveFirst();
				}
				_currentIndex = -1;
				return false;
			}
			return true;
		}
		/// <summary>
		/// From 0 or from -1 the index drops below zero, so with Loop it jumps to the last item;
		/// otherwise it becomes -1 and returns false.
		/// </summary>
		public bool MovePrevious()
		{
			_currentIndex--;
			if(_currentIndex < 0)
			{
				if(_loop)
				{
					return MoveEnd();
				}
				_currentIndex = -1;
				return false;
			}
			return true;
		}

		public MediaInfo GetMedia()
		{
			return GetMediaAt(_currentIndex);
		}
		/// <summary>
		/// Returns null instead of throwing for any index outside the list, including -1.
		/// </summary>
		public MediaInfo GetMediaAt(int index)
		{
			if (_list.Count > 0 && index < _list.Count && index > -1)
			{
				return _list[index];
			}
			return null;
		}
		/// <summary>
		/// Looks ahead without moving the cursor; with Loop on the last item it returns item 0, and
		/// from -1 it also returns item 0.
		/// </summary>
		public MediaInfo GetNextMedia()
		{
			var index = CurrentIndex;
			index++;
			var media = GetMediaAt(index);
			if (media == null && _loop)
			{
				index = 0;
				media = GetMediaAt(index);
			}
			return media;
		}
		/// <summary>
		/// Looks back without moving the cursor; from index 0 or -1 with Loop it returns the last
		/// item, and otherwise null.
		/// </summary>
		public MediaInfo GetPreviousMedia()
		{
			var index = CurrentIndex;
			index--;
			var media = GetMediaAt(index);
			if (media == null && _loop)
			{
				index = List.Count - 1;
				media = GetMediaAt(index);
			}
			return media;
		}

		/// <summary>
		/// Leaves the cursor where it is, so after adding to an empty list it stays -1 until a
		/// move.
		/// </summary>
		public void Add(MediaInfo media)
		{
			_list.Add(media);
		}
		public void Clear()
		{
			_list.Clear();
			MoveFirst();
		}

		/// <summary>
		/// Returns false without touching the list when the directory is empty or missing.
		/// Otherwise it clears the list first, so any exception while listing or hashing returns
		/// false and keeps the entries already added. Because Clear leaves the cursor at -1 and Add
		/// does not move it, callers must move the cursor before GetMedia returns anything. Returns
		/// true only if at least one file was added.
		/// </summary>
		public bool SetList(string directory)
		{
			if(String.IsNullOrEmpty(directory))
			{
				return false;
			}
			var dir = new System.IO.DirectoryInfo(directory);
			if(!dir.Exists)
			{
				return false;
			}
			Clear();
			this._directory = directory;
			try
			{
				foreach(var file in dir.GetFiles())
				{
					var isAdd = true;
					// With targets {Image, Audio}, "song.mp3" is kept as Audio and "notes.txt" is
					// dropped as Text.
					if(this._targetMediaTypes != null && this._targetMediaTypes.LongLength > 0)
					{
						isAdd = false;
						foreach(var type in _targetMediaTypes)
						{
							if (MediaExtension.GetMediaType(file.Extension) == type)
							{
								isAdd = true;
								break;
							}
						}
					}
					if (isAdd)
					{
						var hash = Utilities.GetMd5HashStringFromFile(file.FullName);
						var media = new MediaInfo(file.FullName, true, hash, Utilities.HashTypes.Md5);
						Add(media);
					}
				}
			}
			catch
			{
				return false;
			}

			if (this.List.Count > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Carries over Loop and Directory and copies each entry through MediaInfo.Copy;
		/// TargetMediaTypes and the cursor are not carried over, so the copy's cursor is -1.
		/// </summary>
		public ContentInfo Copy()
		{
			var c = new ContentInfo();
			c.Loop = this.Loop;
			c.Directory = this.Directory;
			c.List = new List<MediaInfo>();
			foreach(var media in this.List)
			{
				c.Add(media.Copy());
			}
			return c;
		}

		/// <summary>
		/// Compares paths ignoring case, and the first match wins.
		/// </summary>
		public MediaInfo GetMediaByPath(string path)
		{
			foreach(var media in this.List)
			{
				if(string.Compare(path, media.Path, true) == 0)
				{
					return media;
				}
			}
			return null;
		}

		/// <summary>
		/// When no path matches, falls back to the first item, or to -1 for an empty list.
		/// </summary>
		public void SetCurrentMediaByPath(string path)
		{
			if(this.List.Count > 0)
			{
				for(var i = 0; i < this.List.Count; i++)
				{
					if(string.Compare(path, this.List[i].Path, true) == 0)
					{
						this._currentIndex = i;
						return;
					}
				}
			}
			MoveFirst();
		}

    }
}
