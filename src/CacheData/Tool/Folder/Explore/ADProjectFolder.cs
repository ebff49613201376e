/*
 * Represents one project folder in the explored cache tree and finds its child folders. The
 * constructor checks its arguments and builds a display name from the folder name and an optional
 * project name. It then calls Explore, so the children are known as soon as the object exists.
 * Explore looks for the working copy, reference and label folders under the Repository folder, and
 * adds a SubFolder of the matching NodeKind for each one that is present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Welbetor.IA.daltaRix.ChronusENG.IO;
using Welbetor.IA.daltaRix.ChronusENG.Services.Revision;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Explore
{
	///<summary>
	/// ADプロジェクト名のフォルダエントリ
	///</summary>
	public class ADProjectFolder : IFolderEntry 
    {
        private readonly IFolderEntry parentEntry;

        private readonly string folderPath;

        private readonly string name;

        /// <summary>
        /// Each Explore call replaces this whole list; it holds zero to three SubFolder entries, in
        /// working copy, reference, label order.
        /// </summary>
        private IEnumerable<IFolderEntry> entries;

        public string Name
        {
            get
            {
                return name;
            }
        }

        public string AbsolutePath
        {
            get { return folderPath; }
        }

        public NodeKind NodeKind
        {
            get { return Folder.Explore.NodeKind.ADProject; }
        }

        public IFolderEntry ParentEntry
        {
            get { return parentEntry; }
        }

        public IEnumerable<IFolderEntry> ChidlEntries
        {
            get { return entries; }
        }

        public ProjectId ProjectId
        {
            // Recomputed on every access from the last segment of the path; returns null when that
            // name is not a valid ProjectId rather than throwing.
            get
            {
                var name = Path.GetFileName(folderPath);
                if (ProjectId.IsValid(name))
                {
                    return new ProjectId(name);
                }
                return null;
            }
        }

        public ADProjectFolder(IFolderEntry parentEntry, string folderPath, string adProjectName = null)
        {
            ArgumentChecker.CheckNull(parentEntry, @"parentEntry");
            ArgumentChecker.CheckNullOrEmpty(folderPath, @"folderPath");

            this.parentEntry = parentEntry;
            this.folderPath = folderPath;
            var adProjectIdName = Path.GetFileName(folderPath);
            // With a project name of "Sales" and a folder ending in "P01", the display name
            // becomes "Sales(P01)". A null or empty name, which HostFolder passes when no
            // definition file could be read, leaves just "P01".
            if (String.IsNullOrEmpty(adProjectName))
            {
                this.name = adProjectIdName;
            }
            else
            {
                this.name = String.Format(System.Globalization.CultureInfo.CurrentCulture, @"{0}({1})", adProjectName, adProjectIdName);
            }
            this.Explore();
        }

        public INodeModel CreateNodeModel(INodeModel parent)
        {
            return new NodeModel(this, parent);
        }

        public void Explore()
        {
            // A fresh list is filled and only then assigned to the field, so calling Explore again
            // drops entries for folders that no longer exist.
            List<IFolderEntry> entries = new List<IFolderEntry>();

            string subPath = Path.Combine(folderPath, WorkingFolderFileConstants.RepositoryFolderName, WorkingFolderFileConstants.WorkingCopyFolderName);
            if (DirectoryAccessor.Exists(subPath))
            {
                var wcEntry = new SubFolder(this, subPath, NodeKind.WorkingCopy);
                entries.Add(wcEntry);
            }

            subPath = Path.Combine(folderPath, WorkingFolderFileConstants.RepositoryFolderName, WorkingFolderFileConstants.ReferenceFolderName);
            if (DirectoryAccessor.Exists(subPath))
            {
                var refEntry = new SubFolder(this, subPath, NodeKind.Reference);
                entries.Add(refEntry);
            }

            subPath = Path.Combine(folderPath, WorkingFolderFileConstants.RepositoryFolderName, WorkingFolderFileConstants.LabelFolderName);
            if (DirectoryAccessor.Exists(subPath))
            {
                var labEntry = new SubFolder(this, subPath, NodeKind.Label);
                entries.Add(labEntry);
            }
            this.entries = entries;
        }
    }
}
