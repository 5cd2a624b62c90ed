// Lays out the content items of a report: the content column of the pages, paragraphs (wrapped
// at word boundaries, their line breaks kept) and images (bitmaps or PDF pages, centred).
using System;
using System.Collections.Generic;
using System.Text;
using ReportGenerator.PageFormatters;
using ReportGenerator.ReportDefinition.ReportItems;
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace ReportGenerator.ContentFormatters
{
	/// <summary>
	/// The column between the page margins that content flows down, page after page.
	/// </summary>
	internal class ContentColumn
	{
		internal const double PointsPerCm = 72 / 2.54;

		private readonly PdfDocument _document;

		public ContentColumn(PdfDocument document, PageProperties pageProperties, ReportTemplate style)
		{
			_document = document;
			Style = style;
			TextFont = style.CreateTextFont();
			NewPage();
			Left = pageProperties.Margin.LeftCm * PointsPerCm;
			Width = Graphics.PageSize.Width - Left - pageProperties.Margin.RightCm * PointsPerCm;
			Top = pageProperties.Margin.TopCm * PointsPerCm;
			Bottom = Graphics.PageSize.Height - pageProperties.Margin.BottomCm * PointsPerCm;
			Y = Top;
		}

		public ReportTemplate Style { get; }

		public XFont TextFont { get; }

		public XGraphics Graphics { get; private set; }

		public double Left { get; }

		public double Width { get; }

		public double Top { get; }

		public double Bottom { get; }

		/// <summary>
		/// Where the next item starts on the current page.
		/// </summary>
		public double Y { get; set; }

		/// <summary>
		/// Goes on to a new page unless <paramref name="height"/> fits below Y (or the page is
		/// still empty).
		/// </summary>
		public void MakeRoom(double height)
		{
			if (Y + height > Bottom && Y > Top)
			{
				NewPage();
				Y = Top;
			}
		}

		public void Close()
		{
			Graphics.Dispose();
		}

		private void NewPage()
		{
			Graphics?.Dispose();
			PdfPage page = _document.AddPage();
			page.Size = PageSize.A4;
			page.Orientation = PageOrientation.Portrait;
			Graphics = XGraphics.FromPdfPage(page);
		}
	}

	internal static class ParagraphFormatter
	{
		public static void Write(ContentColumn column, string text)
		{
			double lineHeight = column.TextFont.GetHeight();
			foreach (string line in WrapLines(column.Graphics, text, column.TextFont, column.Width))
			{
				column.MakeRoom(lineHeight);
				column.Graphics.DrawString(line, column.TextFont, XBrushes.Black, new XRect(column.Left, column.Y, column.Width, lineHeight), XStringFormats.TopLeft);
				column.Y += lineHeight;
			}
			column.Y += column.Style.ItemSpacingCm * ContentColumn.PointsPerCm;
		}

		/// <summary>
		/// Breaks the text into lines no wider than <paramref name="width"/>: at its own line
		/// breaks, then between words, and inside a word only where the word alone is too wide.
		/// </summary>
		internal static IEnumerable<string> WrapLines(XGraphics graphics, string text, XFont font, double width)
		{
			foreach (string paragraphLine in text.Replace("\r\n", "\n").Split('\n'))
			{
				var line = new StringBuilder();
				foreach (string word in paragraphLine.Split(' '))
				{
					string candidate = line.Length == 0 ? word : line + " " + word;
					if (graphics.MeasureString(candidate, font).Width <= width)
					{
						line.Clear().Append(candidate);
						continue;
					}
					if (line.Length > 0)
					{
						yield return line.ToString();
						line.Clear();
					}
					foreach (char c in word)
					{
						if (line.Length > 0 && graphics.MeasureString(line.ToString() + c, font).Width > width)
						{
							yield return line.ToString();
							line.Clear();
						}
						line.Append(c);
					}
				}
				yield return line.ToString();
			}
		}
	}

	internal static class ImageFormatter
	{
		/// <summary>
		/// Draws the image centred in the column, with its caption below; returns the image, which
		/// must stay open until the document is saved.
		/// </summary>
		public static XImage Write(ContentColumn column, ReportImage item)
		{
			XImage image = XImage.FromFile(item.ImagePath);
			double aspect = image.PointHeight / image.PointWidth;
			double width = item.WidthCm.HasValue ? item.WidthCm.Value * ContentColumn.PointsPerCm
				: item.HeightCm.HasValue ? item.HeightCm.Value * ContentColumn.PointsPerCm / aspect
				: image.PointWidth;
			width = Math.Min(width, column.Width);
			double height = width * aspect;

			bool hasCaption = !string.IsNullOrEmpty(item.Caption);
			double captionHeight = hasCaption ? column.TextFont.GetHeight() : 0;
			double pageHeight = column.Bottom - column.Top;
			if (height + captionHeight > pageHeight)
			{
				height = pageHeight - captionHeight;
				width = height / aspect;
			}

			column.MakeRoom(height + captionHeight);
			column.Graphics.DrawImage(image, column.Left + (column.Width - width) / 2, column.Y, width, height);
			column.Y += height;
			if (hasCaption)
			{
				column.Graphics.DrawString(item.Caption, column.TextFont, XBrushes.Black, new XRect(column.Left, column.Y, column.Width, captionHeight), XStringFormats.TopCenter);
				column.Y += captionHeight;
			}
			column.Y += column.Style.ItemSpacingCm * ContentColumn.PointsPerCm;
			return image;
		}
	}
}
