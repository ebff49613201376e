// Stand-in for the ChronusENG platform's exceptions: an exception that carries an ErrorCode.
using System;
using System.Runtime.Serialization;

namespace Welbetor.IA.daltaRix.ChronusENG
{
    /// <summary>
    /// The base exception of ChronusENG, with its error code.
    /// </summary>
    [Serializable]
    public class ChronusException : Exception
    {
        /// <summary>
        /// The error code; null when none was given.
        /// </summary>
        public ErrorCode ErrorCode { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="errorCode">The error code, or null</param>
        /// <param name="msg">The message</param>
        /// <param name="inner">The inner exception, or null</param>
        public ChronusException(ErrorCode errorCode, string msg, Exception inner) : base(msg, inner)
        {
            this.ErrorCode = errorCode;
        }

        protected ChronusException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The exception of the engineering tools.
    /// </summary>
    [Serializable]
    public class ChronusEngineeringException : ChronusException
    {
        public ChronusEngineeringException() : base(null, null, null) { }

        public ChronusEngineeringException(string msg) : base(null, msg, null) { }

        public ChronusEngineeringException(string msg, Exception inner) : base(null, msg, inner) { }

        public ChronusEngineeringException(ErrorCode errorCode) : base(errorCode, null, null) { }

        public ChronusEngineeringException(ErrorCode errorCode, string msg) : base(errorCode, msg, null) { }

        public ChronusEngineeringException(ErrorCode errorCode, string msg, Exception inner) : base(errorCode, msg, inner) { }

        protected ChronusEngineeringException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
