// Stand-in for OxyPlot.WindowsForms (not served): the PNG exporter, with the members 031 calls. It
// renders the model through the same GDI+ render context as PlotView onto a bitmap of the given
// size, filled with the background first, and writes it as PNG.
using System.Drawing;
using System.IO;

namespace OxyPlot.WindowsForms
{
	public class PngExporter
	{
		public PngExporter()
		{
			Width = 700;
			Height = 400;
			Background = OxyColors.White;
		}

		public int Width { get; set; }

		public int Height { get; set; }

		public OxyColor Background { get; set; }

		public void Export(IPlotModel model, Stream stream)
		{
			using (var bitmap = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
				using (var renderContext = new GraphicsRenderContext { RendersToScreen = false })
				{
					graphics.Clear(GraphicsRenderContext.ToColor(Background));
					renderContext.SetGraphicsTarget(graphics);
					model.Update(true);
					model.Render(renderContext, Width, Height);
				}
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
			}
		}
	}
}
