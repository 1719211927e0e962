/*
 * Provides file hashing that reports failure through an empty result and a static message. It also
 * supplies a millisecond clock, which ContentUpdater compares to order watcher events against
 * rebuilds. ColorList collects each named WPF brush as a pair of name and color string.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Media;

namespace Ralvanex.Products.Fdse.Content
{
    public static class Utilities
    {
        public enum HashTypes
        {
            Md5,
            Sha1,
        }

        /// <summary>
        /// A single static slot. Each GetHashStringFromFile call clears it and sets it only on an
        /// exception, so it holds the outcome of the latest call from any thread.
        /// </summary>
        public static string LastErrorMessage = string.Empty;

        /// <summary>
        /// Returns the hash as uppercase hex with no dashes, so MD5 gives 32 characters and SHA-1
        /// gives 40. The result is an empty string when the file is missing or reading fails, and
        /// any hash type other than Sha1 uses MD5.
        /// </summary>
        public static string GetHashStringFromFile(string filePath, HashTypes hashType)
        {
            LastErrorMessage = string.Empty;
            var hashString = string.Empty;

            try
            {
                if (File.Exists(filePath))
                {
                    byte[] hashBytes;
                    // FileShare.Read lets other readers keep the file open while it is being
                    // hashed.
                    using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        switch (hashType)
                        {
                            case HashTypes.Sha1:
                                var sha1 = new SHA1CryptoServiceProvider();
                                hashBytes = sha1.ComputeHash(fs);
                                break;
                            default:
                                var md5 = new MD5CryptoServiceProvider();
                                hashBytes = md5.ComputeHash(fs);
                                break;
                        }
                    }

                    hashString = System.BitConverter.ToString(hashBytes).Replace("-", "");
                }
            }
            catch(System.Exception ex)
            {
                LastErrorMessage = ex.Message;
            }

            return hashString;
        }

        /// <summary>
        /// Milliseconds from the monotonic clock. Unlike Environment.TickCount, it does not wrap
        /// to negative values after about 24.9 days of uptime.
        /// </summary>
        public static long TickCount
        {
            // With a Frequency of 10,000,000, the divisor is 10,000, so a timestamp of 25,000,000
            // reads as 2,500 ms.
            get { return Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000); }
        }

        public static string GetMd5HashStringFromFile(string filePath)
        {
            return GetHashStringFromFile(filePath, HashTypes.Md5);
        }

        public static string GetSha1HashStringFromFile(string filePath)
        {
            return GetHashStringFromFile(filePath, HashTypes.Sha1);
        }
    }

    public class ColorList : List<ColorDefinition>
    {
        /// <summary>
        /// Reads each static property of Brushes by name and converts the name back to a brush to
        /// get its string form, which for these solid brushes is a #AARRGGBB value. The list order
        /// follows GetProperties, which does not promise a fixed order.
        /// </summary>
        public ColorList()
        {
            // このクラスのすべての属性（プロパティ）を取得します
            System.Type t = typeof(System.Windows.Media.Brushes);
            PropertyInfo[] pis = t.GetProperties();

            // すべてのプロパティのリストを出力します
            foreach (PropertyInfo pi in pis)
            {
                var converter = new System.Windows.Media.BrushConverter();
                var brush = (Brush)converter.ConvertFromString(pi.Name);
                this.Add(new ColorDefinition(pi.Name, brush.ToString()));
            }
        }
    }

    public class ColorDefinition
    {
        public ColorDefinition(string name, string hex)
        {
            this.Name = name;
            this.Hex = hex;
        }

        public string Name { get; set; }
        public string Hex { get; set; }
    }
}
