// Stand-in for the FLIR Spinnaker .NET SDK (SpinnakerNET), which no registry serves: the exception
// that every SDK call throws on failure (an unreadable or unwritable node, a value out of range, an
// image without data or in a format it cannot convert), with its error code.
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
		public SpinnakerException(string message) : base(message)
		{
		}

		public SpinnakerException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>What failed; every failure here is a general error.</summary>
		public Error ErrorCode { get { return Error.SPINNAKER_ERR_ERROR; } }
	}
}
