// Stand-in for the logging types of the FLIR Spinnaker .NET SDK (SpinnakerNET), which no registry
// serves: only the members the callers use. A ManagedLoggingEvent is a handler that is given each
// log entry (ManagedLoggingEventData); the levels carry the SDK's priority numbers (lower is more
// severe, NONE logs nothing).
using System;
using System.Diagnostics;

namespace SpinnakerNET
{
	public enum ManagedLoggingLevel
	{
		LOGGING_LEVEL_NONE = -1,
		LOGGING_LEVEL_FATAL = 0,
		LOGGING_LEVEL_ALERT = 100,
		LOGGING_LEVEL_CRITICAL = 200,
		LOGGING_LEVEL_ERROR = 300,
		LOGGING_LEVEL_WARNING = 400,
		LOGGING_LEVEL_NOTICE = 500,
		LOGGING_LEVEL_INFO = 600,
		LOGGING_LEVEL_DEBUG = 700,
		LOGGING_LEVEL_TRACE = 800
	}

	/// <summary>One log entry.</summary>
	public class ManagedLoggingEventData
	{
		public ManagedLoggingEventData(string message, string category, ManagedLoggingLevel priority, DateTime timestamp,
			string loggerName, StackTrace stackTrace, string domain, Exception exception)
		{
			Message = message;
			Category = category;
			Priority = priority;
			Timestamp = timestamp;
			LoggerName = loggerName;
			StackTrace = stackTrace;
			Domain = domain;
			Exception = exception;
		}

		public string Message { get; private set; }
		public string Category { get; private set; }
		public ManagedLoggingLevel Priority { get; private set; }
		public DateTime Timestamp { get; private set; }
		public string LoggerName { get; private set; }
		public StackTrace StackTrace { get; private set; }
		public string Domain { get; private set; }
		public Exception Exception { get; private set; }
	}

	/// <summary>The base of a log handler: OnLogEvent is called for each entry.</summary>
	public abstract class ManagedLoggingEvent
	{
		public abstract void OnLogEvent(ManagedLoggingEventData eventData);
	}
}
