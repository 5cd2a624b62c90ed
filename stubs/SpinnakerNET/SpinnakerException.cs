// Stand-in for the FLIR Spinnaker .NET SDK (SpinnakerNET), which no registry serves: the exception
// that every SDK call throws on failure (an unreadable or unwritable node, a value out of range, a
// camera that is not initialised).
using System;

namespace SpinnakerNET
{
	public class SpinnakerException : Exception
	{
		public SpinnakerException(string message) : base(message)
		{
		}
	}
}
