/*
 * Starts exploration at the users root folder and returns a UsersFolder as the tree root. Profile
 * paths are passed to it when given; a null list selects the constructor without them.
 */
using System.Collections.Generic;
using Welbetor.IA.daltaRix.ChronusENG.IO;
using Welbetor.IA.daltaRix.ChronusENG.Log;
using Welbetor.IA.daltaRix.ChronusENG.Services.Revision;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Explore
{
	public class FolderExplore : IFolderExplore
    {
        public IFolderEntry Explore(string rootFolderPath, IEnumerable<string> uerProfilePaths)
        {
            ArgumentChecker.CheckNullOrEmpty(rootFolderPath, @"rootFolderPath");

            if (uerProfilePaths != null)
            {
                return new UsersFolder(rootFolderPath, uerProfilePaths);
            }

            return new UsersFolder(rootFolderPath);
        }
    }
}
