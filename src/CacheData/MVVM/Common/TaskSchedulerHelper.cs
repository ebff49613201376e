/*
 * Picks a scheduler for task continuations. When the caller has a SynchronizationContext, such as
 * a UI thread, continuations run there; otherwise the current scheduler is used.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM.Common
{
    public static class TaskSchedulerHelper
    {
        public static TaskScheduler GetSynchronizationContext()
        {
            return SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Current;
        }
    }
}
