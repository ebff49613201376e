/*
 * Creates an ISessionManager for a given host name or address, port number and working folder
 * path.
 */
using Welbetor.IA.daltaRix.ChronusENG.Services.ChronusQueryService.MaintenanceTools.CustomObject;
using Welbetor.IA.daltaRix.ChronusENG.Services.Source.Workspace;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Accessor
{
    public interface ISessionManagerCreator
    {
        ISessionManager Create(string hostNameOrAddress, uint portNumber, string workingFolderPath);
    }
}
