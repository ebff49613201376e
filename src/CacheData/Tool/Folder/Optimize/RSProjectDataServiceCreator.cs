/*
 * Supplies the RS optimizer decorator with its service. Each Create call returns a new
 * RSProjectDataService, so each run works with its own service object.
 */
using Welbetor.IA.daltaRix.ChronusENG.IO;
using Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.SystemDesign.BusinessFunction;
using Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.SystemDesign.DataAccess;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Optimize
{
    class RSProjectDataServiceCreator : IRSProjectDataServiceCreator
    {
        public IRSProjectDataService Create()
        {
            return new RSProjectDataService();
        }
    }
}
