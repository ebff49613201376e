/*
 * Cleanup operations. The three optimize values key the view model's optimizer dictionary.
 */
namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool
{
    public enum OperationKind
    {
        None,
        Delete,
        Optimize,
        OptimizeVP,
        OptimizeRS,
    }
}
