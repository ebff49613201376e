/*
 * Looks up AD projects for a host-name folder through an AD server port, returning each project id
 * with its associated string.
 */
using Welbetor.IA.daltaRix.ChronusENG.Services.ChronusQueryService.MaintenanceTools.CustomObject;
using System.Collections.Generic;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Accessor
{
    public interface IADProjectRetriver
    {
        IDictionary<ProjectId, string> Retrive(string hostnameFolderPath, uint adserverPortNumber);
    }
}
