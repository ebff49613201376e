/*
 * Holds a fixed set of texts for a progress display: messages for the initial, succeeded, failed
 * and canceled states, plus close-button labels for before and after the work ends. All values are
 * set once in the constructor and exposed through read-only properties.
 */
using ChronusENG = Welbetor.IA.daltaRix.ChronusENG;
using Welbetor.IA.daltaRix.ChronusENG.Services.Util.Argument;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData.MVVM.Common
{
    public class ProgressMessages
    {
        private readonly string initialMessage;
        private readonly string succeededMessage;
        private readonly string failedMessage;
        private readonly string canceledMessage;
        private readonly string initialCloseButtonLabel;
        private readonly string finalCloseButtonLabel;

        public string InitialMessage
        {
            get { return initialMessage; }
        }

        public string SucceededMessage
        {
            get { return succeededMessage; }
        }

        public string FailedMessage
        {
            get { return failedMessage; }
        }

        public string CanceledMessage
        {
            get { return canceledMessage; }
        }

        public string InitialCloseButtonLabel
        {
            get { return initialCloseButtonLabel; }
        }

        public string FinalCloseButtonLabel
        {
            get { return finalCloseButtonLabel; }
        }

        public ProgressMessages(string initialMessage, string succeededMessage, string failedMessage, string canceledMessage, string initialCloseButtonLabel, string finalCloseButtonLabel)
        {
            // The checks differ per argument. initialMessage, succeededMessage and
            // finalCloseButtonLabel go through CheckNullOrEmpty. canceledMessage and
            // initialCloseButtonLabel go only through CheckNull, so empty strings are accepted for
            // them. failedMessage is not checked, so FailedMessage may be null or empty.
            ArgumentChecker.CheckNullOrEmpty(initialMessage, "initialMessage");
            ArgumentChecker.CheckNullOrEmpty(succeededMessage, "succeededMessage");
            ArgumentChecker.CheckNull(canceledMessage, "canceledMessage");
            ArgumentChecker.CheckNull(initialCloseButtonLabel, "initialCloseButtonLabel");
            ArgumentChecker.CheckNullOrEmpty(finalCloseButtonLabel, "finalCloseButtonLabel");

            this.initialMessage = initialMessage;
            this.succeededMessage = succeededMessage;
            this.failedMessage = failedMessage;
            this.canceledMessage = canceledMessage;
            this.initialCloseButtonLabel = initialCloseButtonLabel;
            this.finalCloseButtonLabel = finalCloseButtonLabel;
        }
    }
}
