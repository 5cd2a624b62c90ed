using System;

namespace EvraRen.UI.Charts
{
	/// <summary>
	///  Exceptions due to chart is intercepted by this customized exception handling
	/// </summary>
	public class ChartException : Exception
	{
		/// <summary>
		/// chart exception
		/// </summary>
		public ChartException()
		{
		}

		/// <summary>
		/// chart exception
		/// </summary>
		/// <param name="message">message</param>
		public ChartException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// chart exception
		/// </summary>
		/// <param name="message">message</param>
		/// <param name="inner">inner exception</param>
		public ChartException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
