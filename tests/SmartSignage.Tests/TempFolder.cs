using System;
using System.IO;

namespace SmartSignage.Tests
{
    /// <summary>
    /// A new empty folder for one test, removed afterwards.
    /// </summary>
    internal sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            // The "N" format gives 32 hex digits without hyphens. Each test gets its own folder
            // under a shared parent, so tests never see each other's files.
            this.Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SmartSignageTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.Path);
        }

        public string Path { get; }

        public string Write(string name, string text)
        {
            string file = System.IO.Path.Combine(this.Path, name);
            File.WriteAllText(file, text);
            return file;
        }

        public void Dispose()
        {
            // The delete is recursive, so files left by the test go too. The shared parent folder
            // stays.
            Directory.Delete(this.Path, true);
        }
    }
}
