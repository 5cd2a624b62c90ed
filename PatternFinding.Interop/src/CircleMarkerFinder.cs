/*
 * Wraps a native PatternFinder pointer in m_native: the private constructor rejects null,
 * GetNative returns the pointer or throws ObjectDisposedException when it is null, and the Dispose
 * methods release it through FreeNative.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using DigitalImageCorrelation_native;

namespace PatternFinding.Interop
{
    public partial class CircleMarkerFinder : IPatternFinder, IDisposable
    {
		private unsafe PatternFinder* m_native;
		private unsafe CircleMarkerFinder(PatternFinder* instance)
		{
			if (instance == null)
			{
				throw new System.ArgumentNullException("instance");
			}
			this.m_native = instance;
		}
		private unsafe DigitalImageCorrelation_native.PatternFinder* GetNative()
		{
			DigitalImageCorrelation_native.PatternFinder* mNative = this.m_native;
			// A null pointer counts as disposed, so GetNative never hands null on to native code.
			if (mNative == null)
			{
				throw new ObjectDisposedException("CircleMarkerFinder");
			}
			return mNative;
		}
		private unsafe void DestroyNative()
		{
			if (this.m_native != null)
			{
				FreeNative();
			}
		}
		[HandleProcessCorruptedStateExceptions]
		protected unsafe virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0)
			{
				if (this.m_native != null)
				{
					FreeNative();
				}
			}
			else
			{
				FreeNative();
			}
		}
		public void Dispose()
		{
			this.Dispose(true);
			// Keeps any finalizer from running after this explicit release.
			System.GC.SuppressFinalize(this);
		}
	}
}
