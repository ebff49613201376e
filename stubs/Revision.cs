// Stand-in for the ChronusENG revision service's cache commands. It measures and walks the cache data
// of an AD project folder on the file system; its optimization reports each cache file and changes nothing.
using System;
using System.IO;
using System.Linq;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.Revision
{
    /// <summary>
    /// The names of the folders of a working folder.
    /// </summary>
    public static class WorkingFolderFileConstants
    {
        public const string RepositoryFolderName = "Repository";

        public const string WorkingCopyFolderName = "WorkingCopy";

        public const string ReferenceFolderName = "Reference";

        public const string LabelFolderName = "Label";
    }
}

namespace Welbetor.IA.daltaRix.ChronusENG.Services.Revision.Commands
{
    /// <summary>
    /// The path of an AD project folder that holds a working copy.
    /// </summary>
    public class WorkingCopyFolderPath
    {
        private readonly string path;

        public WorkingCopyFolderPath(string path)
        {
            this.path = path;
        }

        public override string ToString()
        {
            return this.path;
        }
    }

    /// <summary>
    /// The progress of an optimization: Progress and TotalProgress are -1 when there are no counts.
    /// </summary>
    public class OptimizeCacheDataProgressEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public long Progress { get; private set; }

        public long TotalProgress { get; private set; }

        public OptimizeCacheDataProgressEventArgs(string message, long progress, long totalProgress, bool isCompleted)
        {
            this.Message = message;
            this.Progress = progress;
            this.TotalProgress = totalProgress;
        }
    }

    /// <summary>
    /// The size of the cache data.
    /// </summary>
    public class CacheFolderSize
    {
        /// <summary>
        /// The size in bytes.
        /// </summary>
        public long Size { get; private set; }

        public CacheFolderSize(long size)
        {
            this.Size = size;
        }
    }

    /// <summary>
    /// Optimizes the cache data of a working copy.
    /// </summary>
    public interface ICacheDataOptimizer
    {
        CacheFolderSize GetCacheFolderSize(WorkingCopyFolderPath workingCopyFolderPath);

        void OptimizeCacheFolder(WorkingCopyFolderPath workingCopyFolderPath, TimeSpan timeout, EventHandler<OptimizeCacheDataProgressEventArgs> progress);
    }

    /// <summary>
    /// Creates the cache data optimizer.
    /// </summary>
    public class CacheDataOptimizerFactory
    {
        public ICacheDataOptimizer Create()
        {
            return new CacheDataOptimizer();
        }
    }

    /// <summary>
    /// Optimizes the cache data under the Repository folder of an AD project folder.
    /// </summary>
    public class CacheDataOptimizer : ICacheDataOptimizer
    {
        /// <summary>
        /// Adds up the sizes of the files under the Repository folder.
        /// </summary>
        public CacheFolderSize GetCacheFolderSize(WorkingCopyFolderPath workingCopyFolderPath)
        {
            return new CacheFolderSize(GetCacheFiles(workingCopyFolderPath).Sum(f => new FileInfo(f).Length));
        }

        /// <summary>
        /// Reports a step for each cache file.
        /// </summary>
        /// <exception cref="ServiceException">The path is not rooted, the folder is missing, or it holds no Repository folder.</exception>
        public void OptimizeCacheFolder(WorkingCopyFolderPath workingCopyFolderPath, TimeSpan timeout, EventHandler<OptimizeCacheDataProgressEventArgs> progress)
        {
            var files = GetCacheFiles(workingCopyFolderPath);
            for (var i = 0; i < files.Length; i++)
            {
                progress(this, new OptimizeCacheDataProgressEventArgs("Cache file " + files[i], i + 1, files.Length, i + 1 == files.Length));
            }
        }

        /// <summary>
        /// Lets a ChronusException pass, for its caller to rethrow; throws any other as a ChronusException.
        /// </summary>
        public static void HandleExceptionIfNotChronusException(Exception e)
        {
            if (!(e is ChronusException))
            {
                throw new ChronusException(null, e.Message, e);
            }
        }

        private static string[] GetCacheFiles(WorkingCopyFolderPath workingCopyFolderPath)
        {
            var path = workingCopyFolderPath.ToString();
            if (!Path.IsPathRooted(path))
            {
                throw new ServiceException(ErrorCodeDetailServerServiceRevisionService.WorkingCopyPathIsInvalidFormat, "The path is not rooted: " + path);
            }
            if (!Directory.Exists(path))
            {
                throw new ServiceException(ErrorCodeDetailServerServiceRevisionService.WorkingCopyCannotBeAccessed, "The folder cannot be accessed: " + path);
            }
            var repositoryFolderPath = Path.Combine(path, WorkingFolderFileConstants.RepositoryFolderName);
            if (!Directory.Exists(repositoryFolderPath))
            {
                throw new ServiceException(ErrorCodeDetailServerServiceRevisionService.NotWorkingCopyFolder, "The folder is not a working copy: " + path);
            }
            return Directory.GetFiles(repositoryFolderPath, "*", SearchOption.AllDirectories);
        }
    }
}

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData
{
    /// <summary>
    /// The exception of the revision service, with its error code.
    /// </summary>
    [Serializable]
    public class ServiceException : ChronusException
    {
        public ServiceException(ErrorCode errorCode, string msg) : base(errorCode, msg, null)
        {
        }
    }
}
