// The report definition that a caller fills in: the document (page, header, footer, content),
// its content items and its styles. ReportRenderer turns it into a PDF.
using System.Collections.Generic;
using ReportGenerator.PageFormatters;
using ReportGenerator.ReportDefinition;
using ReportGenerator.Style;

namespace ReportGenerator.InterfaceLib
{
	/// <summary>
	/// A whole report: page format, header, footer and the content in its order.
	/// </summary>
	public interface IReportDocumentDefinition
	{
		PageProperties PageProperties { get; }

		ReportHeaderFooter Header { get; }

		ReportHeaderFooter Footer { get; }

		IList<IReportContentItem> ContentItems { get; }
	}

	/// <summary>
	/// One item of a report's content (a paragraph or an image), laid out below the one before.
	/// </summary>
	public interface IReportContentItem
	{
	}
}

namespace ReportGenerator.Style
{
	/// <summary>
	/// Style choices of one report beyond its template; a report made with the defaults takes the
	/// template's fonts as they are.
	/// </summary>
	public class ReportStylePreferences
	{
	}

	/// <summary>
	/// Where an image stands across its band: the header or footer band (Center) or the content
	/// column (Middle).
	/// </summary>
	public enum ElementAlignment
	{
		Center,
		Middle
	}

	public enum ParagraphAlignment
	{
		Left
	}
}

namespace ReportGenerator.PageFormatters
{
	public enum PageFormatType
	{
		A4Portrait
	}

	/// <summary>
	/// Page margins in centimetres. The header and the footer stand in the top and bottom margins.
	/// </summary>
	public class PageMargin
	{
		public PageMargin(double leftCm, double topCm, double rightCm, double bottomCm)
		{
			LeftCm = leftCm;
			TopCm = topCm;
			RightCm = rightCm;
			BottomCm = bottomCm;
		}

		public double LeftCm { get; }

		public double TopCm { get; }

		public double RightCm { get; }

		public double BottomCm { get; }
	}

	public class PageProperties
	{
		/// <summary>The pages are A4 portrait, the only format there is.</summary>
		public PageProperties(PageFormatType format, PageMargin margin)
		{
			Margin = margin;
		}

		public PageMargin Margin { get; }
	}
}

namespace ReportGenerator.ReportDefinition
{
	/// <summary>
	/// The document information of the PDF.
	/// </summary>
	public class ReportInfo
	{
		public string Author { get; set; }
	}

	/// <summary>
	/// The header or the footer of every page: an image and/or the page counter ("page of pages").
	/// </summary>
	public class ReportHeaderFooter
	{
		public string ImagePath { get; set; }

		public double ImageHeightCm { get; set; }

		public ElementAlignment ImageAlignment { get; set; }

		public bool ShowPageCounter { get; set; }
	}
}

namespace ReportGenerator.ReportDefinition.ReportItems
{
	using ReportGenerator.InterfaceLib;

	/// <summary>
	/// A paragraph of text, wrapped to the content column; its line breaks are kept. It is left
	/// aligned, the only alignment there is.
	/// </summary>
	public class ReportParagraph : IReportContentItem
	{
		public ReportParagraph(string text, ParagraphAlignment alignment)
		{
			Text = text;
		}

		public string Text { get; }
	}

	/// <summary>
	/// An image file (bitmap or PDF page) with an optional caption below it. It is drawn at the
	/// given height or width in centimetres (keeping its aspect), at its own size when neither is
	/// given, and never wider than the content column nor higher than a page's.
	/// </summary>
	public class ReportImage : IReportContentItem
	{
		public ReportImage(string imagePath, string caption, double? heightCm, double? widthCm)
		{
			ImagePath = imagePath;
			Caption = caption;
			HeightCm = heightCm;
			WidthCm = widthCm;
		}

		public string ImagePath { get; }

		public string Caption { get; }

		public double? HeightCm { get; }

		public double? WidthCm { get; }

		public ElementAlignment Alignment { get; set; }
	}
}
