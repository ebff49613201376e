/*
 * Creates the data service for the VP decorator. Each call builds a new VPProjectDataService
 * around freshly created lock file contents, so every optimization run gets its own pair.
 */
using Welbetor.IA.daltaRix.ChronusENG.IO;
using Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.SystemDesign.BusinessFunction;
using Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.SystemDesign.DataAccess;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Optimize
{
    class VPProjectDataServiceCreator : IVPProjectDataServiceCreator
    {
        public IVPProjectDataService Create()
        {
            return new VPProjectDataService(SystemProject.SystemDesign.BusinessFunction.VP.LockFileContents.Create());
        }
    }
}
