/*
 * Runs the cache data cleanup tool as a console loop that drives the main window's view model one
 * text command at a time and writes to the output what the window would show. Run reads the
 * options and installs a single-thread synchronization context for the whole session. Each
 * command's asynchronous work is awaited by pumping that context on the calling thread. Errors
 * from one command are printed and the loop goes on to the next line. The view model, the context
 * and the output are shared by every command through the Program instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM.Common;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Accessor;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Args;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Delete;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Explore;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Optimize;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Progress;
using Welbetor.IA.daltaRix.ChronusENG.Services.Revision.Commands;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Diagnostics;
using CacheDataOptimizerFactory = Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Optimize.CacheDataOptimizerFactory;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool
{
    /// <summary>
    /// The start of the tool: a console program that does the main window's part, a command a line.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Combined with AppContext.BaseDirectory in Run, so the help file is looked for beside the
        /// program, not in the current folder.
        /// </summary>
        public const string HelpFileName = "CacheDataCleanupToolHelp.html";

        /// <summary>
        /// The same limit is passed to every progress dialog view model that delete and the three
        /// optimize commands open.
        /// </summary>
        private const int MaxReceivedDetailedInformationCount = 1000;

        private static readonly ProgressMessages DeleteMessages = new ProgressMessages(
            "Deleting the checked cache data folders.", "The cache data folders were deleted.", "Some cache data folders could not be deleted.", "", "", "Close");

        /// <summary>
        /// Shared by all three optimize kinds; the dialog's title, not these texts, tells the kinds
        /// apart.
        /// </summary>
        private static readonly ProgressMessages OptimizeMessages = new ProgressMessages(
            "Optimizing the cache data.", "The cache data was optimized.", "Failed to optimize the cache data.", "", "", "Close");

        private readonly MainWindowViewModel viewModel;
        private readonly SingleThreadSynchronizationContext context;
        private readonly TextWriter output;

        private Program(MainWindowViewModel viewModel, SingleThreadSynchronizationContext context, TextWriter output)
        {
            this.viewModel = viewModel;
            this.context = context;
            this.output = output;
        }

        public static void Main(string[] args)
        {
            // Production entry: the users root folder and the console; Run takes these as
            // parameters instead.
            Run(args, UsersFolder.GetRootFolderPath(), Console.In, Console.Out);
        }

        /// <summary>
        /// Takes the options, builds the main window's view model and runs the commands read from the input.
        /// </summary>
        /// <param name="args">[--timeout TimeSpan] [user profile path ...]</param>
        /// <param name="rootFolderPath">The users root</param>
        /// <param name="input">The commands, one a line</param>
        /// <param name="output">What the window would show</param>
        public static void Run(string[] args, string rootFolderPath, TextReader input, TextWriter output)
        {
            var operationOptions = new OperationOptions();
            var userProfilePaths = new List<string>();
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--timeout")
                {
                    // An option word followed by a TimeSpan in the invariant format, such as
                    // "--timeout 00:05:00" for five minutes; the index skips past the value so it
                    // is not taken as a profile path.
                    operationOptions.TimeoutOfOccupingWorkingCopy = TimeSpan.Parse(args[++i], CultureInfo.InvariantCulture);
                }
                else
                {
                    userProfilePaths.Add(args[i]);
                }
            }

            // Installed so that work the view models post through SynchronizationContext.Current
            // comes back to this thread, where Wait runs it; the previous context is put back in
            // the finally block even if a command loop throws.
            var previousContext = SynchronizationContext.Current;
            var context = new SingleThreadSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                var viewModel = CreateMainWindowViewModel(Path.Combine(AppContext.BaseDirectory, HelpFileName));
                viewModel.SetOperationOptions(operationOptions);
                output.WriteLine("PC name: {0}", viewModel.InformationPCName);
                output.WriteLine("Options: {0}", operationOptions);
                new Program(viewModel, context, output).ReadCommands(input, rootFolderPath, userProfilePaths);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previousContext);
            }
        }

        /// <summary>
        /// Creates the main window's view model from the real parts, as the window does.
        /// </summary>
        /// <param name="helpFilePath">The help file's path</param>
        /// <returns>The main window's view model</returns>
        public static MainWindowViewModel CreateMainWindowViewModel(string helpFilePath)
        {
            // Registered on each call, before any optimizer or view model is built, so the error
            // categories have their texts when an optimization fails.
            OptimizerMessages.SetupErrorMessages(new Dictionary<CacheDataOptimizeErrorCategory, string>
            {
                { CacheDataOptimizeErrorCategory.CannotBeAccessed, "The cache data folder cannot be accessed." },
                { CacheDataOptimizeErrorCategory.InvalidFormat, "The cache data folder path is invalid." },
                { CacheDataOptimizeErrorCategory.NotWorkingCopyFolder, "The folder is not a working copy folder." },
                { CacheDataOptimizeErrorCategory.SystemProjectIsUsedByTheOtherUser, "The system project is used by the other user." },
            });

            // Only these three kinds get an optimizer, each its own instance from the factory.
            var operationKind2Commands = new Dictionary<OperationKind, ICacheDataOptimizer>();
            foreach (var operationKind in new[] { OperationKind.Optimize, OperationKind.OptimizeVP, OperationKind.OptimizeRS })
            {
                operationKind2Commands[operationKind] = CacheDataOptimizerFactory.Create(operationKind);
            }

            return new MainWindowViewModel(
                new FolderExplore(),
                new ADProjectRetriver(new SessionManagerCreator()),
                new FolderDeleter(),
                operationKind2Commands,
                new ProcessStartWrapper(),
                helpFilePath);
        }

        private void ReadCommands(TextReader input, string rootFolderPath, IEnumerable<string> userProfilePaths)
        {
            string line;
            // The line is trimmed before the check, so " quit " also ends the loop, as does the
            // end of the input.
            while ((line = input.ReadLine()) != null && line.Trim() != "quit")
            {
                // Split into at most two parts, so the argument keeps inner spaces; for "select
                // C:\a b" the command is "select" and the argument, once trimmed, is "C:\a b".
                var words = line.Trim().Split(new[] { ' ' }, 2);
                try
                {
                    this.Execute(words[0], words.Length > 1 ? words[1].Trim() : "", rootFolderPath, userProfilePaths);
                }
                catch (Exception e)
                {
                    // A failed command never ends the loop: its message is printed and the next
                    // line is read.
                    var aggregateException = e as AggregateException;
                    // Flatten unwraps nested AggregateExceptions so each real cause prints on its
                    // own line; any other exception is wrapped in a one-element sequence.
                    foreach (var exception in aggregateException != null ? aggregateException.Flatten().InnerExceptions : (IEnumerable<Exception>)new[] { e })
                    {
                        this.output.WriteLine("Error: {0}", exception.Message);
                    }
                }
            }
        }

        private void Execute(string command, string argument, string rootFolderPath, IEnumerable<string> userProfilePaths)
        {
            switch (command)
            {
            // A blank line does nothing.
            case "":
                break;
            case "explore":
                // The tree is printed only after the update has finished, since Wait pumps the
                // context until the task ends.
                this.Wait(this.viewModel.UpdateAsync(rootFolderPath, userProfilePaths));
                this.PrintTree();
                break;
            case "select":
                // For a path not in the tree Find returns null, so this clears the selection; the
                // flags are printed either way.
                this.viewModel.SelectedFolderModel = this.Find(argument);
                this.output.WriteLine("CanShowADProjects={0} CanOpenFolder={1} CanOptimizeCacheData={2}",
                    this.viewModel.CanShowADProjects, this.viewModel.CanOpenFolder, this.viewModel.CanOptimizeCacheData);
                break;
            case "projects":
                if (this.IsAvailable(this.viewModel.CanShowADProjects, "CanShowADProjects"))
                {
                    this.viewModel.RetriveADProject();
                    this.PrintTree();
                }
                break;
            case "check":
            case "uncheck":
                var folderModel = this.Find(argument);
                if (folderModel != null)
                {
                    // The view model is told after the flag is set, so the tree printed next shows
                    // the state after CheckChanged.
                    folderModel.IsChecked = command == "check";
                    this.viewModel.CheckChanged(folderModel);
                    this.PrintTree();
                }
                break;
            case "delete":
                if (this.IsAvailable(this.viewModel.CanDeleteCheckedItems, "CanDeleteCheckedItems"))
                {
                    try
                    {
                        // The tree is printed in the finally block, so what was and was not
                        // deleted shows even when the dialog's task fails and the error goes on to
                        // ReadCommands.
                        this.ShowProgressDialog(new ProgressDialogViewModel("Delete", DeleteMessages, MaxReceivedDetailedInformationCount, this.viewModel));
                    }
                    finally
                    {
                        this.PrintTree();
                    }
                }
                break;
            case "optimize":
                this.Optimize(OperationKind.Optimize);
                break;
            case "optimize-vp":
                this.Optimize(OperationKind.OptimizeVP);
                break;
            case "optimize-rs":
                this.Optimize(OperationKind.OptimizeRS);
                break;
            case "size":
                // The size is gated on CanOptimizeCacheData, like the optimize commands, and read
                // from the selected folder.
                if (this.IsAvailable(this.viewModel.CanOptimizeCacheData, "CanOptimizeCacheData"))
                {
                    var cacheFolderSize = this.viewModel.GetCacheFolderSize(new WorkingCopyFolderPath(this.viewModel.SelectedFolderModel.AbsolutePath));
                    this.output.WriteLine("Cache folder size: {0} bytes", cacheFolderSize.Size);
                }
                break;
            case "open":
                if (this.IsAvailable(this.viewModel.CanOpenFolder, "CanOpenFolder"))
                {
                    this.viewModel.OpenFolder();
                }
                break;
            case "help":
                this.viewModel.ShowHelp();
                break;
            default:
                this.output.WriteLine("Unknown command: {0}", command);
                break;
            }
        }

        /// <summary>
        /// Runs one optimize kind on the selected folder; the dialog's title is the kind's name,
        /// such as "OptimizeVP".
        /// </summary>
        private void Optimize(OperationKind operationKind)
        {
            if (this.IsAvailable(this.viewModel.CanOptimizeCacheData, "CanOptimizeCacheData"))
            {
                var workingCopyFolderPath = new WorkingCopyFolderPath(this.viewModel.SelectedFolderModel.AbsolutePath);
                this.ShowProgressDialog(new ProgressDialogViewModel(
                    operationKind, operationKind.ToString(), OptimizeMessages, MaxReceivedDetailedInformationCount, this.viewModel, workingCopyFolderPath));
            }
        }

        private void ShowProgressDialog(ProgressDialogViewModel progressDialogViewModel)
        {
            try
            {
                // The dialog's task runs to its end here, as the window's modal dialog would.
                this.Wait(progressDialogViewModel.StartAsync());
            }
            finally
            {
                // Written in the finally block, so the title, details and message appear even when
                // the task failed; the exception then goes on to the caller.
                this.output.WriteLine(progressDialogViewModel.Title);
                this.output.WriteLine(progressDialogViewModel.ProgressDetailedInformation);
                this.output.WriteLine(progressDialogViewModel.ProgressMessage);
            }
        }

        private void Wait(Task task)
        {
            // Blocks this thread while running what the task posts; returning before completion
            // would leave posted work unrun.
            this.context.RunUntil(task);
            // Only a faulted task has an Exception, so a canceled task returns here without an
            // error; the AggregateException thrown is flattened in ReadCommands.
            if (task.Exception != null)
            {
                throw task.Exception;
            }
        }

        /// <summary>
        /// Prints why a command was skipped and returns the flag unchanged, so callers can test and
        /// report in one step.
        /// </summary>
        private bool IsAvailable(bool canExecute, string name)
        {
            if (!canExecute)
            {
                this.output.WriteLine("Not available: {0} is false.", name);
            }
            return canExecute;
        }

        private INodeModel Find(string folderPath)
        {
            // The first root whose subtree holds the path wins; roots after it are not searched.
            var folderModel = this.viewModel.RootFolderModels.Select(x => x.Find(folderPath)).FirstOrDefault(x => x != null);
            if (folderModel == null)
            {
                this.output.WriteLine("No such folder in the tree: {0}", folderPath);
            }
            return folderModel;
        }

        private void PrintTree()
        {
            foreach (var rootFolderModel in this.viewModel.RootFolderModels)
            {
                this.PrintNode(rootFolderModel, "");
            }
        }

        private void PrintNode(INodeModel folderModel, string indent)
        {
            // Three states: "x" for checked, a space for unchecked and "-" for null, the undecided
            // state.
            var checkState = folderModel.IsChecked.HasValue ? (folderModel.IsChecked.Value ? "x" : " ") : "-";
            this.output.WriteLine("{0}[{1}] {2} : {3}", indent, checkState, folderModel.Name, folderModel.AbsolutePath);
            foreach (var child in folderModel.Children)
            {
                // Each level adds two spaces, so a child of a root prints as "  [x] name : path".
                this.PrintNode(child, indent + "  ");
            }
        }
    }

    /// <summary>
    /// Runs what the view models post, on the thread that waits, in order, as a window's dispatcher does.
    /// </summary>
    internal sealed class SingleThreadSynchronizationContext : SynchronizationContext
    {
        /// <summary>
        /// Callbacks are taken in the order they were posted and run one at a time on the thread in
        /// RunUntil.
        /// </summary>
        private readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> queue = new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();

        /// <summary>
        /// Only enqueues: nothing runs until a RunUntil call takes it, so work posted between
        /// commands waits for the next Wait.
        /// </summary>
        public override void Post(SendOrPostCallback d, object state)
        {
            this.queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
        }

        /// <summary>
        /// Runs the posted work until the task ends.
        /// </summary>
        /// <param name="task">The task</param>
        public void RunUntil(Task task)
        {
            // Posts an empty callback once the task ends, whatever thread ends it, so Take below
            // wakes up and the loop sees IsCompleted; without it the loop could block forever when
            // the task's last step posts nothing.
            task.ContinueWith(x => this.Post(_ => { }, null), TaskScheduler.Default);
            // Completion is checked before each Take, so an already finished task returns without
            // blocking.
            while (!task.IsCompleted)
            {
                var work = this.queue.Take();
                work.Key(work.Value);
            }
        }
    }
}
