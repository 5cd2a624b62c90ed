// Renders a report definition to a PDF with PdfSharpCore: the content items flow down the content
// column of A4 pages (a new page when the next line or image does not fit), then each page gets
// its header and footer (image and/or "page of pages" counter) in its top and bottom margins. The
// template gives the fonts.
using System;
using System.Collections.Generic;
using ReportGenerator.InterfaceLib;
using ReportGenerator.PageFormatters;
using ReportGenerator.ReportDefinition;
using ReportGenerator.ReportDefinition.ReportItems;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace ReportGenerator.ContentFormatters
{
	public class ReportRenderer
	{
		private readonly ReportInfo _info;
		private readonly IReportDocumentDefinition _definition;

		public ReportRenderer(ReportInfo info, IReportDocumentDefinition definition)
		{
			_info = info;
			_definition = definition;
		}

		/// <summary>
		/// Writes the report as a PDF file. The image files must exist until this returns.
		/// </summary>
		public void SaveToFile(string filePath, byte[] template)
		{
			ReportTemplate style = ReportTemplate.Read(template);
			var images = new List<XImage>();
			try
			{
				using (var document = new PdfDocument())
				{
					document.Info.Author = _info.Author ?? string.Empty;
					var column = new ContentColumn(document, _definition.PageProperties, style);
					foreach (IReportContentItem item in _definition.ContentItems)
					{
						if (item is ReportParagraph paragraph)
							ParagraphFormatter.Write(column, paragraph.Text);
						else if (item is ReportImage image)
							images.Add(ImageFormatter.Write(column, image));
						else
							throw new NotSupportedException("Unknown report item " + item.GetType().Name);
					}
					column.Close();

					var headerFooter = new HeaderFooterFormatter(_definition.PageProperties, style);
					for (int i = 0; i < document.PageCount; i++)
					{
						using (XGraphics graphics = XGraphics.FromPdfPage(document.Pages[i], XGraphicsPdfPageOptions.Append))
						{
							headerFooter.WriteHeader(graphics, _definition.Header, i + 1, document.PageCount, images);
							headerFooter.WriteFooter(graphics, _definition.Footer, i + 1, document.PageCount, images);
						}
					}
					document.Save(filePath);
				}
			}
			finally
			{
				images.ForEach(i => i.Dispose());
			}
		}
	}
}
