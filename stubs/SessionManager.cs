// Stand-in for the AD server's client. There is no AD server here and no network: a session lists
// the projects of the working folder it was given, each P## folder there with a
// Repository/ProjectDefinition.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.IA.daltaRix.ChronusENG.Services.ChronusQueryService.MaintenanceTools.CustomObject;
using Welbetor.IA.daltaRix.ChronusENG.Services.Project.Explore;
using Welbetor.IA.daltaRix.ChronusENG.Services.Revision;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.Source.Workspace
{
    /// <summary>
    /// The address of an AD server.
    /// </summary>
    public class ServiceSessionConfiguration
    {
        public ServiceSessionConfiguration(string hostNameOrAddress, uint portNumber)
        {
        }
    }

    /// <summary>
    /// Creates the sessions with an AD server.
    /// </summary>
    public interface ISessionManager
    {
        ServerSession CreateSession();
    }

    /// <summary>
    /// Creates the sessions with an AD server for a working folder.
    /// </summary>
    public class SessionManager : ISessionManager
    {
        private readonly string workingFolderPath;

        public SessionManager(ServiceSessionConfiguration configuration, string workingFolderPath)
        {
            this.workingFolderPath = workingFolderPath;
        }

        public ServerSession CreateSession()
        {
            return new ServerSession(this.workingFolderPath);
        }
    }

    /// <summary>
    /// A session with an AD server.
    /// </summary>
    public sealed class ServerSession : IDisposable
    {
        private readonly string workingFolderPath;

        public ServerSession(string workingFolderPath)
        {
            this.workingFolderPath = workingFolderPath;
        }

        public ProjectExploreServiceAccessor CreateProjectExploreServiceAccessor()
        {
            return new ProjectExploreServiceAccessor(this.workingFolderPath);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Explores the projects that the AD server holds.
    /// </summary>
    public class ProjectExploreServiceAccessor
    {
        private readonly string workingFolderPath;

        public ProjectExploreServiceAccessor(string workingFolderPath)
        {
            this.workingFolderPath = workingFolderPath;
        }

        public ProjectList GetProjectList()
        {
            var projects = Directory.GetDirectories(this.workingFolderPath)
                .Where(x => ProjectId.IsValid(Path.GetFileName(x)))
                .Select(x => Path.Combine(x, WorkingFolderFileConstants.RepositoryFolderName, "ProjectDefinition.xml"))
                .Where(File.Exists)
                .Select(x => (IProjectDefinition)ProjectDefinitionCacheXmlFile.Load(x))
                .ToList();
            return new ProjectList(projects);
        }
    }
}

namespace Welbetor.IA.daltaRix.ChronusENG.Services.ChronusQueryService.MaintenanceTools.CustomObject
{
    /// <summary>
    /// The list of the projects that the AD server holds.
    /// </summary>
    public class ProjectList
    {
        public IEnumerable<IProjectDefinition> Projects { get; private set; }

        public ProjectList(IEnumerable<IProjectDefinition> projects)
        {
            this.Projects = projects;
        }
    }
}
