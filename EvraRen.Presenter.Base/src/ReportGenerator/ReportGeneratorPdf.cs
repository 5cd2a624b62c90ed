/*
 * Builds a PDF report from optional project notes followed by snapshot images taken from chart and
 * canvas providers. GenerateReport gathers a notes paragraph and a list of image file paths, then
 * turns each path into an image item. It wraps these items in an EvraRenReportDefinition, which
 * fixes the page format, margins, header image and a page-counting footer. ReportRenderer saves
 * the report with the current product name as author, and the image files are deleted afterwards.
 */
using System.Collections.Generic;
using System.IO;
using log4net;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.Presenter.Base.Properties;
using ReportGenerator.ContentFormatters;
using ReportGenerator.InterfaceLib;
using ReportGenerator.PageFormatters;
using ReportGenerator.ReportDefinition;
using ReportGenerator.ReportDefinition.ReportItems;
using ReportGenerator.Style;
using EvraRen.LicenseManager;

namespace EvraRen.Presenter.Base.ReportGenerator
{
    /// <summary>
    /// Report layout shared by every generated report: A4 portrait pages, a centred header image
    /// and a footer with a page counter, with only the header image path and the content items
    /// varying per call.
    /// </summary>
    public class EvraRenReportDefinition : IReportDocumentDefinition
    {
        public EvraRenReportDefinition(string headerImagePath, IList<IReportContentItem> contentItems)
        {
            StylePreferences = new ReportStylePreferences();

            PageProperties = new PageProperties(PageFormatType.A4Portrait, new PageMargin(3.5, 2.5, 2.5, 3.5));

            // The header image is 1.4 cm high, and its path is passed through exactly as the
            // caller gave it.
            Header = new ReportHeaderFooter
            {
                ImageAlignment = ElementAlignment.Center,
                ImageHeightCm = 1.4,
                ImagePath = headerImagePath
            };

            Footer = new ReportHeaderFooter
            {
                ShowPageCounter = true,
            };

            // Stores the caller's list reference, so items added to that list later would also
            // appear in the definition.
            ContentItems = contentItems;
        }

        public ReportStylePreferences StylePreferences { get; private set; }

        public PageProperties PageProperties { get; private set; }

        public ReportHeaderFooter Header { get; private set; }

        public ReportHeaderFooter Footer { get; private set; }

        public IList<IReportContentItem> ContentItems { get; private set; }
    }

    /// <summary>
    /// Provides methods to generate pdf report using ReportGenerator library.
    /// </summary>
    public static class ReportGeneratorPdf
    {
        /// <summary>
        /// Generates pdf report.
        /// </summary>
        /// <param name="pdfFilePath">File location of generated pdf report.</param>
        /// <param name="headerImagePath">Path to the image to be used in report header.</param>
        /// <param name="projectNotes">Project notes.</param>
        /// <param name="chartImageProviders">Classes that provide chart snapshots. Use IDisplayedChartImageProvider.AcquireDisplayedImage() to acquire images for the report.</param>
        /// <param name="canvasImageProviders">Classes that provide canvas snapshots. Use IDisplayedCanvasImageProvider.AcquireDisplayedImage(true) to acquire images for the report.</param>
        public static void GenerateReport(string pdfFilePath, string headerImagePath, string projectNotes, IReadOnlyCollection<IDisplayedChartImageProvider> chartImageProviders, IReadOnlyCollection<IDisplayedCanvasImageProvider> canvasImageProviders)
        {
            List<IReportContentItem> reportContentItems = new List<IReportContentItem>();
            List<string> imagesFilePaths = new List<string>();

            // Notes made only of whitespace are dropped; otherwise they become the first content
            // item, ahead of all images.
            if (!string.IsNullOrWhiteSpace(projectNotes))
            {
                reportContentItems.Add(new ReportParagraph(projectNotes, ParagraphAlignment.Left));
            }

            // Chart providers already return a file path, so their images are used as they are and
            // are deleted along with the canvas images.
            foreach (IDisplayedChartImageProvider chartImageProvider in chartImageProviders)
            {
                string imageFilePath = chartImageProvider.AcquireDisplayedImage();
                imagesFilePaths.Add(imageFilePath);
            }

            foreach (IDisplayedCanvasImageProvider canvasImageProvider in canvasImageProviders)
            {
                // Canvas providers return a Bitmap rather than a file, so it is saved under a
                // temp-derived name with a bmp extension.
                string imageFilePath = Path.GetTempFileName();
                imageFilePath = Path.ChangeExtension(imageFilePath, "bmp");

                using (System.Drawing.Bitmap image = canvasImageProvider.AcquireDisplayedImage(true))
                {
                    // A null snapshot is skipped before its path is recorded, so no image item or
                    // file deletion is attempted for it.
                    if (image == null) { continue; }
                    image.Save(imageFilePath);
                }

                imagesFilePaths.Add(imageFilePath);
            }

            // Images appear in collection order: every chart image first, then every canvas image,
            // each with the same fixed size argument and middle alignment.
            foreach (string imageFilePath in imagesFilePaths)
            {
                reportContentItems.Add(new ReportImage(imageFilePath, string.Empty, null, 17) { Alignment = ElementAlignment.Middle });
            }

            // The report author comes from the product name of the currently registered mapper.
            var mapper = RegistrationManager.Instance.CurrentMapper;
            EvraRenReportDefinition reportDefinition = new EvraRenReportDefinition(headerImagePath, reportContentItems);
            ReportRenderer reportRenderer = new ReportRenderer(new ReportInfo{ Author = mapper.ProductName }, reportDefinition);
            // The temporary images are deleted only after this call returns, because the renderer
            // reads them while saving.
            reportRenderer.SaveToFile(pdfFilePath, Resources.ReportTemplate);

            // Delete all temporary image files
            imagesFilePaths.ForEach(File.Delete);
        }
    }
}
