using System;
using System.IO;

namespace PELDEBEX.Utils.Common
{
    /// <summary>
    /// File system helpers that accept missing paths.
    /// </summary>
    public static class Disk
    {
        /// <summary>
        /// A blank path (a file name with no folder) is a no-op, as is an existing folder.
        /// </summary>
        public static void SafeCreateDirectory(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Deletes the file if it is there; errors are swallowed.
        /// </summary>
        public static void SafeDelete(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
