/*
 * A folder found during exploration, with its parent and child entries. Explore fills in its
 * content, and CreateNodeModel turns it into an INodeModel attached to a given parent node.
 */
using System.Collections.Generic;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Explore
{
    public interface IFolderEntry
    {
        string Name { get; }

        string AbsolutePath { get; }

        NodeKind NodeKind { get; }

        IFolderEntry ParentEntry { get; }

        IEnumerable<IFolderEntry> ChidlEntries { get; }

        INodeModel CreateNodeModel(INodeModel parent);

        void Explore();
    }
}
