using System;
using System.Linq;
using NUnit.Framework;
using SpectrumAnalysis;

namespace EvraRen.Tests.SpectrumAnalysis
{
	[TestFixture]
	public class SpectrumAnalysisTests
	{
		/// <summary>
		/// offset + amplitude * cos(2 * PI * 50 Hz * t + phase), sampled at 1 kHz.
		/// </summary>
		private static double[] Sine(int count, double offset, double amplitude, double phase)
		{
			// At 1 kHz a 50 Hz cosine has 20 samples a period. 1000 samples hold 50 whole periods,
			// so a rectangular window puts it exactly on the 50 Hz bin.
			return Enumerable.Range(0, count).Select(n => offset + amplitude * Math.Cos(2 * Math.PI * 50.0 * n / 1000.0 + phase)).ToArray();
		}

		private static SpectrumAnalyzerSettings Settings(int length, ComputationMethod method, WindowFunctionType window, int windowSize, int step)
		{
			return new SpectrumAnalyzerSettings
			{
				DataLength = length, TimeStep = 1.0, Method = method, WindowType = window, WindowSize = windowSize, DataStep = step
			};
		}

		[Test]
		public void SpectrumOfFiftyHertzSinePeaksAtFiftyHertz()
		{
			var data = Sine(1000, 0.0, 2.0, 0.3);
			using (var analyzer = new SpectrumAnalyzer(Settings(1000, ComputationMethod.SingleSpectrum, WindowFunctionType.RectangularWindow, 1000, 0)))
			{
				var spectrum = analyzer.Calculate(data);
				var peak = spectrum.Elements.OrderByDescending(e => e.Amplitude).First();
				Assert.AreEqual(50.0, peak.Frequency, 1e-9);
				Assert.AreEqual(2.0, peak.Amplitude, 1e-9);
				Assert.AreEqual(0.3, peak.Phase, 1e-9);
				// 1000 samples give 1000 / 2 + 1 = 501 bins, from 0 to 500 Hz in 1 Hz steps.
				Assert.AreEqual(501, spectrum.Elements.Length);
				Assert.AreEqual(1.0, analyzer.MeasuredFrequenciesStep, 1e-12);
				Assert.AreEqual(500.0, analyzer.MaxMeasuredFrequency, 1e-9);
			}
		}

		[Test]
		public void WelchAveragesWindowsSteppedThroughTheData()
		{
			var data = Sine(4000, 0.0, 1.5, 0.0);
			using (var analyzer = new SpectrumAnalyzer(Settings(4000, ComputationMethod.Welch, WindowFunctionType.HannWindow, 200, 100)))
			{
				// One spectrum per channel.
				var spectrum = analyzer.Calculate(new[] { data, data });
				Assert.AreEqual(2, spectrum.Length);
				var peak = spectrum[1].Elements.OrderByDescending(e => e.Amplitude).First();
				// A window of 200 samples at 1 kHz gives 1000 / 200 = 5 Hz bins. A step of 100
				// makes the windows overlap by half.
				Assert.AreEqual(5.0, analyzer.MeasuredFrequenciesStep, 1e-12);
				Assert.AreEqual(50.0, peak.Frequency, 1e-9);
				Assert.AreEqual(1.5, peak.Amplitude, 1e-3);
			}
		}

		[Test]
		public void DensitiesAndOctaveBandsKeepTheSignalsPower()
		{
			var data = Sine(1000, 0.5, 2.0, 0.0);
			using (var analyzer = new SpectrumAnalyzer(Settings(1000, ComputationMethod.SingleSpectrum, WindowFunctionType.RectangularWindow, 1000, 0)))
			{
				var spectrum = analyzer.Calculate(data);
				// Mean square: 0.5^2 from the offset, 2^2 / 2 from the cosine.
				var densities = PostProcessing.ComputeSpectralDensities(spectrum);
				Assert.AreEqual(2.25, densities.Sum(d => d.Power) * analyzer.MeasuredFrequenciesStep, 1e-9);

				var bands = PostProcessing.ComputeOctaveBands(10, 1, 20000);
				Assert.AreEqual(8.0, bands.First().CenterFrequency, 0.5);
				Assert.AreEqual(16000.0, bands.Last().CenterFrequency, 200.0);
				var octaves = PostProcessing.ComputeOctaveBandSpectrum(spectrum, bands);
				// Only the band holding 50 Hz carries amplitude. The offset at 0 Hz falls in no
				// band.
				var band = octaves.Single(o => o.Amplitude > 1e-6);
				Assert.AreEqual(63.0, band.Frequency, 1.0);
				Assert.AreEqual(2.0, band.Amplitude, 1e-9);
			}
		}

		[Test]
		public void SignalInfoOfSine()
		{
			var info = PreProcessing.ComputeSignalInfo(Sine(1000, 0.0, 2.0, 0.0));
			Assert.AreEqual(-2.0, info.Min, 1e-9);
			Assert.AreEqual(2.0, info.Max, 1e-9);
			Assert.AreEqual(2.0, info.Peak, 1e-9);
			Assert.AreEqual(4.0, info.PeakToPeak, 1e-9);
			// The RMS of a cosine of amplitude 2 is 2 / sqrt 2 = sqrt 2.
			Assert.AreEqual(Math.Sqrt(2.0), info.Rms, 1e-9);
			// Crest factor = peak / RMS = 2 / sqrt 2 = sqrt 2.
			Assert.AreEqual(Math.Sqrt(2.0), info.CrestFactor, 1e-9);
		}
	}
}
