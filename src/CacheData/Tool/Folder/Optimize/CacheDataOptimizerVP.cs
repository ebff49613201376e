/*
 * Decorates another ICacheDataOptimizer for VP system projects. Before the wrapped optimizer runs,
 * the project at the working copy path must pass a registration check and be locked; after the run
 * the lock is released. The VP service comes from the creator on each call, so runs do not share a
 * service. GetCacheFolderSize delegates directly and takes no lock. Failures are logged and
 * rethrown to the caller.
 */
using System;
using ICacheDataOptimizer = Welbetor.IA.daltaRix.ChronusENG.Services.Revision.Commands.ICacheDataOptimizer;
using OptimizeCacheDataProgressEventArgs = Welbetor.IA.daltaRix.ChronusENG.Services.Revision.Commands.OptimizeCacheDataProgressEventArgs;
using CacheFolderSize = Welbetor.IA.daltaRix.ChronusENG.Services.Revision.Commands.CacheFolderSize;
using WorkingCopyFolderPath = Welbetor.IA.daltaRix.ChronusENG.Services.Revision.Commands.WorkingCopyFolderPath;
using CacheDataOptimizer = Welbetor.IA.daltaRix.ChronusENG.Services.Revision.Commands.CacheDataOptimizer;
using Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.SystemDesign.BusinessFunction;
using Welbetor.IA.daltaRix.ChronusENG.Log;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Optimize;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Progress;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Optimize
{
    class CacheDataOptimizerVP : ICacheDataOptimizer
    {
        private readonly ILogger logger;
        private readonly ICacheDataOptimizer command;
        private readonly IVPProjectDataServiceCreator creator;

        public CacheDataOptimizerVP(ICacheDataOptimizer command, IVPProjectDataServiceCreator creator)
        {
            this.logger = LoggerManager.Instance.GetLoggerByObject(this);
            this.command = command;
            this.creator = creator;
        }

        public CacheFolderSize GetCacheFolderSize(WorkingCopyFolderPath workingCopyFolderPath)
        {
            return command.GetCacheFolderSize(workingCopyFolderPath);
        }

        public void OptimizeCacheFolder(WorkingCopyFolderPath workingCopyFolderPath, TimeSpan timeout, EventHandler<OptimizeCacheDataProgressEventArgs> progress)
        {
            string pathAsString = workingCopyFolderPath.ToString();
            IVPProjectDataService service = creator.Create();
            // Becomes true only once LockProject has returned; if the check or the lock throws,
            // finally skips the unlock.
            bool needsAtTheEnd = false;
            try
            {
                NotifyMessageProgress(progress, OptimizerMessages.CheckingProject);
                service.CheckRegisteredProject(pathAsString);
                NotifyMessageProgress(progress, OptimizerMessages.ProjectChecked);

                NotifyMessageProgress(progress, OptimizerMessages.LockingProject);
                service.LockProject(pathAsString);
                NotifyMessageProgress(progress, OptimizerMessages.ProjectLocked);
                needsAtTheEnd = true;

                // Progress from the actual optimization goes to the same handler as the lock
                // messages, so a listener sees one ordered stream of events.
                command.OptimizeCacheFolder(workingCopyFolderPath, timeout, progress);
            }
            catch (Exception exp)
            {
                logger.Debug(@"OptimizeCacheFolder", exp);
                // After being logged at debug level, the exception is handed to the shared
                // handler, and the bare throw; keeps its original stack trace.
                CacheDataOptimizer.HandleExceptionIfNotChronusException(exp);
                throw;
            }
            finally
            {
                // The unlock also runs when the optimization fails. An exception from the unlock
                // escapes the finally block and replaces any exception still propagating.
                if (needsAtTheEnd)
                {
                    try
                    {
                        NotifyMessageProgress(progress, OptimizerMessages.UnlockingProject);
                        service.UnlockProject();
                        NotifyMessageProgress(progress, OptimizerMessages.ProjectUnlocked);
                    }
                    catch (Exception exp)
                    {
                        logger.Error(@"OptimizeCacheFolder Unlock error", exp);
                        CacheDataOptimizer.HandleExceptionIfNotChronusException(exp);
                        throw;
                    }
                }
            }
        }

        private void NotifyMessageProgress(EventHandler<OptimizeCacheDataProgressEventArgs> progress, string message)
        {
            if (progress != null)
            {
                // These are message-only events: a progress and total of -1 make Convert produce a
                // timestamped CleanupProgress with null Step and Max.
                progress.Invoke(this, new OptimizeCacheDataProgressEventArgs(message, -1L, -1L, false));
            }
        }
    }
}
