/*
 * Converts the optimizer's progress events into CleanupProgress records. A progress and total both
 * at -1 mark a message-only event. Such an event that also has an empty message carries nothing,
 * and Convert rejects it.
 */
using System;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.Tool.Progress
{
    static class CleanupWorkingCopyProgressEventArgsExtension
    {
        public static bool HasInvalidValue(this Revision.Commands.OptimizeCacheDataProgressEventArgs args)
        {
            return args.Progress == -1 && args.TotalProgress == -1;
        }

        public static bool CanNotify(this Revision.Commands.OptimizeCacheDataProgressEventArgs args)
        {
            if (args.HasInvalidValue() && String.IsNullOrEmpty(args.Message))
            {
                return false;
            }
            return true;
        }

        public static CleanupProgress Convert(this Revision.Commands.OptimizeCacheDataProgressEventArgs args, DateTime dateTime)
        {
            // An event with neither numbers nor text throws ArgumentException here, so callers
            // check CanNotify before calling.
            if (!args.CanNotify())
            {
                throw new ArgumentException(@"args");
            }

            if (args.HasInvalidValue())
            {
                return new CleanupProgress(dateTime, args.Message);
            }

            // Numbers without text give no timestamp: Progress 3 and TotalProgress 10 become a
            // record whose ToString is "3/10 ".
            if (String.IsNullOrEmpty(args.Message))
            {
                return new CleanupProgress(string.Empty, (int)args.Progress, (int)args.TotalProgress);
            }
            return new CleanupProgress(dateTime, args.Message, (int)args.Progress, (int)args.TotalProgress);
        }
    }
}
