// Stand-in for the image statistics of the FLIR Spinnaker .NET SDK (SpinnakerNET), which no registry
// serves: only the members the callers use. ManagedImage.CalculateStatistics fills it with the
// histogram, range, minimum, maximum and mean of each enabled channel: grey (8 or 16 bit), red,
// green, blue, hue (0-359 degrees), saturation and lightness (0-100 per cent).
using System;

namespace SpinnakerNET
{
	public enum StatisticsChannel
	{
		GREY,
		RED,
		GREEN,
		BLUE,
		HUE,
		SATURATION,
		LIGHTNESS
	}

	public class ManagedImageStatistics
	{
		private const int Channels = 7;
		private readonly bool[] _enabled = new bool[Channels];
		private readonly uint[] _rangeMax = { 255, 255, 255, 255, 359, 100, 100 };
		private readonly int[][] _histograms = new int[Channels][];
		private readonly uint[] _min = new uint[Channels];
		private readonly uint[] _max = new uint[Channels];
		private readonly double[] _sum = new double[Channels];
		private readonly long[] _count = new long[Channels];

		public void EnableAll() { for (int c = 0; c < Channels; c++) _enabled[c] = true; }
		public void DisableAll() { for (int c = 0; c < Channels; c++) _enabled[c] = false; }

		public void EnableGreyOnly()
		{
			DisableAll();
			_enabled[(int)StatisticsChannel.GREY] = true;
		}

		public bool GetChannelStatus(StatisticsChannel channel) { return _enabled[(int)channel]; }

		public void GetRange(StatisticsChannel channel, ref uint min, ref uint max)
		{
			min = 0;
			max = _rangeMax[(int)channel];
		}

		public void GetPixelValueRange(StatisticsChannel channel, ref uint min, ref uint max)
		{
			min = _count[(int)channel] > 0 ? _min[(int)channel] : 0;
			max = _max[(int)channel];
		}

		public void GetMean(StatisticsChannel channel, ref float mean)
		{
			int c = (int)channel;
			mean = _count[c] > 0 ? (float)(_sum[c] / _count[c]) : 0;
		}

		public void GetNumPixelValues(StatisticsChannel channel, ref uint numPixelValues)
		{
			numPixelValues = _rangeMax[(int)channel] + 1;
		}

		public void GetHistogram(StatisticsChannel channel, int[] histogram)
		{
			int[] source = _histograms[(int)channel];
			if (source != null)
				Array.Copy(source, histogram, Math.Min(source.Length, histogram.Length));
		}

		/// <summary>Starts a new image; greyLevels is 256 or 65536.</summary>
		internal void Reset(uint greyLevels)
		{
			_rangeMax[(int)StatisticsChannel.GREY] = greyLevels - 1;
			for (int c = 0; c < Channels; c++)
			{
				_histograms[c] = _enabled[c] ? new int[_rangeMax[c] + 1] : null;
				_min[c] = uint.MaxValue;
				_max[c] = 0;
				_sum[c] = 0;
				_count[c] = 0;
			}
		}

		internal void Add(int grey, int r, int g, int b)
		{
			Add(StatisticsChannel.GREY, grey);
			Add(StatisticsChannel.RED, r);
			Add(StatisticsChannel.GREEN, g);
			Add(StatisticsChannel.BLUE, b);
			if (!_enabled[(int)StatisticsChannel.HUE] && !_enabled[(int)StatisticsChannel.SATURATION] && !_enabled[(int)StatisticsChannel.LIGHTNESS])
				return;
			double rf = r / 255.0, gf = g / 255.0, bf = b / 255.0;
			double max = Math.Max(rf, Math.Max(gf, bf)), min = Math.Min(rf, Math.Min(gf, bf)), d = max - min;
			double l = (max + min) / 2;
			double s = d == 0 ? 0 : d / (1 - Math.Abs(2 * l - 1));
			double h = d == 0 ? 0 : max == rf ? 60 * (((gf - bf) / d) % 6) : max == gf ? 60 * ((bf - rf) / d + 2) : 60 * ((rf - gf) / d + 4);
			if (h < 0)
				h += 360;
			Add(StatisticsChannel.HUE, (int)Math.Min(359, Math.Round(h)));
			Add(StatisticsChannel.SATURATION, (int)Math.Round(s * 100));
			Add(StatisticsChannel.LIGHTNESS, (int)Math.Round(l * 100));
		}

		private void Add(StatisticsChannel channel, int value)
		{
			int c = (int)channel;
			if (!_enabled[c])
				return;
			_histograms[c][value]++;
			_min[c] = Math.Min(_min[c], (uint)value);
			_max[c] = Math.Max(_max[c], (uint)value);
			_sum[c] += value;
			_count[c]++;
		}
	}
}
