/*
 * Three partial classes wrap disposable objects, and other parts of each class can add members.
 * PostProcessing and PreProcessing have private constructors and empty release and dispose hooks.
 * SpectrumAnalyzer keeps a pointer to a native analyzer and reads its measured frequency range and
 * step through NativeSpectrumAnalyzer calls.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace SpectrumAnalysis
{
    public partial class PostProcessing : IDisposable
    {
        /// <summary>
        /// Private constructor, so code outside the class cannot create an instance with new.
        /// </summary>
        private PostProcessing() { }

        private void ReleaseManaged() { }
        private void ReleaseUnmanaged() { }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) has already run, so this tells the garbage collector not to run a
            // finalizer for this object.
            GC.SuppressFinalize(this);
        }
    }

    public partial class PreProcessing : IDisposable
    {
        private PreProcessing() { }

        private void ReleaseManaged() { }
        private void ReleaseUnmanaged() { }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }


    public partial class SpectrumAnalyzer : IDisposable
    {
        /// <summary>
        /// Every frequency property passes this pointer to NativeSpectrumAnalyzer as it is.
        /// </summary>
        unsafe private SpectrumAnalysis_native.SpectrumAnalyzer* m_native;

        private void ReleaseManaged()
        {
            ReleaseUnmanaged();
        }

        unsafe public double MaxMeasuredFrequency
        {
            get
            {
                return NativeSpectrumAnalyzer.GetMaxMeasuredFrequency(m_native);
            }
        }

        unsafe public double MinMeasuredFrequency
        {
            get
            {
                return NativeSpectrumAnalyzer.GetMinMeasuredFrequency(m_native);
            }
        }
        unsafe public double MeasuredFrequenciesStep
        {
            get
            {
                return NativeSpectrumAnalyzer.GetMeasuredFrequenciesStep(m_native);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches call ReleaseUnmanaged, so disposing true and false release in the same
            // way.
            if (disposing)
            {
                ReleaseUnmanaged();
            }
            else
            {
                ReleaseUnmanaged();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops a later finalizer from running after the explicit dispose.
            GC.SuppressFinalize(this);
        }
    }
}
