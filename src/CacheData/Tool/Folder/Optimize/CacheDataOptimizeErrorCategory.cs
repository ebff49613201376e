/*
 * Names the error categories for cache data optimization, with None meaning no error.
 */
namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Optimize
{
    public enum CacheDataOptimizeErrorCategory
    {
        /// <summary>
        /// Zero makes None the value of an unset category.
        /// </summary>
        None = 0,
        CannotBeAccessed,
        InvalidFormat,
        NotWorkingCopyFolder,
        SystemProjectIsUsedByTheOtherUser
    }
}
