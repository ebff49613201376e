/*
 * Builds a node model tree that mirrors a folder entry tree: each entry creates its node, children
 * are added depth first by recursion, and a node starts expanded only when its entry has children.
 */
using System;
using System.Linq;
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Explore
{
    public static class FolderEntryHelper
    {
        public static INodeModel CreateNodeModel(IFolderEntry entry, INodeModel parent)
        {
            var p = entry.CreateNodeModel(parent);
            foreach (var child in entry.ChidlEntries)
            {
                p.Children.Add(CreateNodeModel(child, p));
            }
            p.IsExpanded = entry.ChidlEntries.Count() > 0;
            return p;
        }
    }
}
