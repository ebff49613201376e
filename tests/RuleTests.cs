/*
 * Unit tests that pin down the rules the cleanup jobs rely on: which node kinds may be deleted,
 * how tri-state check boxes are counted, the order of folder deletion, how exceptions map to
 * optimize error categories, how optimizer progress is converted, how many detail lines the
 * progress dialog keeps, and how nested exception messages are built. Most tests call small static
 * or instance methods directly. The deletion test works in its own temporary folder. The dialog
 * test runs under a single-thread synchronization context, and ReportingTaskCreator feeds it a
 * fixed list of messages as deletion progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM.Common;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Delete;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Explore;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Optimize;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Progress;
using Welbetor.IA.daltaRix.ChronusENG.Services.Revision.Commands;
using Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.Common;
using Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.SystemDesign.BusinessFunction;
using Xunit;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.Tests
{
    /// <summary>
    /// The rules that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void OnlyTheCacheFoldersCanBeDeleted()
        {
            // Only the cache folders (WorkingCopy, Reference and Label) count as deletable, while
            // the structural kinds above them do not. NodeKind.None is expected to throw
            // NotSupportedException rather than return false.
            Assert.All(new[] { NodeKind.WorkingCopy, NodeKind.Reference, NodeKind.Label }, x => Assert.True(NodeModel.CanDelete(x)));
            Assert.All(new[] { NodeKind.Users, NodeKind.User, NodeKind.HostName, NodeKind.ADProject }, x => Assert.False(NodeModel.CanDelete(x)));
            Assert.Throws<NotSupportedException>(() => NodeModel.CanDelete(NodeKind.None));
        }

        [Fact]
        public void CheckBoxStatesAreCounted()
        {
            // With {true, false, null, true}, Total is 4, Checked is 2, Unchecked is 1 and the
            // null counts as the one Intermediate; the mix makes neither all-checked nor
            // all-unchecked true.
            var counts = CheckBoxDataModel.Count(new bool?[] { true, false, null, true });
            var none = CheckBoxDataModel.Count(new bool?[0]);

            Assert.Equal(new[] { 4, 2, 1, 1 }, new[] { counts.Total, counts.Checked, counts.Unchecked, counts.Intermediate });
            Assert.False(counts.IsAllChecked || counts.IsAllUnchecked);
            // An empty array must still count without failing and gives a Total of 0.
            Assert.Equal(0, none.Total);
            Assert.True(CheckBoxDataModel.Count(new bool?[] { true, true }).IsAllChecked);
            Assert.True(CheckBoxDataModel.Count(new bool?[] { false }).IsAllUnchecked);
        }

        [Fact]
        public void FolderDeleterDeletesTheDeepestFolderFirst()
        {
            // The GUID in "N" format gives a unique folder name, so runs never share or clash over
            // a folder.
            var root = Path.Combine(Path.GetTempPath(), "cdct-" + Guid.NewGuid().ToString("N"));
            var deep = Path.Combine(root, "a", "b");
            Directory.CreateDirectory(deep);
            File.WriteAllText(Path.Combine(deep, "x.dat"), "x");
            var progress = new RecordingProgress();

            // The root is passed before its child, yet the deeper folder must be deleted first, so
            // the order is not the input order; the x.dat file shows that a folder is removed
            // together with its contents.
            var deleted = new FolderDeleter().Delete(new[] { root, deep }, progress);

            Assert.Equal(new[] { deep, root }, deleted);
            // Exactly one progress message is reported per folder, in the same deepest-first order
            // as the returned list.
            Assert.Equal(new[] { "Deleted the folder '" + deep + "'.", "Deleted the folder '" + root + "'." }, progress.Messages);
            Assert.False(Directory.Exists(root));
        }

        [Fact]
        public void ErrorCategoriesFollowTheExceptionAndItsCode()
        {
            // The keys are separate exception instances, so no two entries collide. A timeout is
            // treated like a lock held by another user. Lock exceptions are split by their code
            // into access and other-user cases, and unrelated codes or plain exceptions fall to
            // None.
            var cases = new Dictionary<Exception, CacheDataOptimizeErrorCategory>
            {
                { new TimeoutException(), CacheDataOptimizeErrorCategory.SystemProjectIsUsedByTheOtherUser },
                { new VPProjectLockException(ErrorCodeSystemProject.VPProjectAccessPermission, "", null), CacheDataOptimizeErrorCategory.CannotBeAccessed },
                { new VPProjectLockException(ErrorCodeSystemProject.ProjectLockedByTheOtherUser, "", null), CacheDataOptimizeErrorCategory.SystemProjectIsUsedByTheOtherUser },
                { new RSProjectLockException(ErrorCodeSystemProject.RSProjectAccessPermission, "", null), CacheDataOptimizeErrorCategory.CannotBeAccessed },
                { new RSProjectLockException(ErrorCodeSystemProject.ProjectLockedByTheOtherUser, "", null), CacheDataOptimizeErrorCategory.SystemProjectIsUsedByTheOtherUser },
                { new ServiceException(ErrorCodeDetailServerServiceRevisionService.WorkingCopyCannotBeAccessed, ""), CacheDataOptimizeErrorCategory.CannotBeAccessed },
                { new ServiceException(ErrorCodeDetailServerServiceRevisionService.WorkingCopyPathIsInvalidFormat, ""), CacheDataOptimizeErrorCategory.InvalidFormat },
                { new ServiceException(ErrorCodeDetailServerServiceRevisionService.NotWorkingCopyFolder, ""), CacheDataOptimizeErrorCategory.NotWorkingCopyFolder },
                { new ServiceException(ErrorCodeDetailMaintenanceTools.ShowHelpError, ""), CacheDataOptimizeErrorCategory.None },
                { new IOException(), CacheDataOptimizeErrorCategory.None },
            };

            foreach (var x in cases)
            {
                Assert.Equal(x.Value, CacheDataOptimizeErrorCategorizer.GetCategory(x.Key));
            }
        }

        [Fact]
        public void OptimizerProgressIsConvertedByWhatItHolds()
        {
            // A fixed time makes the stamp predictable; a CleanupProgress with empty text yields
            // just the stamp prefix that Convert puts before a message.
            var dateTime = new DateTime(2026, 1, 2, 3, 4, 5);
            var stamp = new CleanupProgress(dateTime, "").Message;
            // An empty message with -1 for both counts carries nothing to report, so CanNotify is
            // false and Convert rejects it.
            var nothing = new OptimizeCacheDataProgressEventArgs("", -1, -1, false);

            var messageOnly = new OptimizeCacheDataProgressEventArgs("m", -1, -1, false).Convert(dateTime);
            var countsOnly = new OptimizeCacheDataProgressEventArgs("", 1, 3, false).Convert(dateTime);
            var both = new OptimizeCacheDataProgressEventArgs("m", 2, 3, false).Convert(dateTime);

            Assert.False(nothing.CanNotify());
            Assert.Throws<ArgumentException>(() => nothing.Convert(dateTime));
            Assert.Equal(stamp + "m", messageOnly.Message);
            // With counts of -1 no step is set, only the stamped message.
            Assert.Null(messageOnly.Step);
            // Counts alone render as "1/3 " with no stamp, since the message is empty.
            Assert.Equal("1/3 ", countsOnly.ToString());
            Assert.Equal("2/3 " + stamp + "m", both.ToString());
        }

        [Fact]
        public void ProgressDialogKeepsOnlyItsLastDetailLines()
        {
            // The current context is saved so that the finally block can restore it; otherwise
            // later code on this thread would run under the test's context.
            var previousContext = SynchronizationContext.Current;
            var context = new SingleThreadSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                var progressMessages = new ProgressMessages("initial", "succeeded", "failed", "", "", "Close");
                // Keeping 2 detail lines while three messages are reported means "a" is dropped
                // and only "b" and "c" remain.
                var progressDialogViewModel = new ProgressDialogViewModel("Delete", progressMessages, 2, new ReportingTaskCreator("a", "b", "c"));

                // RunUntil lets this thread run the continuations the view model posts to the
                // context until StartAsync completes.
                context.RunUntil(progressDialogViewModel.StartAsync());

                Assert.Equal("b" + Environment.NewLine + "c", progressDialogViewModel.ProgressDetailedInformation);
                Assert.Equal("succeeded", progressDialogViewModel.ProgressMessage);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previousContext);
            }
        }

        [Fact]
        public void ExceptionMessagesShowTheCodeOfEachChronusException()
        {
            var errorCode = ErrorCodeDetailMaintenanceTools.CacheDataFolderDeleteError;
            var aggregateException = new AggregateException(
                new CacheDataCleanupToolException(errorCode, "coded"),
                new AggregateException(new CacheDataCleanupToolException("uncoded"), new IOException("plain")));

            var exception = aggregateException.CreateException(errorCode, "title");

            // The nested aggregate is flattened in order. Only the coded exception gets a "[code]
            // " prefix, and uncoded or non-tool exceptions keep their bare message.
            Assert.Equal(new[] { "[" + errorCode + "] coded", "uncoded", "plain" }, aggregateException.CreateMessages(""));
            // The created exception puts the title first, then each flattened line, joined by new
            // lines, and it carries the given error code.
            Assert.Equal(string.Join(Environment.NewLine, "title", "[" + errorCode + "] coded", "uncoded", "plain"), exception.Message);
            Assert.Equal(errorCode, exception.ErrorCode);
        }

        /// <summary>
        /// Reports its messages as a deletion's progress.
        /// </summary>
        private sealed class ReportingTaskCreator : ITaskCreator
        {
            /// <summary>
            /// Each message is reported once, in the given order.
            /// </summary>
            private readonly string[] messages;

            public ReportingTaskCreator(params string[] messages)
            {
                this.messages = messages;
            }

            /// <summary>
            /// All reports are issued before the already-completed task is returned, so the dialog
            /// sees every message as part of one finished deletion.
            /// </summary>
            public Task DeleteAsync(IProgress<CleanupProgress> progress)
            {
                foreach (var message in this.messages)
                {
                    progress.Report(new CleanupProgress(message));
                }
                return Task.CompletedTask;
            }

            public Task OptimizeAsync(IProgress<CleanupProgress> progress, WorkingCopyFolderPath workingCopyFolderPath)
            {
                // The optimize paths are never used by the dialog test, so they throw and make any
                // unexpected call fail the test.
                throw new NotSupportedException();
            }

            public Task OptimizeVPAsync(IProgress<CleanupProgress> progress, WorkingCopyFolderPath workingCopyFolderPath)
            {
                throw new NotSupportedException();
            }

            public Task OptimizeRSAsync(IProgress<CleanupProgress> progress, WorkingCopyFolderPath workingCopyFolderPath)
            {
                throw new NotSupportedException();
            }
        }
    }
}
