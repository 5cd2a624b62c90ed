// Draws the header and the footer of a page in its top and bottom margins: the image (at its
// height, centred between the side margins) above the page counter, the pair centred in the
// margin's height.
using System.Collections.Generic;
using ReportGenerator.ContentFormatters;
using ReportGenerator.ReportDefinition;
using PdfSharpCore.Drawing;

namespace ReportGenerator.PageFormatters
{
	internal class HeaderFooterFormatter
	{
		private readonly PageProperties _pageProperties;
		private readonly ReportTemplate _style;
		private readonly XFont _counterFont;

		public HeaderFooterFormatter(PageProperties pageProperties, ReportTemplate style)
		{
			_pageProperties = pageProperties;
			_style = style;
			_counterFont = style.CreatePageCounterFont();
		}

		public void WriteHeader(XGraphics graphics, ReportHeaderFooter header, int page, int pageCount, List<XImage> images)
		{
			Write(graphics, header, 0, _pageProperties.Margin.TopCm * ContentColumn.PointsPerCm, page, pageCount, images);
		}

		public void WriteFooter(XGraphics graphics, ReportHeaderFooter footer, int page, int pageCount, List<XImage> images)
		{
			double height = _pageProperties.Margin.BottomCm * ContentColumn.PointsPerCm;
			Write(graphics, footer, graphics.PageSize.Height - height, height, page, pageCount, images);
		}

		private void Write(XGraphics graphics, ReportHeaderFooter band, double top, double height, int page, int pageCount, List<XImage> images)
		{
			if (band == null)
				return;
			double left = _pageProperties.Margin.LeftCm * ContentColumn.PointsPerCm;
			double width = graphics.PageSize.Width - left - _pageProperties.Margin.RightCm * ContentColumn.PointsPerCm;
			bool hasImage = !string.IsNullOrEmpty(band.ImagePath);
			double imageHeight = hasImage ? band.ImageHeightCm * ContentColumn.PointsPerCm : 0;
			double counterHeight = band.ShowPageCounter ? _counterFont.GetHeight() : 0;
			double y = top + (height - imageHeight - counterHeight) / 2;

			if (hasImage)
			{
				XImage image = XImage.FromFile(band.ImagePath);
				images.Add(image);
				double imageWidth = imageHeight * image.PointWidth / image.PointHeight;
				graphics.DrawImage(image, left + (width - imageWidth) / 2, y, imageWidth, imageHeight);
				y += imageHeight;
			}
			if (band.ShowPageCounter)
			{
				string counter = string.Format(_style.PageCounterFormat, page, pageCount);
				graphics.DrawString(counter, _counterFont, XBrushes.Black, new XRect(left, y, width, counterHeight), XStringFormats.TopCenter);
			}
		}
	}
}
