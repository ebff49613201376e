/*
 * Explores a root folder together with user profile paths and returns the root entry.
 */
using System.Collections.Generic;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Explore
{
    public interface IFolderExplore
    {
        IFolderEntry Explore(string rootFolderPath, IEnumerable<string> uerProfilePath);
    }
}
