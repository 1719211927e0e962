/*
 * Holds one playlist item: its path, whether that path is absolute, a file hash with the algorithm
 * that made it, a timeout, a play count and a media type. Each time Path is set, MediaExtension
 * derives the type from the path's extension, and the type can still be set directly afterwards.
 * All four constructors go through Constractor, where the defaults are an empty hash and MD5.
 */
using System.IO;

namespace Ralvanex.Products.Fdse.Content
{
    public class MediaInfo
    {
        public MediaInfo()
        {
            this.Constractor(string.Empty, false, string.Empty, Utilities.HashTypes.Md5);
        }

        public MediaInfo(string path)
        {
            this.Constractor(path, false, string.Empty, Utilities.HashTypes.Md5);
        }

        public MediaInfo(string path, bool isAbsolute)
        {
            this.Constractor(path, isAbsolute, string.Empty, Utilities.HashTypes.Md5);
        }

        public MediaInfo(string path, bool isAbsolute, string hashString, Utilities.HashTypes hashType)
        {
            this.Constractor(path, isAbsolute, hashString, hashType);
        }

        /// <summary>
        /// Path is assigned through its property, so MediaType is derived here as well.
        /// </summary>
        private void Constractor(string path, bool isAbsolute, string hashString, Utilities.HashTypes hashType)
        {
            this.Path = path;
            this.IsAbsolute = isAbsolute;
            this.HashString = hashString;
            this.HashType = hashType;
        }

        private string _path = string.Empty;
        private MediaTypes _mediaType = MediaTypes.Unknowen;
        private string _hashString = string.Empty;
        private bool _isAbsolute;
        /// <summary>
        /// Every new item starts at 10, and Copy carries the value over.
        /// </summary>
        private double _timeOut = 10;
        private int _playCount;

        public bool IsAbsolute
        {
            get { return _isAbsolute; }
            set { _isAbsolute = value; }
        }

        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;

                // Setting Path overwrites any MediaType set earlier. For example, assigning
                // "clip.mp4" after MediaType was changed by hand replaces the type with whatever
                // MediaExtension maps ".mp4" to.
                var ext = System.IO.Path.GetExtension(_path);
                _mediaType = MediaExtension.GetMediaType(ext);
            }
        }

        public MediaTypes MediaType
        {
            get { return _mediaType; }
            set { _mediaType = value; }
        }

        public string Name
        {
            get
            {
                var path = string.Empty;
                // A path that GetFileName cannot parse gives an empty Name instead of an
                // exception.
                try
                {
                    path = System.IO.Path.GetFileName(_path);
                }
                catch { }
                return path;
            }
        }
        
        public string HashString
        {
            get { return _hashString; }
            set { _hashString = value; }
        }

        public Utilities.HashTypes HashType { get; set; }

        public double TimeOut
        {
            get { return _timeOut; }
            set { _timeOut = value; }
        }

        public int PlayCount
        {
            get
            {
                return _playCount;
            }
            set
            {
                _playCount = value;
            }
        }

        public MediaInfo Copy()
        {
            var media = new MediaInfo(this.Path, this.IsAbsolute);
            media.HashString = this.HashString;
            media.HashType = this.HashType;

            // Copied after construction because the constructor derived the type again from the
            // extension; this keeps a type that was set by hand.
            media.MediaType = this.MediaType;
            media.TimeOut = this.TimeOut;
            media.PlayCount = this.PlayCount;
            return media;
        }
    }
}
