/*
 * Asynchronous cleanup operations that report CleanupProgress: deleting the checked folders, and
 * three optimize variants run against a working copy folder. MainWindowViewModel implements it.
 */
using System;
using System.Threading.Tasks;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool;
using Welbetor.IA.daltaRix.ChronusENG.Services.Revision.Commands;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM
{
    public interface ITaskCreator
    {
        Task DeleteAsync(IProgress<CleanupProgress> progress);

        Task OptimizeAsync(IProgress<CleanupProgress> progress, WorkingCopyFolderPath workingCopyFolderPath);

        Task OptimizeVPAsync(IProgress<CleanupProgress> progress, WorkingCopyFolderPath workingCopyFolderPath);

        Task OptimizeRSAsync(IProgress<CleanupProgress> progress, WorkingCopyFolderPath workingCopyFolderPath);
    }
}
