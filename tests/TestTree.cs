using System;
using System.IO;
using Welbetor.IA.daltaRix.ChronusENG;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.Tests
{
    /// <summary>
    /// A users root in a temporary folder, laid out as the clients keep their cache data, and the start run on it.
    /// </summary>
    internal sealed class TestTree : IDisposable
    {
        // AppData\Local of a user profile: the same on every user, as UsersFolder takes it
        private static readonly string AppDataLocal = Path.GetRelativePath(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));

        public string Root { get; private set; }

        public TestTree()
        {
            // Each tree has a new folder, so tests never share files.
            this.Root = Path.Combine(Path.GetTempPath(), "cdct-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.Root);
        }

        public string HostPath(string user, string host)
        {
            // The layout is root, user, the AppData\Local part, the client data folder, then the
            // host.
            return Path.Combine(this.Root, user, AppDataLocal, ClientDefinition.ClientDataFolderName, host);
        }

        /// <summary>
        /// Makes an AD project folder with its WorkingCopy (holding a 5-byte cache file), Reference and Label
        /// folders, and its ProjectDefinition.xml when a definition is given.
        /// </summary>
        public string AddProject(string user, string host, string projectId, string projectDefinition = null)
        {
            // A project sits at host\Working\<projectId>\Repository\{WorkingCopy, Reference,
            // Label}.
            var projectPath = Path.Combine(this.HostPath(user, host), "Working", projectId);
            foreach (var folder in new[] { "WorkingCopy", "Reference", "Label" })
            {
                Directory.CreateDirectory(Path.Combine(projectPath, "Repository", folder));
            }
            // "12345" is written as 5 bytes, so a project always holds 5 bytes of cache data.
            File.WriteAllText(Path.Combine(projectPath, "Repository", "WorkingCopy", "cache.dat"), "12345");
            if (projectDefinition != null)
            {
                File.WriteAllText(Path.Combine(projectPath, "Repository", "ProjectDefinition.xml"), projectDefinition);
            }
            return projectPath;
        }

        public static string Definition(string projectId, string name)
        {
            return "<ProjectDefinition><ProjectId>" + projectId + "</ProjectId><Name>" + name + "</Name></ProjectDefinition>";
        }

        /// <summary>
        /// Runs the start on this users root with the arguments and the commands, and gives what it printed.
        /// </summary>
        public string Run(string[] args, params string[] commands)
        {
            var output = new StringWriter();
            // The commands are joined by newlines and read as input lines, one per command.
            Program.Run(args, this.Root, new StringReader(string.Join(Environment.NewLine, commands)), output);
            return output.ToString();
        }

        public void Dispose()
        {
            // This deletes the whole tree, including bin and opened.txt.
            Directory.Delete(this.Root, true);
        }
    }
}
