/*
 * Holds constant progress message texts for start and finish.
 */
namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Progress
{
    public static class CommonMessages
    {
        public const string Start = "Start";
        /// <summary>
        /// nameof yields the string "Finish".
        /// </summary>
        public const string Finish = nameof(Finish);
    }
}
