using System;
using System.Drawing;
using OpenGLCanvas2DLib;

namespace OpenGLCanvas2DProps.HUDs
{
	/// <summary>
	/// Shows the grey-level histogram (256 bins) of an 8-bit image in the bottom left corner of
	/// the canvas, each bin as a bar scaled to the fullest bin. Nothing is drawn without image
	/// data.
	/// </summary>
	public class HistogramHud : GLScreenOverlayBase
	{
		private const int BinCount = 256;
		private const float HudHeight = 100f;
		private const float Margin = 10f;
		private static readonly Color BarColor = Color.White;
		private static readonly Color BackgroundColor = Color.FromArgb(160, 0, 0, 0);

		private int[] _bins;
		private int _maxBin;

		public HistogramHud(IUserInteractive userInteraction, bool autoRefresh)
			: base(userInteraction, autoRefresh)
		{
		}

		/// <summary>
		/// The image's grey levels, one byte per pixel; null clears the histogram. The bins are
		/// counted at once, so the array may be reused afterwards.
		/// </summary>
		public byte[] ImageData
		{
			set
			{
				if (value == null)
				{
					_bins = null;
				}
				else
				{
					var bins = new int[BinCount];
					foreach (byte level in value)
						bins[level]++;
					_bins = bins;
					_maxBin = 0;
					foreach (int count in bins)
						_maxBin = Math.Max(_maxBin, count);
				}
				AutoRefreshWindow();
			}
		}

		protected override void DoRender()
		{
			if (_bins == null || _maxBin == 0)
				return;

			float left = Margin;
			float bottom = UserInteractive.CanvasSize.Height - Margin;
			RenderService.RenderOrthoQuad(new PointF(left + BinCount * 0.5f, bottom - HudHeight * 0.5f), new SizeF(BinCount, HudHeight), BackgroundColor);
			for (int i = 0; i < BinCount; i++)
			{
				if (_bins[i] == 0)
					continue;
				float height = HudHeight * _bins[i] / _maxBin;
				RenderService.RenderOrthoQuad(new PointF(left + i + 0.5f, bottom - height * 0.5f), new SizeF(1f, height), BarColor);
			}
		}

		protected override void Destroy()
		{
		}
	}
}
