// Stand-in for the ChronusENG platform's file system accessors, on System.IO.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Welbetor.IA.daltaRix.ChronusENG.IO
{
    /// <summary>
    /// Accesses folders.
    /// </summary>
    public static class DirectoryAccessor
    {
        public static bool Exists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Gets the full paths of the folders right under a folder.
        /// </summary>
        /// <exception cref="DirectoryNotFoundException">The folder does not exist.</exception>
        public static IEnumerable<string> GetDirectoriesInTopDirectory(string path)
        {
            return Directory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Gets the full paths of the files right under a folder.
        /// </summary>
        /// <exception cref="DirectoryNotFoundException">The folder does not exist.</exception>
        public static IEnumerable<string> GetFilesInTopDirectory(string path)
        {
            return Directory.GetFiles(path, "*", SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Deletes an empty folder, trying again up to the retry count.
        /// </summary>
        public static void DeleteFolder(string path, int retryCount)
        {
            for (var i = 0; ; i++)
            {
                try
                {
                    Directory.Delete(path);
                    return;
                }
                catch (IOException) when (i < retryCount)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }

    /// <summary>
    /// Accesses files.
    /// </summary>
    public static class FileAccessor
    {
        public static bool Exists(string path)
        {
            return File.Exists(path);
        }

        public static void DeleteFile(string path)
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Path helpers.
    /// </summary>
    public static class PathExtensions
    {
        /// <summary>
        /// Gets how deep a path is: the number of its separators.
        /// </summary>
        public static int GetPathDepth(this string path)
        {
            var depth = 0;
            foreach (var c in path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
            {
                if (c == Path.DirectorySeparatorChar || c == Path.AltDirectorySeparatorChar)
                {
                    depth++;
                }
            }
            return depth;
        }
    }
}
