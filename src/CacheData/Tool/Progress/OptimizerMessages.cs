/*
 * Holds the fixed status texts that the VP and RS optimizer decorators send, in check, lock,
 * unlock order, along with a replaceable map from error category to message text.
 */
using Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Folder.Optimize;
using System;
using System.Collections.Generic;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Progress
{
    /// <summary>
    /// キャッシュデータ最適化の進捗を知らせるための状態文字列を提供します。
    /// </summary>
    public static class OptimizerMessages
    {
        public const string CheckingProject = @"Checking System project.";

        public const string ProjectChecked = @"System project is checked.";

        public const string LockingProject = @"Locking System project.";

        public const string ProjectLocked = @"System project is locked.";

        public const string UnlockingProject = @"Unlocking System project.";

        public const string ProjectUnlocked = @"System project is unlocked.";

        /// <summary>
        /// The map is empty until SetupErrorMessages runs. That method stores the caller's
        /// dictionary itself, so later changes made through that dictionary show up here.
        /// </summary>
        public static IDictionary<CacheDataOptimizeErrorCategory, string> Category2ErrorMessages = new Dictionary<CacheDataOptimizeErrorCategory, string>()
        {

        };

        public static void SetupErrorMessages(IDictionary<CacheDataOptimizeErrorCategory, string> category2ErrorMessages)
        {
            Category2ErrorMessages = category2ErrorMessages;
        }
    }
}
