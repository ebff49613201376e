/*
 * Declares a factory contract that hands out an IVPProjectDataService through its single Create
 * method.
 */
using Welbetor.IA.daltaRix.ChronusENG.Services.SystemProject.SystemDesign.BusinessFunction;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Optimize
{
    interface IVPProjectDataServiceCreator
    {
        IVPProjectDataService Create();
    }
}
