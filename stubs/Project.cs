// Stand-in for the ChronusENG project explore service: reads a ProjectDefinition.xml of the plain layout
// <ProjectDefinition><ProjectId>P01</ProjectId><Name>Plant A</Name></ProjectDefinition>.
using System.Xml;
using System.Xml.Linq;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.Project.Explore
{
    /// <summary>
    /// The definition of an AD project.
    /// </summary>
    public interface IProjectDefinition
    {
        ProjectId ProjectId { get; }

        string Name { get; }
    }

    /// <summary>
    /// The ProjectDefinition.xml that the client keeps in a project's Repository folder.
    /// </summary>
    public class ProjectDefinitionCacheXmlFile : IProjectDefinition
    {
        public ProjectId ProjectId { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Loads the file.
        /// </summary>
        /// <exception cref="XmlException">The file does not parse, or lacks the ProjectId or Name.</exception>
        public static ProjectDefinitionCacheXmlFile Load(string path)
        {
            var root = XDocument.Load(path).Root;
            var projectId = root.Element("ProjectId");
            var name = root.Element("Name");
            if (root.Name != "ProjectDefinition" || projectId == null || name == null)
            {
                throw new XmlException("Not a project definition: " + path);
            }
            return new ProjectDefinitionCacheXmlFile { ProjectId = new ProjectId(projectId.Value), Name = name.Value };
        }
    }
}
