/*
 * Kinds of tree nodes. The view model enables AD project listing only for HostName and optimizing
 * only for ADProject.
 */
namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Explore
{
    public enum NodeKind
    {
        None,
        Users,
        User,
        HostName,
        ADProject,
        WorkingCopy,
        Reference,
        Label,
    }
}
