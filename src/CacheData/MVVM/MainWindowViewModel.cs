/*
 * View model for the cleanup window. UpdateAsync builds the folder tree from IFolderExplore into
 * RootFolderModels. The current selection and check marks drive the Can* flags that enable
 * actions. Delete and optimize work runs on the thread pool. Its continuations go to the scheduler
 * captured from the calling context, so tree and property updates happen there. Failures are
 * rethrown as CacheDataCleanupToolException with an error code. SetOperationOptions must be called
 * before any optimize call, and OpenFolder and RetriveADProject need a selected node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ChronusENG = Welbetor.IA.daltaRix.ChronusENG;
using Welbetor.IA.daltaRix.ChronusENG.IO;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM.Common;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Accessor;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Args;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Delete;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Explore;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Optimize;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Progress;
using Welbetor.IA.daltaRix.ChronusENG.Services.Revision.Commands;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Diagnostics;
using Welbetor.IA.daltaRix.ChronusENG.Log;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM
{
    public class MainWindowViewModel : NotifyPropertyChangedBase, ITaskCreator
    {
        private readonly ILogger logger;
        /// <summary>
        /// Null means nothing is selected. Each change recomputes the selection-dependent Can*
        /// flags.
        /// </summary>
        private INodeModel selectedFolderModel;
        private string informationPCName;
        private bool canShowADProjects;
        private bool canOpenFolder;
        private bool canDeleteCheckedItems;
        private bool canOptimizeCacheData;
        private readonly IFolderExplore folderExplore;
        private readonly IADProjectRetriver adProjectRetriver;
        private readonly IFolderDeleter folderDeleter;
        /// <summary>
        /// Maps each optimize operation kind to the optimizer that runs it. OptimizeAsync looks a
        /// kind up with the indexer. GetCacheFolderSize uses whichever entry comes first.
        /// </summary>
        private readonly IDictionary<OperationKind, ICacheDataOptimizer> operationKind2Commands;
        private readonly IProcessStartWrapper processStartWrapper;
        private readonly string helpFilePath;
        /// <summary>
        /// Stays null until SetOperationOptions is called; OptimizeAsync reads its timeout.
        /// </summary>
        private OperationOptions operationOptions;

        /// <summary>
        /// UpdateAsync clears this and adds the single explored root. After a failed explore it is
        /// left empty.
        /// </summary>
        public ObservableCollection<INodeModel> RootFolderModels { get; set; }

        public INodeModel SelectedFolderModel
        {
            get { return selectedFolderModel; }
            set
            {
                // Flags are recomputed only when the selection really changed. For example,
                // selecting a HostName node gives CanShowADProjects true, CanOpenFolder true and
                // CanOptimizeCacheData false.
                if (SetProperty(ref selectedFolderModel, value, "SelectedFolderModel"))
                {
                    CanShowADProjects = selectedFolderModel != null && selectedFolderModel.NodeKind == NodeKind.HostName;
                    CanOpenFolder = selectedFolderModel != null;
                    CanOptimizeCacheData = selectedFolderModel != null && selectedFolderModel.NodeKind == NodeKind.ADProject;
                }
            }
        }

        public string InformationPCName
        {
            get { return informationPCName; }
            set { SetProperty(ref informationPCName, value, "InformationPCName"); }
        }

        public bool CanShowADProjects
        {
            get { return canShowADProjects; }
            set { SetProperty(ref canShowADProjects, value, "CanShowADProjects"); }
        }

        public bool CanOpenFolder
        {
            get { return canOpenFolder; }
            set { SetProperty(ref canOpenFolder, value, "CanOpenFolder"); }
        }

        public bool CanDeleteCheckedItems
        {
            get { return canDeleteCheckedItems; }
            set { SetProperty(ref canDeleteCheckedItems, value, "CanDeleteCheckedItems"); }
        }

        public bool CanOptimizeCacheData
        {
            get { return canOptimizeCacheData; }
            set { SetProperty(ref canOptimizeCacheData, value, "CanOptimizeCacheData"); }
        }

        public MainWindowViewModel(IFolderExplore folderExplore, IADProjectRetriver adProjectRetriver, IFolderDeleter folderDeleter, IDictionary<OperationKind, ICacheDataOptimizer> operationKind2Commands, IProcessStartWrapper processStartWrapper, string helpFilePath)
        {
            ArgumentChecker.CheckNull(folderExplore, "folderExplore");
            ArgumentChecker.CheckNull(adProjectRetriver, "adProjectRetriver");
            ArgumentChecker.CheckNull(folderDeleter, "folderDeleter");
            ArgumentChecker.CheckNull(operationKind2Commands, "operationKind2Commands");
            ArgumentChecker.CheckNull(processStartWrapper, "processStartWrapper");
            ArgumentChecker.CheckNullOrEmpty(helpFilePath, "helpFilePath");

            logger = LoggerManager.Instance.GetLoggerByObject(this);
            InformationPCName = Environment.MachineName;

            // The backing fields are assigned directly, so no change notifications are raised for
            // these initial values.
            canShowADProjects = false;
            canOpenFolder = false;
            canDeleteCheckedItems = false;
            canOptimizeCacheData = false;

            RootFolderModels = new ObservableCollection<INodeModel>();
            selectedFolderModel = null;

            this.folderExplore = folderExplore;
            this.adProjectRetriver = adProjectRetriver;
            this.folderDeleter = folderDeleter;
            this.operationKind2Commands = operationKind2Commands;
            this.processStartWrapper = processStartWrapper;
            this.helpFilePath = helpFilePath;
        }

        public void SetOperationOptions(OperationOptions operationOptions)
        {
            ArgumentChecker.CheckNull(operationOptions, "operationOptions");
            this.operationOptions = operationOptions;
            logger.Info("OperationOptions {0}", operationOptions);
        }

        public void ShowHelp()
        {
            try
            {
                // Any failure to start the help file is logged and rethrown with the ShowHelpError
                // code, the path and the original exception.
                processStartWrapper.Start(helpFilePath);
            }
            catch (Exception e)
            {
                logger.Debug("Failed to show help {0}", helpFilePath);
                throw new CacheDataCleanupToolException(ChronusENG.ErrorCodeDetailMaintenanceTools.ShowHelpError, "Failed to show help : " + helpFilePath, e);
            }
        }

        /// <summary>
        /// Propagates the clicked node's check state through the tree. It then enables deletion
        /// only if at least one checked node remains across all roots.
        /// </summary>
        public void CheckChanged(INodeModel folderModel)
        {
            ArgumentChecker.CheckNull(folderModel, "folderModel");
            folderModel.PropageteCheckState();
            CanDeleteCheckedItems = GetCheckedEntries().Count() > 0;
        }

        public void OpenFolder()
        {
            try
            {
                // The path is wrapped in double quotes, so a path containing spaces is passed as a
                // single argument.
                processStartWrapper.Start(string.Format("\"{0}\"", selectedFolderModel.AbsolutePath));
            }
            catch (Exception e)
            {
                logger.Debug("Failed to open folder {0}", selectedFolderModel.AbsolutePath);
                throw new CacheDataCleanupToolException(ChronusENG.ErrorCodeDetailMaintenanceTools.ExploreProcessStartError, "Failed to start explorer : " + selectedFolderModel.AbsolutePath, e);
            }
        }

        /// <summary>
        /// Exploration runs on the thread pool, which keeps the calling thread free. The
        /// continuation runs on the scheduler captured here, so call this from the UI thread to
        /// update RootFolderModels there. The roots are cleared before the failure check, so a
        /// failed explore leaves an empty tree. The exception is tested before Result is read,
        /// because reading Result of a faulted task would throw an AggregateException without the
        /// error code.
        /// </summary>
        public Task UpdateAsync(string rootFolderPath, IEnumerable<string> uerProfilePaths)
        {
            ArgumentChecker.CheckNullOrEmpty(rootFolderPath, "rootFolderPath");

            return Task
                .Run(() =>
                {
                    return folderExplore.Explore(rootFolderPath, uerProfilePaths);
                })
                .ContinueWith(x =>
                {
                    RootFolderModels.Clear();
                    if (x.Exception != null)
                    {
                        throw x.Exception.CreateException(ChronusENG.ErrorCodeDetailMaintenanceTools.UserFolderExploreError, "Failed to explore users folder : " + rootFolderPath);
                    }
                    // The explored entry becomes a root node with no parent.
                    var rootFolderModel = FolderEntryHelper.CreateNodeModel(x.Result, null);
                    RootFolderModels.Add(rootFolderModel);
                    return x.Result;
                }, TaskSchedulerHelper.GetSynchronizationContext());
        }

        /// <summary>
        /// Only a selected HostName node may be refreshed. Any other kind throws with
        /// ADProjectRetriveError and the node name before Update is called.
        /// </summary>
        public void RetriveADProject()
        {
            if (selectedFolderModel.NodeKind != NodeKind.HostName)
            {
                throw new CacheDataCleanupToolException(ChronusENG.ErrorCodeDetailMaintenanceTools.ADProjectRetriveError, "Unexpected Node to retrive ADProject : " + selectedFolderModel.Name);
            }
            selectedFolderModel.Update();
        }

        public Task DeleteAsync(IProgress<CleanupProgress> progress)
        {
            ArgumentChecker.CheckNull(progress, "progress");

            // The checked nodes are gathered into a list on the calling thread. The path
            // projection is deferred, though. The deleter enumerates it on the pool thread, and a
            // failed delete enumerates it again in the continuation.
            var entries = GetCheckedEntries();
            var targetFolderPaths = entries.Select(x => x.AbsolutePath);
            return Task
                .Run(() =>
                {
                    // Start is reported before deleting. Finish is reported in the finally block,
                    // so both appear even when the deleter throws.
                    progress.Report(new CleanupProgress(CommonMessages.Start));
                    try
                    {
                        return folderDeleter.Delete(targetFolderPaths, progress);
                    }
                    finally
                    {
                        progress.Report(new CleanupProgress(CommonMessages.Finish));
                    }
                })
                .ContinueWith(x =>
                {
                    if (x.Exception != null)
                    {
                        // On failure the deleter's result is not available. Instead the targets
                        // that no longer exist on disk are removed from the tree, so folders
                        // deleted before the error still disappear. The wrapped exception is then
                        // thrown.
                        UpdateFromDeletedFolders(GetNotExistringFolderPaths(targetFolderPaths));
                        throw x.Exception.CreateException(ChronusENG.ErrorCodeDetailMaintenanceTools.CacheDataFolderDeleteError, "Failed to delete cache data folders");
                    }
                    // On success the tree is pruned by exactly the paths the deleter returned.
                    UpdateFromDeletedFolders(x.Result);
                    return x.Result;
                }, TaskSchedulerHelper.GetSynchronizationContext());
        }

        public Task OptimizeAsync(IProgress<CleanupProgress> progress, WorkingCopyFolderPath workingCopyFolderPath)
        {
            // The three public optimize methods differ only in the OperationKind they pass to the
            // shared implementation.
            return OptimizeAsync(OperationKind.Optimize, progress, workingCopyFolderPath);
        }

        public Task OptimizeVPAsync(IProgress<CleanupProgress> progress, WorkingCopyFolderPath workingCopyFolderPath)
        {
            return OptimizeAsync(OperationKind.OptimizeVP, progress, workingCopyFolderPath);
        }

        public Task OptimizeRSAsync(IProgress<CleanupProgress> progress, WorkingCopyFolderPath workingCopyFolderPath)
        {
            return OptimizeAsync(OperationKind.OptimizeRS, progress, workingCopyFolderPath);
        }

        /// <summary>
        /// Runs the optimizer registered for the kind on the thread pool. Its events are forwarded
        /// as progress only when CanNotify holds, each stamped with the current time. Start and
        /// Finish are always reported around the run. On failure an error message is reported as
        /// progress and the exception is rethrown. The continuation then wraps it with
        /// CacheDataFolderOptimizeError.
        /// </summary>
        private Task OptimizeAsync(OperationKind operationKind, IProgress<CleanupProgress> progress, WorkingCopyFolderPath workingCopyFolderPath)
        {
            ArgumentChecker.CheckNull(progress, "progress");
            ArgumentChecker.CheckNull(workingCopyFolderPath, "workingCopyFolderPath");

            return Task
                .Run(() =>
                {
                    progress.Report(new CleanupProgress(DateTime.Now, CommonMessages.Start));

                    try
                    {
                        operationKind2Commands[operationKind].OptimizeCacheFolder(
                            workingCopyFolderPath,
                            operationOptions.TimeoutOfOccupingWorkingCopy,
                            (sender, e) =>
                            {
                                if (e.CanNotify())
                                {
                                    progress.Report(e.Convert(DateTime.Now));
                                }
                            });
                    }
                    catch (Exception e)
                    {
                        var category = CacheDataOptimizeErrorCategorizer.GetCategory(e);
                        // The exception is first sorted into a category. If OptimizerMessages has
                        // text for that category, that text is reported; otherwise the exception's
                        // own message is.
                        var message = OptimizerMessages.Category2ErrorMessages.ContainsKey(category) ? OptimizerMessages.Category2ErrorMessages[category] : e.Message;
                        progress.Report(new CleanupProgress(DateTime.Now, message));
                        // A bare throw keeps the original stack trace for the continuation.
                        throw;
                    }
                    finally
                    {
                        progress.Report(new CleanupProgress(DateTime.Now, CommonMessages.Finish));
                    }
                })
                .ContinueWith(x =>
                {
                    if (x.Exception != null)
                    {
                        throw x.Exception.CreateException(ChronusENG.ErrorCodeDetailMaintenanceTools.CacheDataFolderOptimizeError, "Failed to optimize cache data");
                    }
                    return x;
                }, TaskSchedulerHelper.GetSynchronizationContext());
        }

        /// <summary>
        /// Always asks the first optimizer in the dictionary, whatever the operation kind, and runs
        /// synchronously on the calling thread.
        /// </summary>
        public CacheFolderSize GetCacheFolderSize(WorkingCopyFolderPath workingCopyFolderPath)
        {
            return operationKind2Commands.First().Value.GetCacheFolderSize(workingCopyFolderPath);
        }

        private void UpdateFromDeletedFolders(IEnumerable<string> deletedFolderPaths)
        {
            // Paths are handled in descending GetPathDepth order, and each is removed from every
            // root.
            foreach (var folderPath in deletedFolderPaths.OrderByDescending(p => p.GetPathDepth()))
            {
                foreach (var rootFolderModel in RootFolderModels)
                {
                    rootFolderModel.Delete(folderPath);
                    // After each removal every root is set unchecked and PropageteCheckState is
                    // run on it. CanDeleteCheckedItems is then recomputed from what stays checked.
                    rootFolderModel.IsChecked = false;
                    rootFolderModel.PropageteCheckState();
                }
            }
            CanDeleteCheckedItems = GetCheckedEntries().Count() > 0;
        }

        /// <summary>
        /// The filter is lazy and runs when enumerated. A path whose existence check throws counts
        /// as still existing, so it is not removed from the tree.
        /// </summary>
        private static IEnumerable<string> GetNotExistringFolderPaths(IEnumerable<string> folderPaths)
        {
            return folderPaths.Where(f =>
            {
                try
                {
                    return !DirectoryAccessor.Exists(f);
                }
                catch
                {
                    return false;
                }
            });
        }

        /// <summary>
        /// Each root appends its checked nodes to one shared list. Distinct drops a node added more
        /// than once, and its evaluation is deferred until the result is enumerated.
        /// </summary>
        private IEnumerable<INodeModel> GetCheckedEntries()
        {
            var result = new List<INodeModel>();
            foreach (var entry in RootFolderModels)
            {
                entry.RetriveChecked(result);
            }
            return result.Distinct();
        }
    }
}
