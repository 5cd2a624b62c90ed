using System;
using System.Numerics;
using System.Runtime.InteropServices;
using MathNet.Numerics;
using MathNet.Numerics.IntegralTransforms;

namespace SpectrumAnalysis
{
    /// <summary>
    /// Computes one-sided amplitude spectra with the FFT, from a single window or averaged over
    /// windows by Welch's method, as the settings say.
    /// </summary>
    public partial class SpectrumAnalyzer
    {
        private readonly SpectrumAnalyzerSettings m_settings;
        private readonly double[] m_window;

        public unsafe SpectrumAnalyzer(SpectrumAnalyzerSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            m_settings = settings.Clone();
            int size = m_settings.WindowSize;
            m_window = CreateWindow(m_settings.WindowType, size);

            double step = 1000.0 / (m_settings.TimeStep * size);
            m_native = (SpectrumAnalysis_native.SpectrumAnalyzer*)Marshal.AllocHGlobal(sizeof(SpectrumAnalysis_native.SpectrumAnalyzer));
            // The lowest measured frequency is the first line above 0 Hz (the vibrography picker
            // counts its positions from it, line 1 of the spectrum).
            m_native->MinFrequency = step;
            m_native->FrequencyStep = step;
            m_native->MaxFrequency = step * (size / 2);
        }

        ~SpectrumAnalyzer()
        {
            Dispose(false);
        }

        public FrequencySpectrum[] Calculate(double[][] data)
        {
            var spectra = new FrequencySpectrum[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                spectra[i] = Calculate(data[i]);
            }
            return spectra;
        }

        public FrequencySpectrum Calculate(double[] data)
        {
            int size = m_settings.WindowSize;
            int start = m_settings.DataStart;
            int end = Math.Min(data.Length, start + m_settings.DataLength);
            // A single spectrum reads one window; Welch's method moves it by DataStep while it fits.
            int step = m_settings.Method == ComputationMethod.Welch ? m_settings.DataStep : int.MaxValue;
            if (size < 2 || step < 1 || start < 0 || start + size > end)
            {
                throw new ArgumentException("The data hold no whole window of the set size.");
            }

            int lines = size / 2 + 1;
            var sums = new Complex[lines];
            var powers = new double[lines];
            var buffer = new Complex[size];
            int count = 0;
            for (long from = start; from + size <= end; from += step)
            {
                for (int i = 0; i < size; i++)
                {
                    buffer[i] = new Complex(data[from + i] * m_window[i], 0.0);
                }
                Fourier.Forward(buffer, FourierOptions.Matlab);
                for (int k = 0; k < lines; k++)
                {
                    sums[k] += buffer[k];
                    powers[k] += buffer[k].Magnitude * buffer[k].Magnitude;
                }
                count++;
            }

            // Dividing by the window's sum makes a cosine of amplitude A read A at its line; the
            // lines between 0 Hz and half the sampling rate carry both halves of the spectrum.
            double gain = 0.0;
            foreach (var w in m_window)
            {
                gain += w;
            }
            var elements = new FrequencySpectrumElement[lines];
            for (int k = 0; k < lines; k++)
            {
                double scale = (k == 0 || 2 * k == size) ? 1.0 : 2.0;
                double amplitude = scale * Math.Sqrt(powers[k] / count) / gain;
                elements[k] = new FrequencySpectrumElement(k * MeasuredFrequenciesStep, amplitude, sums[k].Phase);
            }
            return new FrequencySpectrum(elements, size, MeasuredFrequenciesStep);
        }

        private static double[] CreateWindow(WindowFunctionType type, int size)
        {
            switch (type)
            {
                case WindowFunctionType.HannWindow:
                    return Window.Hann(size);
                case WindowFunctionType.HammingWindow:
                    return Window.Hamming(size);
                case WindowFunctionType.TukeyWindow:
                    return Window.Tukey(size);
                case WindowFunctionType.BlackmanWindow:
                    return Window.Blackman(size);
                case WindowFunctionType.FlatTopWindow:
                    return Window.FlatTop(size);
                default:
                    return Window.Dirichlet(size);
            }
        }

        private unsafe void ReleaseUnmanaged()
        {
            if (m_native != null)
            {
                Marshal.FreeHGlobal((IntPtr)m_native);
                m_native = null;
            }
        }
    }
}
