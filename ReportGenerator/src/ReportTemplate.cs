// The report template: the fonts of the text and of the page counter, the counter's format and
// the space between content items, read from the template's XML (see ReportTemplate.xml).
using System.IO;
using System.Xml.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace ReportGenerator.ContentFormatters
{
	internal class ReportTemplate
	{
		public string FontFamily { get; private set; }

		public double FontSizePt { get; private set; }

		public double PageCounterFontSizePt { get; private set; }

		/// <summary>
		/// {0} is the page number, {1} the number of pages.
		/// </summary>
		public string PageCounterFormat { get; private set; }

		public double ItemSpacingCm { get; private set; }

		internal static ReportTemplate Read(byte[] template)
		{
			XElement root;
			using (var stream = new MemoryStream(template))
				root = XDocument.Load(stream).Root;
			if (root == null || root.Name != "ReportTemplate")
				throw new InvalidDataException("Not a report template.");
			// A missing element makes its cast (or later its use) throw.
			return new ReportTemplate
			{
				FontFamily = (string) root.Element("FontFamily"),
				FontSizePt = (double) root.Element("FontSizePt"),
				PageCounterFontSizePt = (double) root.Element("PageCounterFontSizePt"),
				PageCounterFormat = (string) root.Element("PageCounterFormat"),
				ItemSpacingCm = (double) root.Element("ItemSpacingCm")
			};
		}

		internal XFont CreateTextFont()
		{
			return new XFont(FontFamily, FontSizePt, XFontStyle.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
		}

		internal XFont CreatePageCounterFont()
		{
			return new XFont(FontFamily, PageCounterFontSizePt, XFontStyle.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
		}
	}
}
