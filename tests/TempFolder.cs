/*
 * Creates a uniquely named folder under the system temp path on construction and recursively
 * deletes it on Dispose.
 */
using System;
using System.IO;

namespace QuickBooksSync.Tests
{
    /// <summary>
    /// A fresh folder under the temp path, deleted on dispose.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public TempFolder()
        {
            // The "N" GUID format gives 32 hex digits without hyphens, so each instance gets its
            // own folder.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "qbsync-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string File(string relativePath)
        {
            return System.IO.Path.Combine(Path, relativePath);
        }

        public void Dispose()
        {
            // Recursive delete also removes files and subfolders left inside.
            Directory.Delete(Path, true);
        }
    }
}
