/*
 * Drives the cleanup tool on a folder tree of users, hosts and P## projects built for each test.
 * Most tests feed command lines through a run and check the printed output; a few work the main
 * window view model directly. A typical run explores the users root, selects a host and lists its
 * AD projects with "projects", then selects or checks nodes before a job such as delete, optimize
 * or size. Project and cache folder nodes show up only after a host's projects are listed, so
 * every test lists them before it touches those nodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Accessor;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Args;
using Welbetor.IA.daltaRix.ChronusENG.Services.Revision.Commands;
using Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.SystemDesign.DataAccess;
using Xunit;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.Tests
{
    /// <summary>
    /// Each job of the tool, run through the start on a folder tree.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// An empty argument list, for runs that get their work only as commands.
        /// </summary>
        private static readonly string[] NoArgs = new string[0];

        [Fact]
        public void StartShowsThePCNameAndTakesTheTimeoutOption()
        {
            using (var tree = new TestTree())
            {
                // The timeout given as 00:05:00 must come back as
                // TimeoutOfOccupingWorkingCopy=00:05:00 among the printed settings, next to this
                // machine's name.
                var output = tree.Run(new[] { "--timeout", "00:05:00" });

                Assert.Contains("PC name: " + Environment.MachineName, output);
                Assert.Contains("TimeoutOfOccupingWorkingCopy=00:05:00", output);
            }
        }

        [Fact]
        public void ExploreShowsTheUsersThatHoldAHostLimitedToTheGivenProfiles()
        {
            using (var tree = new TestTree())
            {
                // Alice has one host with two projects and Carol one host with one project; bob
                // gets an empty folder.
                tree.AddProject("alice", "host01", "P01");
                tree.AddProject("alice", "host01", "P02");
                tree.AddProject("carol", "host02", "P01");
                Directory.CreateDirectory(Path.Combine(tree.Root, "bob"));

                var all = tree.Run(NoArgs, "explore");
                // The second run passes the alice and bob folders as arguments, which limits the
                // explore to those two users.
                var limited = tree.Run(new[] { Path.Combine(tree.Root, "alice"), Path.Combine(tree.Root, "bob") }, "explore");

                // The full run lists host01 with its project count, 2, and Carol's user node, but
                // gives bob no node because his folder holds no host.
                Assert.Contains("[ ] host01 (2) : " + tree.HostPath("alice", "host01"), all);
                Assert.Contains("[ ] carol : " + Path.Combine(tree.Root, "carol"), all);
                Assert.DoesNotContain("bob", all);
                // When limited, alice still shows and carol is gone, and bob still has no node
                // line.
                Assert.Contains("[ ] alice : " + Path.Combine(tree.Root, "alice"), limited);
                Assert.DoesNotContain("carol", limited);
                Assert.DoesNotContain("bob :", limited);
            }
        }

        [Fact]
        public void ExploringAMissingUsersRootFails()
        {
            using (var tree = new TestTree())
            {
                // A users root that does not exist, so exploring it must fail with an error naming
                // that path.
                var missingRoot = Path.Combine(tree.Root, "missing");
                var output = new StringWriter();

                // Runs with no arguments, the missing folder as users root, a single explore
                // command read from the input, and a writer that collects the output.
                Program.Run(NoArgs, missingRoot, new StringReader("explore"), output);

                Assert.Contains("Error: Failed to explore users folder : " + missingRoot, output.ToString());
            }
        }

        [Fact]
        public void SelectSetsWhatCanBeDoneWithTheNode()
        {
            using (var tree = new TestTree())
            {
                var project = tree.AddProject("alice", "host01", "P01");
                var host = tree.HostPath("alice", "host01");

                // Selects the user node, then the host, then a project, and asks for AD projects
                // after each of the first two; the first request is refused, and the second adds
                // the project node that the last select needs.
                var output = tree.Run(NoArgs, "explore", "select " + Path.Combine(tree.Root, "alice"), "projects", "select " + host, "projects", "select " + project);

                // One flags line per selection: only the host can show AD projects, only the
                // project can be optimized, and all three can be opened.
                Assert.Equal(
                    new[]
                    {
                        "CanShowADProjects=False CanOpenFolder=True CanOptimizeCacheData=False",
                        "CanShowADProjects=True CanOpenFolder=True CanOptimizeCacheData=False",
                        "CanShowADProjects=False CanOpenFolder=True CanOptimizeCacheData=True",
                    },
                    Lines(output).Where(x => x.StartsWith("CanShowADProjects=")));
                Assert.Contains("Not available: CanShowADProjects is false.", output);
            }
        }

        [Fact]
        public void ProjectsShowsTheHostsADProjectsNamedFromTheirDefinitions()
        {
            using (var tree = new TestTree())
            {
                // P01 gets a definition naming it Plant A, P02 gets none, and P03 gets XML that
                // breaks off.
                var p01 = tree.AddProject("alice", "host01", "P01", TestTree.Definition("P01", "Plant A"));
                var p02 = tree.AddProject("alice", "host01", "P02");
                var p03 = tree.AddProject("alice", "host01", "P03", "<ProjectDefinition><Name>");
                var host = tree.HostPath("alice", "host01");
                // A folder under Working whose name is not a project id must not be listed, even
                // though it holds a Repository.
                Directory.CreateDirectory(Path.Combine(host, "Working", "Other", "Repository"));

                var output = tree.Run(NoArgs, "explore", "select " + host, "projects");

                // The host's count is 3: P01 to P03, without Other.
                Assert.Contains("[ ] host01 (3) : " + host, output);
                // A project with a readable definition shows as name(id); with no definition, or
                // one that cannot be read, it shows only its id.
                Assert.Contains("[ ] Plant A(P01) : " + p01, output);
                Assert.Contains("[ ] P02 : " + p02, output);
                Assert.Contains("[ ] P03 : " + p03, output);
                // Each listed project gets its three cache folders under Repository as child
                // nodes.
                foreach (var folder in new[] { "WorkingCopy", "Reference", "Label" })
                {
                    Assert.Contains("[ ] " + folder + " : " + Path.Combine(p01, "Repository", folder), output);
                }
                Assert.DoesNotContain("Other", output);
            }
        }

        [Fact]
        public async Task RetrivingTheADProjectsOfANodeThatIsNotAHostFails()
        {
            using (var tree = new TestTree())
            {
                tree.AddProject("alice", "host01", "P01");
                var viewModel = Program.CreateMainWindowViewModel("help.html");
                await viewModel.UpdateAsync(tree.Root, null);
                // Selects alice's user node, found in the first root by its path, so the retrieval
                // has no host to work on.
                viewModel.SelectedFolderModel = viewModel.RootFolderModels[0].Find(Path.Combine(tree.Root, "alice"));

                // Called directly, the retrieval throws on a non-host node, with
                // ADProjectRetriveError, instead of printing a refusal.
                var e = Assert.Throws<CacheDataCleanupToolException>(() => viewModel.RetriveADProject());

                Assert.Equal(ErrorCodeDetailMaintenanceTools.ADProjectRetriveError, e.ErrorCode);
            }
        }

        [Fact]
        public async Task CheckingAFolderChecksItsChildrenAndSetsItsParents()
        {
            using (var tree = new TestTree())
            {
                var p01 = tree.AddProject("alice", "host01", "P01");
                var p02 = tree.AddProject("alice", "host01", "P02");
                var viewModel = Program.CreateMainWindowViewModel("help.html");
                await viewModel.UpdateAsync(tree.Root, null);
                var root = viewModel.RootFolderModels[0];
                var host = root.Find(tree.HostPath("alice", "host01"));
                viewModel.SelectedFolderModel = host;
                viewModel.RetriveADProject();
                // The project nodes exist only after RetriveADProject, so they are looked up after
                // it.
                var project1 = root.Find(p01);
                var project2 = root.Find(p02);

                // Checking one of P01's three cache folders leaves P01 partly checked: IsChecked
                // is null and the node is three-state. The null carries up to the host and the
                // root, and one checked folder is enough to allow delete.
                SetChecked(viewModel, project1.Children[0], true);
                Assert.Null(project1.IsChecked);
                Assert.True(project1.IsThreeState);
                Assert.Null(host.IsChecked);
                Assert.Null(root.IsChecked);
                Assert.True(viewModel.CanDeleteCheckedItems);

                // Checking a project checks every one of its cache folders.
                SetChecked(viewModel, project2, true);
                Assert.All(project2.Children, x => Assert.True(x.IsChecked));
                SetChecked(viewModel, project1.Children[1], true);
                SetChecked(viewModel, project1.Children[2], true);
                // With all three of P01's folders checked, P01 turns fully checked and two-state,
                // and because P02 is full too, so does the root.
                Assert.True(project1.IsChecked);
                Assert.False(project1.IsThreeState);
                Assert.True(root.IsChecked);

                // Unchecking the host clears every node below it and the root above it, which
                // leaves nothing to delete.
                SetChecked(viewModel, host, false);
                Assert.False(root.IsChecked);
                Assert.All(project1.Children, x => Assert.False(x.IsChecked));
                Assert.False(viewModel.CanDeleteCheckedItems);
            }
        }

        [Fact]
        public void DeleteRemovesTheCheckedCacheFoldersFromTheDiskAndTheTree()
        {
            using (var tree = new TestTree())
            {
                var p01 = tree.AddProject("alice", "host01", "P01");
                var workingCopy = Path.Combine(p01, "Repository", "WorkingCopy");
                // A nested folder with a file in it makes deleting the working copy go more than
                // one level deep.
                Directory.CreateDirectory(Path.Combine(workingCopy, "sub", "deeper"));
                File.WriteAllText(Path.Combine(workingCopy, "sub", "deeper", "x.dat"), "x");

                // Checking the project checks its three cache folders. The second delete finds
                // nothing checked and is refused.
                var output = tree.Run(NoArgs, "explore", "select " + tree.HostPath("alice", "host01"), "projects", "check " + p01, "delete", "delete");

                foreach (var folder in new[] { "WorkingCopy", "Reference", "Label" })
                {
                    Assert.Contains("Deleted the folder '" + Path.Combine(p01, "Repository", folder) + "'.", output);
                    Assert.False(Directory.Exists(Path.Combine(p01, "Repository", folder)));
                }
                // Only the output after the last success message is searched, which is the tree
                // printed after deletion: P01 stays, but its cache folders are gone.
                var treeAfter = output.Substring(output.LastIndexOf("The cache data folders were deleted."));
                Assert.Contains("[ ] P01 : " + p01, treeAfter);
                Assert.DoesNotContain("WorkingCopy", treeAfter);
                Assert.EndsWith("Not available: CanDeleteCheckedItems is false." + Environment.NewLine, treeAfter);
            }
        }

        [Fact]
        public void AFolderThatCannotBeDeletedStaysInTheTree()
        {
            using (var tree = new TestTree())
            {
                var p01 = tree.AddProject("alice", "host01", "P01");
                var workingCopy = Path.Combine(p01, "Repository", "WorkingCopy");
                var reference = Path.Combine(p01, "Repository", "Reference");
                // A link to the folder itself: exploring it for deletion never reaches an end.
                Directory.CreateSymbolicLink(Path.Combine(workingCopy, "loop"), workingCopy);

                // Both folders are checked; the working copy cannot be deleted, but the reference
                // still is.
                var output = tree.Run(NoArgs, "explore", "select " + tree.HostPath("alice", "host01"), "projects", "check " + workingCopy, "check " + reference, "delete");

                Assert.Contains("Failed to delete the folder '" + workingCopy + "'.", output);
                Assert.Contains("Deleted the folder '" + reference + "'.", output);
                Assert.Contains("Some files/folders could not be deleted.", output);
                Assert.Contains("Error: Failed to delete cache data folders", output);
                Assert.True(Directory.Exists(workingCopy));
                // In the tree printed after the partial failure, the folder that failed stays as a
                // node and the deleted folder is removed.
                var treeAfter = output.Substring(output.LastIndexOf("Some cache data folders could not be deleted."));
                Assert.Contains("[ ] WorkingCopy : " + workingCopy, treeAfter);
                Assert.DoesNotContain("Reference :", treeAfter);
            }
        }

        [Fact]
        public void OptimizeReportsEachStepAndSucceeds()
        {
            using (var tree = new TestTree())
            {
                var p01 = tree.AddProject("alice", "host01", "P01");

                var output = tree.Run(NoArgs, "explore", "select " + tree.HostPath("alice", "host01"), "projects", "select " + p01, "optimize");

                // A plain optimize reports only Start, the working copy's cache file and Finish.
                Assert.Equal(
                    new[] { "Start", "Cache file " + Path.Combine(p01, "Repository", "WorkingCopy", "cache.dat"), "Finish" },
                    ProgressLines(output));
                Assert.Contains("The cache data was optimized.", output);
            }
        }

        [Fact]
        public async Task OptimizingAFolderThatIsNotAWorkingCopyReportsItsCategorysMessage()
        {
            using (var tree = new TestTree())
            {
                var viewModel = Program.CreateMainWindowViewModel("help.html");
                viewModel.SetOperationOptions(new OperationOptions());
                var progress = new RecordingProgress();

                // The users root is not a working copy, so optimizing it must fail.
                var e = await Assert.ThrowsAsync<CacheDataCleanupToolException>(() => viewModel.OptimizeAsync(progress, new WorkingCopyFolderPath(tree.Root)));

                // The progress message follows a bracketed prefix. The exception has the tool's
                // CacheDataFolderOptimizeError and holds the revision error code in brackets.
                Assert.Contains(progress.Messages, x => x.EndsWith("] The folder is not a working copy folder."));
                Assert.Equal(ErrorCodeDetailMaintenanceTools.CacheDataFolderOptimizeError, e.ErrorCode);
                Assert.Contains("[RevisionService.NotWorkingCopyFolder] ", e.Message);
            }
        }

        [Theory]
        [InlineData("optimize-vp")]
        [InlineData("optimize-rs")]
        public void ASystemProjectIsCheckedLockedOptimizedAndUnlocked(string command)
        {
            using (var tree = new TestTree())
            {
                var p01 = tree.AddProject("alice", "host01", "P01");

                var output = tree.Run(NoArgs, "explore", "select " + tree.HostPath("alice", "host01"), "projects", "select " + p01, command);

                // Checking, locking and unlocking wrap the cache file step, and after the run no
                // lock file is left in the project folder.
                Assert.Equal(
                    new[]
                    {
                        "Start",
                        "Checking System project.",
                        "System project is checked.",
                        "Locking System project.",
                        "System project is locked.",
                        "Cache file " + Path.Combine(p01, "Repository", "WorkingCopy", "cache.dat"),
                        "Unlocking System project.",
                        "System project is unlocked.",
                        "Finish",
                    },
                    ProgressLines(output));
                Assert.Contains("The cache data was optimized.", output);
                Assert.False(File.Exists(Path.Combine(p01, SystemProjectDataService.LockFileName)));
            }
        }

        [Theory]
        [InlineData("optimize-vp")]
        [InlineData("optimize-rs")]
        public void ASystemProjectLockedByAnotherIsLeftAsItWas(string command)
        {
            using (var tree = new TestTree())
            {
                var p01 = tree.AddProject("alice", "host01", "P01");
                var lockFilePath = Path.Combine(p01, SystemProjectDataService.LockFileName);
                // With a lock file already present, the exclusive create in
                // SystemProjectDataService.Lock throws an IOException, which it reports as
                // ProjectLockedByTheOtherUser.
                File.WriteAllText(lockFilePath, "User=another");

                var output = tree.Run(NoArgs, "explore", "select " + tree.HostPath("alice", "host01"), "projects", "select " + p01, command);

                Assert.Contains("The system project is used by the other user.", ProgressLines(output));
                // The lock was never taken, so no unlock is tried and the other user's lock file
                // keeps its contents.
                Assert.DoesNotContain("Unlocking System project.", output);
                Assert.Contains("Failed to optimize the cache data.", output);
                Assert.Equal("User=another", File.ReadAllText(lockFilePath));
            }
        }

        [Fact]
        public void SizeGivesTheSizeOfTheSelectedProjectsCacheData()
        {
            using (var tree = new TestTree())
            {
                var definition = TestTree.Definition("P01", "Plant A");
                var p01 = tree.AddProject("alice", "host01", "P01", definition);

                var output = tree.Run(NoArgs, "explore", "select " + tree.HostPath("alice", "host01"), "projects", "select " + p01, "size");

                // The expected size adds five characters of cache content to the definition's
                // length, so the project's cache data counts its definition file as well as its
                // cache file.
                Assert.Contains("Cache folder size: " + ("12345".Length + definition.Length) + " bytes", output);
            }
        }

        [Fact]
        public void TheADServerListsTheHostsProjectsByIdAndName()
        {
            using (var tree = new TestTree())
            {
                tree.AddProject("alice", "host01", "P01", TestTree.Definition("P01", "Plant A"));
                tree.AddProject("alice", "host01", "P02");

                // Asks the AD server for the host's projects, with 10000 as the timeout argument.
                var projects = new ADProjectRetriver(new SessionManagerCreator()).Retrive(tree.HostPath("alice", "host01"), 10000);

                // P02 has no definition file, and the listing keeps only P## folders that hold
                // Repository/ProjectDefinition.xml, so only P01 is returned, mapped to its name.
                Assert.Equal(new ProjectId("P01"), Assert.Single(projects).Key);
                Assert.Equal("Plant A", projects[new ProjectId("P01")]);
            }
        }

        private static void SetChecked(MainWindowViewModel viewModel, INodeModel folderModel, bool isChecked)
        {
            // Sets the box first and then reports the change, since CheckChanged is what carries
            // the new state to children and parents in the tests above.
            folderModel.IsChecked = isChecked;
            viewModel.CheckChanged(folderModel);
        }

        private static IEnumerable<string> Lines(string output)
        {
            return output.Split(Environment.NewLine);
        }

        /// <summary>
        /// The progress dialog's time-stamped lines, without their time stamps.
        /// </summary>
        private static IEnumerable<string> ProgressLines(string output)
        {
            // Keeps the lines that open with a bracket and have "] " after index 2, and cuts off
            // everything up to and including it. For example, "[10:00:00] Start" gives "Start",
            // while a tree line "[ ] P01 : ..." has "] " at index 2 and is skipped.
            return Lines(output).Where(x => x.StartsWith("[") && x.IndexOf("] ") > 2).Select(x => x.Substring(x.IndexOf("] ") + 2));
        }
    }

    /// <summary>
    /// Records the progress as it is reported.
    /// </summary>
    internal sealed class RecordingProgress : IProgress<CleanupProgress>
    {
        /// <summary>
        /// Holds the messages in the order Report was called.
        /// </summary>
        public List<string> Messages { get; } = new List<string>();

        public void Report(CleanupProgress value)
        {
            this.Messages.Add(value.Message);
        }
    }
}
