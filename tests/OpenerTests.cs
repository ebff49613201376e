/*
 * Tests the open and help commands, which hand a path to the shell opener found on PATH. Each test
 * points PATH at an empty bin folder, so the first run finds no opener and prints an error.
 * AddOpener then puts a script there that writes its argument to a file, and a second run must
 * make it write the expected path. Dispose restores PATH and disposes the tree.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.Tests
{
    /// <summary>
    /// PATH belongs to the whole process, so this collection does not run in parallel with other
    /// tests.
    /// </summary>
    [CollectionDefinition("PATH", DisableParallelization = true)]
    public class PathCollection
    {
    }

    /// <summary>
    /// The jobs that start the platform's opener, found on the PATH, which these tests set.
    /// </summary>
    [Collection("PATH")]
    public sealed class OpenerTests : IDisposable
    {
        private static readonly string[] NoArgs = new string[0];
        /// <summary>
        /// Read when the field is set up, before the constructor replaces PATH, so Dispose can
        /// restore it.
        /// </summary>
        private readonly string previousPath = Environment.GetEnvironmentVariable("PATH");
        private readonly TestTree tree = new TestTree();
        private readonly string binPath;

        public OpenerTests()
        {
            this.binPath = Path.Combine(this.tree.Root, "bin");
            Directory.CreateDirectory(this.binPath);
            // Only the empty bin folder is on PATH, so no opener can be found until AddOpener
            // runs.
            Environment.SetEnvironmentVariable("PATH", this.binPath);
        }

        [Fact]
        public void OpenStartsTheOpenerOnTheSelectedFolder()
        {
            var host = this.tree.HostPath("alice", "host01");
            this.tree.AddProject("alice", "host01", "P01");
            var commands = new[] { "explore", "select " + host, "open" };

            var failed = this.tree.Run(NoArgs, commands);
            var openedPath = this.AddOpener();
            this.tree.Run(NoArgs, commands);

            Assert.Contains("Error: Failed to start explorer : " + host, failed);
            Assert.Equal(host, WaitForLine(openedPath));
        }

        [Fact]
        public void HelpOpensTheShippedHelpFile()
        {
            // The help file is expected next to the test's binaries, under Program.HelpFileName.
            var helpFilePath = Path.Combine(AppContext.BaseDirectory, Program.HelpFileName);

            var failed = this.tree.Run(NoArgs, "help");
            var openedPath = this.AddOpener();
            this.tree.Run(NoArgs, "help");

            Assert.Contains("Error: Failed to show help : " + helpFilePath, failed);
            Assert.Equal(helpFilePath, WaitForLine(openedPath));
            Assert.Contains("CacheDataCleanupTool", File.ReadAllText(helpFilePath));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PATH", this.previousPath);
            this.tree.Dispose();
        }

        /// <summary>
        /// Puts an xdg-open on the PATH that writes what it opens in a file, and gives that file's path.
        /// </summary>
        private string AddOpener()
        {
            var openedPath = Path.Combine(this.tree.Root, "opened.txt");
            var openerPath = Path.Combine(this.binPath, "xdg-open");
            // The script writes its first argument and a newline into openedPath; the single
            // quotes keep that path as one word.
            File.WriteAllText(openerPath, "#!/bin/sh\necho \"$1\" > '" + openedPath + "'\n");
            // The execute bit lets the script start as a program.
            File.SetUnixFileMode(openerPath, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            return openedPath;
        }

        private static string WaitForLine(string path)
        {
            // The opener runs in its own process, so this polls every 50 ms, at most 100 times
            // (about 5 seconds), until the file ends with a newline.
            for (var i = 0; i < 100 && !(File.Exists(path) && File.ReadAllText(path).EndsWith("\n")); i++)
            {
                Thread.Sleep(50);
            }
            return File.ReadAllText(path).TrimEnd('\n');
        }
    }
}
