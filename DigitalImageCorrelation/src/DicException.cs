using System;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// An error of the correlation engine: bad input or a computation that cannot be done.
	/// </summary>
	[Serializable]
	public class DicException : Exception
	{
		public DicException(string message) : base(message)
		{
		}

		public DicException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	/// <summary>
	/// A notice of the correlation engine that is no fault, such as a cancelled computation.
	/// </summary>
	[Serializable]
	public class DicInformationException : Exception
	{
		public DicInformationException(string message) : base(message)
		{
		}
	}
}
