// Stand-in for the ChronusENG platform's logging: writes to System.Diagnostics.Trace.
using System.Diagnostics;

namespace Welbetor.IA.daltaRix.ChronusENG.Log
{
    /// <summary>
    /// A logger: each call takes a format and its arguments.
    /// </summary>
    public interface ILogger
    {
        void Debug(string format, params object[] args);

        void Info(string format, params object[] args);

        void Warn(string format, params object[] args);

        void Error(string format, params object[] args);
    }

    /// <summary>
    /// Gives the loggers.
    /// </summary>
    public sealed class LoggerManager
    {
        public static readonly LoggerManager Instance = new LoggerManager();

        private LoggerManager()
        {
        }

        /// <summary>
        /// Gets the logger named after the object's type.
        /// </summary>
        public ILogger GetLoggerByObject(object obj)
        {
            return new TraceLogger(obj.GetType().FullName);
        }

        private sealed class TraceLogger : ILogger
        {
            private readonly string category;

            public TraceLogger(string category)
            {
                this.category = category;
            }

            public void Debug(string format, params object[] args)
            {
                this.Write("DEBUG", format, args);
            }

            public void Info(string format, params object[] args)
            {
                this.Write("INFO", format, args);
            }

            public void Warn(string format, params object[] args)
            {
                this.Write("WARN", format, args);
            }

            public void Error(string format, params object[] args)
            {
                this.Write("ERROR", format, args);
            }

            private void Write(string level, string format, object[] args)
            {
                var message = args.Length == 0 ? format : string.Format(format, args);
                Trace.WriteLine(level + " " + message, this.category);
            }
        }
    }
}
