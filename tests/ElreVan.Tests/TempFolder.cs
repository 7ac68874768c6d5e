using System;
using System.IO;
using Xunit;

// Windows Forms under Mono and the process-wide Trace listeners are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElreVan.Tests
{
    /// <summary>A new empty folder under the temp folder, removed when disposed.</summary>
    public sealed class TempFolder : IDisposable
    {
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ElreVan.Tests." + Guid.NewGuid());

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public string File(string name, string text)
        {
            string path = System.IO.Path.Combine(Path, name);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
