/*
 * Models one host folder and turns its Working subfolders into project entries. The constructor
 * only collects the Repository paths of Working subfolders named P followed by two digits; these
 * feed the count shown in Name, and the child list stays empty. Explore rescans those paths and
 * reads each ProjectDefinition.xml to map a ProjectId to a project name. It then creates an
 * ADProjectFolder for each Repository path that still exists, labelled with the project name when
 * one was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using Welbetor.IA.daltaRix.ChronusENG.IO;
using Welbetor.IA.daltaRix.ChronusENG.Services.Project.Explore;
using Welbetor.IA.daltaRix.ChronusENG.Services.Revision;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Explore
{
	///<summary>
	/// ホスト名ディレクトリ
	///</summary>
	public class HostFolder : IFolderEntry 
    {
        private readonly IFolderEntry parentEntry;

        private IEnumerable<ADProjectFolder> adProjectsFolders;

        /// <summary>
        /// Matches a whole path whose last segment is P plus exactly two digits, after either
        /// separator: "...\Working\P07" passes, while "P7" and "P123" do not.
        /// </summary>
        private static readonly Regex ProjectFolderRegex = new Regex(@"^.+[\\/]P[0-9]{2}$");

        private readonly string hostFolderPath;

        /// <summary>
        /// Holds a deferred LINQ query, so its Where filter, including the Repository existence
        /// check, runs again each time the query is enumerated, for example on every Name read.
        /// </summary>
        private IEnumerable<string> repositoryFolderPaths;

        public string Name
        {
            get
            {
                // A folder named "host01" with three qualifying Repository folders is shown as
                // "host01 (3)".
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, @"{0} ({1})",
									Path.GetFileName(hostFolderPath), repositoryFolderPaths.Count());
            }
        }

        public string AbsolutePath
        {
            get { return hostFolderPath; }
        }

        public NodeKind NodeKind
        {
            get { return Folder.Explore.NodeKind.HostName; }
        }

        public IFolderEntry ParentEntry
        {
            get { return parentEntry; }
        }

        public IEnumerable<IFolderEntry> ChidlEntries
        {
            get { return adProjectsFolders; }
        }

        public HostFolder(IFolderEntry parentEntry, string hostFolderPath)
        {
            ArgumentChecker.CheckNull(parentEntry, @"parentEntry");
            ArgumentChecker.CheckNullOrEmpty(hostFolderPath, @"hostFolderPath");

            this.parentEntry = parentEntry;
            this.hostFolderPath = hostFolderPath;
            UpdateRepositoryFolderPaths();
            // The list stays empty until Explore runs, so FolderEntryHelper builds no child nodes
            // for a host that has not been explored.
            adProjectsFolders = new List<ADProjectFolder>();
            // 中身の展開は遅延する。
        }

        private void UpdateRepositoryFolderPaths()
        {
            // 配下の Working 直下から、名前が P[0-9]{2} のフォルダで Repository フォルダを持つものを探し、
            // その Repository フォルダのパスを集める。
            string workingFolderPath = Path.Combine(hostFolderPath, @"Working");
            // Without a Working folder the host still appears, with a count of zero and no
            // projects.
            if (DirectoryAccessor.Exists(workingFolderPath))
            {
                repositoryFolderPaths = DirectoryAccessor.GetDirectoriesInTopDirectory(workingFolderPath)
                    .Where(x =>
                    {
                        return ProjectFolderRegex.IsMatch(x)
                            && DirectoryAccessor.Exists(Path.Combine(x, WorkingFolderFileConstants.RepositoryFolderName));
                    })
                    .Select(x =>
                    {
                        return Path.Combine(x, WorkingFolderFileConstants.RepositoryFolderName);
                    });
            }
            else
            {
                repositoryFolderPaths = new List<string>();
            }
        }

        public INodeModel CreateNodeModel(INodeModel parent)
        {
            return new HostNodeModel(this, parent);
        }

        /// <summary>
        /// Repository フォルダ配下の ProjectDefinition.xml をパースし、ProjectId とプロジェクト名のペアを取得する。
        /// 取得したペアをディクショナリに格納して戻り値とする。
        /// </summary>
        /// <returns>取得した ProjectId とプロジェクト名のペアをディクショナリに格納したものを戻す。</returns>
        private IDictionary<ProjectId, string> ResolveProjectNamesByProjectDefinitionFile()
        {
            Dictionary<ProjectId, string> ret = new Dictionary<ProjectId, string>();
            // Assigning through the indexer lets a repeated ProjectId overwrite the earlier name
            // instead of throwing. A null name is stored as well, so a key can exist without a
            // usable name.
            foreach (string repositoryFolderPath in repositoryFolderPaths)
            {
                ret[GetProjectIdPath(repositoryFolderPath).Item1] 
                    = GetProjectNameFromProjectDefinitionFile(repositoryFolderPath);
            }
            return ret;
        }

        public void Explore()
        {
            var entries = new List<ADProjectFolder>();
            // The new list is published before it is filled, so ChidlEntries returns this same
            // list object while entries are still being added.
            this.adProjectsFolders = entries;

            // Re-reads the Working folder so that projects added or removed since construction are
            // picked up.
            UpdateRepositoryFolderPaths();
            IDictionary<ProjectId, string> projectNameByIdDic = ResolveProjectNamesByProjectDefinitionFile();

            foreach (var repositoryFolderPath in repositoryFolderPaths)
            {
                if (DirectoryAccessor.Exists(repositoryFolderPath))
                {
                    var idPath = GetProjectIdPath(repositoryFolderPath);
                    if (projectNameByIdDic.ContainsKey(idPath.Item1))
                    {
                        entries.Add(new ADProjectFolder(this, idPath.Item2, projectNameByIdDic[idPath.Item1]));
                    }
                    else
                    {
                        entries.Add(new ADProjectFolder(this, idPath.Item2));
                    }
                }
            }
            this.adProjectsFolders = entries;
        }

        /// <summary>
        /// Repository フォルダの一個上のフォルダ名を ProjectId 型に変換し、そのフォルダのパスと組にする。
        /// </summary>
        /// <returns>Tuple&lt;ProjectId, string&gt;</returns>
        private static Tuple<ProjectId, string> GetProjectIdPath(string repositoryFolderPath)
        {
            // Splits on the platform separator and drops the last segment.
            // "C:\Root\host01\Working\P01\Repository" yields ProjectId "P01" and the path
            // "C:\Root\host01\Working\P01".
            string[] splittedFolders = repositoryFolderPath.Split(Path.DirectorySeparatorChar);
            splittedFolders = splittedFolders.Take(splittedFolders.Length - 1).ToArray();

            // 一個上がプロジェクトフォルダ
            string projectFolderName = splittedFolders.Last();
            string projectFolderPath = string.Join(Path.DirectorySeparatorChar.ToString(), splittedFolders);
            return new Tuple<ProjectId, string>(new ProjectId(projectFolderName), projectFolderPath);
        }

        /// <summary>
        /// Repository フォルダ配下の ProjectDefinition.xml をパースし、
        /// プロジェクト名を返す。
        /// </summary>
        /// <returns>Project Name</returns>
        private static string GetProjectNameFromProjectDefinitionFile(string repositoryFolderPath)
        {
            string pdPath = Path.Combine(repositoryFolderPath, @"ProjectDefinition.xml");
            // A missing definition file gives a null name rather than an exception, so the project
            // is still listed under its folder name.
            if (!FileAccessor.Exists(pdPath))
            {
                return null; //ProjectDefinitionが存在しない。。
            }
            // Any exception from loading ends as a null name, so one unreadable definition file
            // does not stop the host from being explored.
            try
            {
                return ProjectDefinitionCacheXmlFile.Load(pdPath).Name;
            }
            catch
            {
                // XmlParseErrorを含む。
                return null;
            }
        }
	}
}
