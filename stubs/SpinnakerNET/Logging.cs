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

	/// <summary>One log entry; the callers' handlers take it as a whole and read none of its parts.</summary>
	public class ManagedLoggingEventData
	{
		public ManagedLoggingEventData(string message, string category, ManagedLoggingLevel priority, DateTime timestamp,
			string loggerName, StackTrace stackTrace, string domain, Exception exception)
		{
		}
	}

	/// <summary>The base of a log handler: OnLogEvent is called for each entry.</summary>
	public abstract class ManagedLoggingEvent
	{
		public abstract void OnLogEvent(ManagedLoggingEventData eventData);
	}
}
