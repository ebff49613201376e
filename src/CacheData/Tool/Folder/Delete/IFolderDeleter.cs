/*
 * Deletes a set of folders and reports progress. MainWindowViewModel treats the returned paths as
 * the ones actually deleted.
 */
using System;
using System.Collections.Generic;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Delete
{
    public interface IFolderDeleter
    {
        IEnumerable<string> Delete(IEnumerable<string> targetFolders, IProgress<CleanupProgress> progress);
    }
}
