// Stand-in for the FLIR Spinnaker .NET SDK (SpinnakerNET), which no registry serves: the exception
// that every SDK call throws on failure (an unreadable or unwritable node, a value out of range, a
// camera that is not initialised, no image in time), with its error code.
using System;

namespace SpinnakerNET
{
	public enum Error
	{
		SPINNAKER_ERR_ERROR,
		SPINNAKER_ERR_IO,
		SPINNAKER_ERR_TIMEOUT
	}

	public class SpinnakerException : Exception
	{
		public SpinnakerException(string message) : this(message, Error.SPINNAKER_ERR_ERROR)
		{
		}

		public SpinnakerException(string message, Exception innerException) : base(message, innerException)
		{
			ErrorCode = Error.SPINNAKER_ERR_ERROR;
		}

		public SpinnakerException(string message, Error errorCode) : base(message)
		{
			ErrorCode = errorCode;
		}

		public Error ErrorCode { get; private set; }
	}
}
