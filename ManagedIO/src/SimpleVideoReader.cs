/*
 * Handles disposal for a reader that holds a native VideoCapture and a converted-frame Mat. Every
 * disposal path ends in Cleanup.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using cv;

namespace ManagedIO
{
	public sealed unsafe partial class SimpleVideoReader : IDisposable
	{
		
		private void DisposeManaged()
		{
			Cleanup();
			GC.SuppressFinalize(this);
		}

		
		private void ReleaseNative()
		{
			Cleanup();
		}

		
		[HandleProcessCorruptedStateExceptions]
		protected void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			// Both branches call Cleanup, and only the true branch suppresses finalization.
			if (!A_0)
			{
				Cleanup();
				return;
			}
			Cleanup();
			GC.SuppressFinalize(this);
		}

		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		
		private unsafe Mat* m_convertedFrame;

		
		private unsafe VideoCapture* m_videoCapture;

		
		private bool m_useFirstFrame;

		
		private int m_frameNo;
	}
}
