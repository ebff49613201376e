/*
 * Turns an AggregateException into user-facing text and a CacheDataCleanupToolException.
 * CreateMessages builds one line per failure after an optional title. CreateException joins those
 * lines with newlines and keeps the original aggregate as the inner exception. MainWindowViewModel
 * uses it in its task continuations.
 */
using ChronusENG = Welbetor.IA.daltaRix.ChronusENG;
using System;
using System.Collections.Generic;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM.Common
{
    public static class AggregateExceptionExtensions
    {
        public static CacheDataCleanupToolException CreateException(this AggregateException aggregateException, Welbetor.IA.daltaRix.ChronusENG.ErrorCode errorCode, string title)
        {
            return new CacheDataCleanupToolException(errorCode, string.Join(Environment.NewLine, CreateMessages(aggregateException, title)), aggregateException);
        }

        /// <summary>
        /// Nested aggregates are flattened first, so every leaf failure gets its own line. For
        /// example, a title "Failed" and a ChronusException with code E and message "m" give
        /// "Failed" then "[E] m".
        /// </summary>
        public static IEnumerable<string> CreateMessages(this AggregateException aggregateException, string title)
        {
            var messages = new List<string>();
            // A null or empty title adds no line, so the result may be empty when there are no
            // inner exceptions.
            if (!string.IsNullOrEmpty(title))
            {
                messages.Add(title);
            }

            foreach (var innerException in aggregateException.Flatten().InnerExceptions)
            {
                if (innerException is Welbetor.IA.daltaRix.ChronusENG.ChronusException chronusException)
                {
                    // A ChronusException without an error code falls through and is listed by its
                    // plain message, like any other exception.
                    if (chronusException.ErrorCode != null)
                    {
                        messages.Add(string.Format("[{0}] {1}", chronusException.ErrorCode, chronusException.Message));
                        continue;
                    }
                }
                messages.Add(innerException.Message);
            }

            return messages;
        }

    }
}
