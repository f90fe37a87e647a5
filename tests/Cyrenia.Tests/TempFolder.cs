/*
 * Gives each test its own freshly created folder under the system temp directory; File builds
 * paths inside it, and Dispose removes the whole tree.
 */
using System;
using System.IO;

namespace Cyrenia.Tests
{
    /// <summary>A temporary folder for the files a test writes, deleted afterwards.</summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            // A GUID in "N" form keeps concurrent tests from sharing a folder.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "cyrenia-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string File(string name)
        {
            return System.IO.Path.Combine(Path, name);
        }

        public void Dispose()
        {
            try
            {
                // The delete is recursive, and an IOException leaves the folder behind rather than
                // failing the test.
                Directory.Delete(Path, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
