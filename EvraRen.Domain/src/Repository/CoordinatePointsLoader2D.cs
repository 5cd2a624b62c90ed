/*
 * Reads and writes a CSV of 2D points, where each point has a pixel position, a mm position and a
 * tag, plus an optional origin row. LoadCsvFile fills the three parallel arrays and
 * OriginPosition. SaveCsvFile writes them back with a header row and appends the origin row at the
 * end. The loader skips the first row and reads the origin values from columns 2 and 4, which is
 * how SaveCsvFile lays them out. So a file saved by this class can be loaded again. The three
 * arrays are matched by index: entry i of each describes the same point.
 */
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities;
using System.Collections.Generic;

namespace EvraRen.Domain.Repository
{
    /// <summary>
    /// Class for exported loading of coordinate points (single file)
    /// </summary>
    public class CoordinatePointsLoader2D
    {
        /// <summary>
        /// The first-column marker that tells the origin row apart from point rows, both when
        /// saving and when loading.
        /// </summary>
        private const string OriginStr = "Origin:";
        /// <summary> 2D Points with pixel positions </summary>
        public DoublePoint[] PointCoordinatesPx { get; set; }
        /// <summary> 2D Points with mm positions </summary>
        public DoublePoint[] PointCoordinatesMm { get; set; }
        /// <summary> Descriptive tags for the points </summary>
        public string[] PointTags { get; set; }
        /// <summary> Loaded origin position </summary>
        public DoublePoint OriginPosition { get; set; }

        /// <summary>
        /// Loads the points from a CSV file.
        /// </summary>
        /// <param name="inputCsvFilename">The filename with the points.</param>
        public void LoadCsvFile(string inputCsvFilename)
        {
            // The three lists grow together, one entry each per accepted row, so index i refers to
            // the same point in all of them.
            List<DoublePoint> coordsPx = new List<DoublePoint>();
            List<DoublePoint> coordsMm = new List<DoublePoint>();
            List<string> tags = new List<string>();
            using (var cvsImporter = new CsvStreamStringImporter(inputCsvFilename, new CsvFormatter()))
            {
                int cntRows = 0;
                string[] row;
                while ((row = cvsImporter.ParseLineTrimmed()) != null)
                {
                    cntRows++;
                    // The first row is the header written by SaveCsvFile ("X [px]", "Y [px]",
                    // ...), so it is skipped without being parsed.
                    if (cntRows == 1) continue;
                    if (row.Length >= 4)
                    {
                        if (row[0] == OriginStr)
                        {
                            // The origin row has the layout "Origin:", "X [mm]", x, "Y [mm]", y,
                            // so the values sit in columns 2 and 4 and the label columns are
                            // ignored.
                            var point = new DoublePoint(
                                row[2].ConvertToNullable<double>(), row[4].ConvertToNullable<double>());
                            // An origin row that does not parse leaves OriginPosition unchanged;
                            // if several valid origin rows exist, the last one wins.
                            if (point.IsValid)
                                OriginPosition = point;
                        }
                        else
                        {
                            var pointPx = new DoublePoint(
                                row[0].ConvertToNullable<double>(), row[1].ConvertToNullable<double>());
                            var pointMm = new DoublePoint(
                                row[2].ConvertToNullable<double>(), row[3].ConvertToNullable<double>());
                            // A row is kept when at least one of its two positions parses. The
                            // invalid partner is still added, so the arrays stay aligned; for
                            // example, a row with empty pixel cells but mm cells "1.5", "2" gives
                            // an invalid pixel point and a valid mm point at the same index.
                            if (pointPx.IsValid || pointMm.IsValid)
                            {
                                coordsPx.Add(pointPx);
                                coordsMm.Add(pointMm);
                                // The tag column is optional, so rows with only four cells get an
                                // empty tag.
                                tags.Add(row.Length >= 5 ? row[4] : string.Empty);
                            }
                        }
                    }
                }

                if (coordsPx.Count != coordsMm.Count)
                {
                    throw new System.NotSupportedException("Number of pixel coordinates must be the same as the number of mm coordinates.");
                }
            }

            // The arrays are replaced only after the whole file has been read, whereas
            // OriginPosition was already updated while parsing.
            PointCoordinatesPx = coordsPx.ToArray();
            PointCoordinatesMm = coordsMm.ToArray();
            PointTags = tags.ToArray();
        }

        /// <summary>
        /// Stores the points to a CSV file.
        /// </summary>
        /// <param name="outputCsvFilename">The filename.</param>
        /// <exception cref="System.InvalidOperationException">PointCoordinatesPx cannot be null!;PointCoordinatesMm cannot be null!</exception>
        /// <exception cref="System.ArgumentException">The length of PointCoordinatesPx and PointCoordinatesMm must be the same.</exception>
        public void SaveCsvFile(string outputCsvFilename)
        {
            // Both coordinate arrays are required; PointTags may be null or shorter, and missing
            // tags are written as empty cells.
            if (PointCoordinatesPx == null)
            {
                throw new System.InvalidOperationException("PointCoordinatesPx cannot be null!");
            }
            if (PointCoordinatesMm == null)
            {
                throw new System.InvalidOperationException("PointCoordinatesMm cannot be null!");
            }

            if (PointCoordinatesPx.Length != PointCoordinatesMm.Length)
            {
                throw new System.ArgumentException("The length of PointCoordinatesPx and PointCoordinatesMm must be the same.");
            }

            using (var cvsExporter = new CsvStreamExporter(outputCsvFilename, new CsvFormatter()))
            {
                string[] headers = { "X [px]", "Y [px]", "X [mm]", "Y [mm]", "Tag" };
                cvsExporter.Export(headers, true);
                for (int i = 0; i < PointCoordinatesPx.Length; i++)
                {
                    var pointInPx = PointCoordinatesPx[i];
                    var pointInMm = PointCoordinatesMm[i];
                    var pointTag = PointTags != null && i < PointTags.Length ? PointTags[i] ?? string.Empty : string.Empty;
                    // An invalid point is written as two empty cells rather than numbers, which
                    // mirrors the loader accepting rows where only one of the two positions is
                    // valid.
                    var stringXpx = pointInPx.IsValid ? pointInPx.X.ToStringWithPoint() : string.Empty;
                    var stringYpx = pointInPx.IsValid ? pointInPx.Y.ToStringWithPoint() : string.Empty;
                    var stringXmm = pointInMm.IsValid ? pointInMm.X.ToStringWithPoint() : string.Empty;
                    var stringYmm = pointInMm.IsValid ? pointInMm.Y.ToStringWithPoint() : string.Empty;
                    cvsExporter.Export(new[] { stringXpx, stringYpx, stringXmm, stringYmm, pointTag }, true);
                }
                // The origin row is appended after all point rows, and only when the origin is
                // valid.
                if (OriginPosition.IsValid)
                    cvsExporter.Export(new[] { OriginStr, "X [mm]", OriginPosition.X.ToStringWithPoint(), "Y [mm]", OriginPosition.Y.ToStringWithPoint() }, true);
            }
        }
    }
}
