/*
 * Drives a progress dialog for one cleanup operation. The constructor validates the operation
 * kind, messages and optional working-copy path, and StartAsync asks the ITaskCreator for the
 * matching task. The task reports through a Progress<CleanupProgress>, whose handler updates the
 * bound progress bar values and keeps a rolling log of the most recent detail messages. When the
 * task ends, a continuation unhooks the handler, enables closing and the button, and sets the
 * succeeded or failed message, rethrowing on failure. All visible state is exposed as
 * change-notifying properties for data binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Welbetor.IA.daltaRix.ChronusENG.Log;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM.Common;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool;
using Welbetor.IA.daltaRix.ChronusENG.Services.Revision.Commands;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM
{
    public class ProgressDialogViewModel : NotifyPropertyChangedBase
    {
        private readonly ILogger logger;
        private readonly OperationKind operationKind;
        /// <summary>
        /// Created in the constructor, so by Progress&lt;T&gt; semantics its ProgressChanged
        /// handler runs on the synchronization context that was current at construction, typically
        /// the UI thread when the dialog is built there.
        /// </summary>
        private readonly Progress<CleanupProgress> progress;
        private readonly ITaskCreator taskCreator;
        private readonly string title;
        private readonly ProgressMessages progressMessages;
        /// <summary>
        /// Null for Delete and required for the three optimize kinds; it is passed only to the
        /// optimize task methods.
        /// </summary>
        private readonly WorkingCopyFolderPath workingCopyFolderPath;
        /// <summary>
        /// Upper bound, at least 2, on how many detail messages are kept and shown.
        /// </summary>
        public readonly int maxReceivedDetailedInformationCount;
        private string progressMessage;
        private int progressCurrent;
        private int progressMax;
        private bool isIndeterminate;
        private string progressDetailedInformation;
        private string buttonTitle;
        private bool buttonAvailable;
        private bool canClose;
        private RelayCommand toDelegateCommandThatExecuteNothing;

        public string Title
        {
            get { return this.title; }
        }

        public string ProgressMessage
        {
            get { return this.progressMessage; }
            set { this.SetProperty(ref this.progressMessage, value); }
        }

        public int ProgressCurrent
        {
            get { return this.progressCurrent; }
            set { this.SetProperty(ref this.progressCurrent, value); }
        }

        public int ProgressMax
        {
            get { return this.progressMax; }
            set { this.SetProperty(ref this.progressMax, value); }
        }

        public bool IsIndeterminate
        {
            get { return this.isIndeterminate; }
            set { this.SetProperty(ref this.isIndeterminate, value); }
        }

        /// <summary>
        /// Guarded by lockObject so reads and writes of the joined detail text are serialized.
        /// </summary>
        public string ProgressDetailedInformation
        {
            get
            {
                lock (this.lockObject)
                {
                    return this.progressDetailedInformation;
                }
            }

            set
            {
                lock (this.lockObject)
                {
                    this.SetProperty(ref this.progressDetailedInformation, value);
                }
            }
        }

        public string ButtonTitle
        {
            get { return this.buttonTitle; }
            set { this.SetProperty(ref this.buttonTitle, value); }
        }

        public bool ButtonAvailable
        {
            get { return this.buttonAvailable; }
            set { this.SetProperty(ref this.buttonAvailable, value); }
        }

        public bool CanClose
        {
            get { return this.canClose; }
            set { this.SetProperty(ref this.canClose, value); }
        }

        public OperationKind OperationKind
        {
            get { return this.operationKind; }
        }

        // Storing the detailed information notified from task.
        private object lockObject = new object();
        /// <summary>
        /// Most recent detail messages, oldest first; OnProgressChanged trims this list to
        /// maxReceivedDetailedInformationCount entries.
        /// </summary>
        private IList<string> receivedDetailedInformation = new List<string>();

        /// <summary>
        /// Shorthand for a Delete operation, which must not have a working-copy path.
        /// </summary>
        public ProgressDialogViewModel(
            string title,
            ProgressMessages progressMessages,
            int maxReceivedDetailedInformationCount,
            ITaskCreator taskCreator)
            : this(OperationKind.Delete, title, progressMessages, maxReceivedDetailedInformationCount, taskCreator, null)
        {
        }

        public ProgressDialogViewModel(
            OperationKind operationKind,
            string title,
            ProgressMessages progressMessages,
            int maxReceivedDetailedInformationCount,
            ITaskCreator taskCreator,
            WorkingCopyFolderPath workingCopyFolderPath)
        {
            // The kind must not be None. Delete requires a null path, while Optimize, OptimizeVP
            // and OptimizeRS require a non-null one. The title must be non-empty, and the detail
            // limit must be greater than 1, so 0 and 1 are rejected.
            ArgumentChecker.CheckValue(operationKind != OperationKind.None, "operationKind");
            if (operationKind == OperationKind.Delete)
            {
                ArgumentChecker.CheckValue(workingCopyFolderPath == null, "workingCopyFolderPath");
            }
            else if (operationKind == OperationKind.Optimize
                || operationKind == OperationKind.OptimizeVP
                || operationKind == OperationKind.OptimizeRS)
            {
                ArgumentChecker.CheckNull(workingCopyFolderPath, "workingCopyFolderPath");
            }
            ArgumentChecker.CheckNullOrEmpty(title, "title");
            ArgumentChecker.CheckNull(progressMessages, "progressMessages");
            ArgumentChecker.CheckValue(1 < maxReceivedDetailedInformationCount, "maxReceivedDetailedInformationCount");
            ArgumentChecker.CheckNull(taskCreator, "taskCreator");

            this.logger = LoggerManager.Instance.GetLoggerByObject(this);
            this.operationKind = operationKind;
            this.progress = new System.Progress<CleanupProgress>();
            this.taskCreator = taskCreator;
            this.progressMessages = progressMessages;
            this.workingCopyFolderPath = workingCopyFolderPath;
            this.maxReceivedDetailedInformationCount = maxReceivedDetailedInformationCount;

            this.title = title;

            // The button starts available only when an initial label is given; otherwise it stays
            // unavailable until the operation ends. The bar starts determinate at 0 of 1.
            this.buttonTitle = progressMessages.InitialCloseButtonLabel;
            this.buttonAvailable = !string.IsNullOrEmpty(progressMessages.InitialCloseButtonLabel);

            this.progressMessages = progressMessages;
            this.progressMessage = progressMessages.InitialMessage;
            this.progressCurrent = 0;
            this.progressMax = 1;
            this.isIndeterminate = false;
            this.progressDetailedInformation = "";
            this.canClose = false;
        }

        /// <summary>
        /// Each report may carry a new maximum, a step and a message, and any part that is absent
        /// leaves the current value as it is.
        /// </summary>
        private void OnProgressChanged(object sender, CleanupProgress e)
        {
            if (e.Max.HasValue)
            {
                // A shrinking maximum is logged as a warning but still applied.
                if (e.Max.Value < this.ProgressMax)
                {
                    this.logger.Warn("Invalid progress current={0}, notified={1}", this.ProgressMax, e.ToString());
                }
                this.ProgressMax = e.Max.Value;
            }

            if (e.Step.HasValue)
            {
                this.ProgressCurrent = e.Step.Value;
            }

            // Reports with no message only move the bar and leave the detail text untouched.
            if (string.IsNullOrEmpty(e.Message))
            {
                return;
            }

            this.receivedDetailedInformation.Add(e.Message);
            var count = this.receivedDetailedInformation.Count();
            // Keeps only the newest entries. With a limit of 3, a fourth message gives count 4, so
            // 1 entry is skipped and messages 2 to 4 remain, joined one per line.
            if (this.maxReceivedDetailedInformationCount < count)
            {
                this.receivedDetailedInformation = 
                    this.receivedDetailedInformation
                    .Skip(count - maxReceivedDetailedInformationCount)
                    .ToList();
            }
            this.ProgressDetailedInformation = string.Join(Environment.NewLine, this.receivedDetailedInformation);
        }

        /// <summary>
        /// The returned task completes after the continuation has updated the dialog, and it faults
        /// with the operation's exception if the operation failed.
        /// </summary>
        public Task StartAsync()
        {
            this.CanClose = false;

            // Subscribed before the task is created so that reports made as soon as it starts are
            // handled.
            this.progress.ProgressChanged += this.OnProgressChanged;

            Task task = null;
            switch (this.OperationKind)
            {
            case OperationKind.Delete:
                task = this.taskCreator.DeleteAsync(this.progress);
                break;
            case OperationKind.Optimize:
                task = this.taskCreator.OptimizeAsync(this.progress, this.workingCopyFolderPath);
                break;
            case OperationKind.OptimizeVP:
                task = this.taskCreator.OptimizeVPAsync(this.progress, this.workingCopyFolderPath);
                break;
            case OperationKind.OptimizeRS:
                task = this.taskCreator.OptimizeRSAsync(this.progress, this.workingCopyFolderPath);
                break;
            }

            // Any kind without a case leaves task null; the handler is removed again before
            // throwing so no subscription is left behind.
            if (task == null)
            {
                this.progress.ProgressChanged -= this.OnProgressChanged;
                throw new NotSupportedException(this.OperationKind.ToString());
            }

            // Runs on the scheduler from TaskSchedulerHelper.GetSynchronizationContext whether the
            // task succeeded or failed, so the dialog always becomes closable.
            return task.ContinueWith(x =>
                {
                    this.progress.ProgressChanged -= this.OnProgressChanged;

                    this.CanClose = true;
                    this.ButtonAvailable = true;
                    this.ButtonTitle = this.progressMessages.FinalCloseButtonLabel;

                    if (x.Exception != null)
                    {
                        this.ProgressMessage = this.progressMessages.FailedMessage;
                        // Rethrowing the AggregateException faults the returned task, so callers
                        // awaiting StartAsync see the failure after the failed message is shown.
                        throw x.Exception;
                    }

                    this.ProgressMessage = this.progressMessages.SucceededMessage;
                },
                TaskSchedulerHelper.GetSynchronizationContext());
        }

        public RelayCommand ToDelegateCommandThatExecuteNothing
        {
            get
            {
                // Created on first access and reused afterward; executing it does nothing.
                return this.toDelegateCommandThatExecuteNothing ?? (this.toDelegateCommandThatExecuteNothing =
                    new RelayCommand((_) => { /* Nothing */ }));
            }
        }
    }
}
