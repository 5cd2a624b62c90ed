/*
 * Declares an Exception subclass whose three constructors pass any message and inner exception
 * straight to the base class.
 */
using System;

namespace EvraRen.Domain.Testers
{
	public class AnalogChannelOutOfRangeException : Exception
	{
		// Exceptions
		public AnalogChannelOutOfRangeException() : base()
		{
		}

		public AnalogChannelOutOfRangeException(string message) : base(message)
		{
		}

		public AnalogChannelOutOfRangeException(string message,
			Exception inner) : base(message, inner)
		{
		}
	}
}
