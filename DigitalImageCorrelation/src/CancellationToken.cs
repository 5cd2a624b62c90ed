using System;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// Lets a caller stop a running computation; the engine checks it between points and leaves
	/// the points it did not reach without a result.
	/// </summary>
	public class CancellationToken : IDisposable
	{
		volatile bool m_cancellationRequested;

		public void RequestCancellation()
		{
			m_cancellationRequested = true;
		}

		/// <summary>
		/// True once cancellation was requested. A token of null never cancels.
		/// </summary>
		internal static bool IsCancelled(CancellationToken token)
		{
			return token != null && token.m_cancellationRequested;
		}

		public void Dispose()
		{
		}
	}
}
