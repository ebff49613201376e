/*
 * Defines the cleanup tool's exception types: a base exception deriving from
 * ChronusEngineeringException, and a fatal subtype deriving from that base. Every constructor
 * passes its message, inner exception and ErrorCode arguments unchanged to its base. The protected
 * serialization constructors, together with [Serializable], let instances be rebuilt from
 * SerializationInfo.
 */
using System;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using Welbetor.IA.daltaRix.ChronusENG;

namespace Welbetor.IA.daltaRix.ChronusENG.Services.CacheDataCleanupTool.CacheData
{
	/// <summary>
	/// 余裕をもって使えるよう、一旦すべてのコンストラクタを抑えます。
	/// </summary>
	[Serializable]
	public class CacheDataCleanupToolException : ChronusEngineeringException
	{
		public CacheDataCleanupToolException() { }

		public CacheDataCleanupToolException(string msg) : base(msg) { }

		public CacheDataCleanupToolException(string msg, Exception inner) : base(msg, inner) { }

		public CacheDataCleanupToolException(ErrorCode errorCode) : base(errorCode) { }

		public CacheDataCleanupToolException(ErrorCode errorCode, string msg) : base(errorCode, msg) { }

		public CacheDataCleanupToolException(ErrorCode errorCode, string msg, Exception inner) : base(errorCode, msg, inner) { }

		protected CacheDataCleanupToolException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}

	/// <summary>
	/// The fatal subtype adds no members. A catch for CacheDataCleanupToolException also catches
	/// it, so a handler that treats fatal errors differently must catch this type first.
	/// </summary>
	[Serializable]
	public class CacheDataCleanupToolFatalException : CacheDataCleanupToolException
	{
		public CacheDataCleanupToolFatalException() { }

		public CacheDataCleanupToolFatalException(string msg) : base(msg) { }

		public CacheDataCleanupToolFatalException(string msg, Exception inner) : base(msg, inner) { }

		public CacheDataCleanupToolFatalException(ErrorCode errorCode) : base(errorCode) { }

		public CacheDataCleanupToolFatalException(ErrorCode errorCode, string msg) : base(errorCode, msg) { }

	    public CacheDataCleanupToolFatalException(ErrorCode errorCode, string msg, Exception inner) : base(errorCode, msg, inner) { }

		protected CacheDataCleanupToolFatalException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
