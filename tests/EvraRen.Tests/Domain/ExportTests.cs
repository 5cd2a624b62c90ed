using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.Repository.Export;
using EvraRen.Utilities;
using NUnit.Framework;

namespace EvraRen.Tests.Domain
{
    /// <summary>
    /// Export as 024's UiTestManager runs it: a DataExporter over the open project's storage. The
    /// project: three frames of a speckle moving 1 px right per frame, a grid area drawn on it and
    /// recomputed (the default coordinate system maps 1 px to 1 mm).
    /// </summary>
    [TestFixture]
    public class ExportTests
    {
        /// <summary>
        /// One project serves the whole fixture, so any state a test changes on it must be put
        /// back.
        /// </summary>
        private JobProject _project;
        private string _area;

        [OneTimeSetUp]
        public void SetUp()
        {
            // Three frames. Frame k is at k / 10 s (see the times checked below).
            _project = new JobProject(3, 10);
            _project.DrawArea(PrimitiveType.GridArea, new DoublePoint(40, 30), new DoublePoint(120, 30), new DoublePoint(120, 90), new DoublePoint(40, 90));
            // The grid area is addressed by its name in every export.
            _area = _project.Storage.SceneStorages[0].CameraStorages[0].ReferenceData.GetGridArea().Name;
            _project.Recompute();
        }

        [OneTimeTearDown]
        public void TearDown()
        {
            _project.Dispose();
        }

        private string PathOf(string name)
        {
            return Path.Combine(_project.Folder, name);
        }

        private static List<string[]> ReadCsv(string path, CsvFormatter formatter)
        {
            var rows = new List<string[]>();
            using (var reader = new CsvStreamStringImporter(path, formatter))
                for (var row = reader.ParseLineTrimmed(); row != null; row = reader.ParseLineTrimmed())
                    rows.Add(row);
            return rows;
        }

        [Test]
        public void GraphDataIsExportedToCsv()
        {
            var series = _project.Storage.GetReferenceGraphData().GetAllEnabledGraphDataUnits().Select(u => u.SeriesName)
                .Where(name => name.Trim() == "Frame Relative Time [s]" || name.Trim() == "Area Average Horizontal Displacement [mm]").ToList();
            Assert.AreEqual(2, series.Count);
            var csv = PathOf("graph.csv");
            // The culture is captured to check that the comma separator does not leak into the
            // thread.
            var culture = Thread.CurrentThread.CurrentCulture;

            new DataExporter(_project.Storage).ExportGraphDataToCsv(series, csv, new GraphDataCsvExportParameters { DecimalSeparator = DecimalSeparator.Comma });

            Assert.AreSame(culture, Thread.CurrentThread.CurrentCulture, "the decimal separator is restored");
            var rows = ReadCsv(csv, new CsvFormatter());
            Assert.AreEqual(4, rows.Count, "header and the reference to end frames 0..2");
            var time = Array.IndexOf(rows[0], "Frame Relative Time [s]");
            var shift = Array.IndexOf(rows[0], "Area Average Horizontal Displacement [mm]");
            Assert.That(time, Is.GreaterThanOrEqualTo(0));
            Assert.That(shift, Is.GreaterThanOrEqualTo(0));
            var comma = new NumberFormatInfo { NumberDecimalSeparator = "," };
            for (var frame = 0; frame < 3; frame++)
                Assert.AreEqual(frame * 0.1, double.Parse(rows[frame + 1][time], comma), 1e-9);
            // Row k + 1 is frame k. At 1 px per frame and 1 mm per px, frame 1 has moved 1 mm and
            // frame 2 has moved 2 mm.
            Assert.AreEqual(1, double.Parse(rows[2][shift], comma), 0.02);
            Assert.AreEqual(2, double.Parse(rows[3][shift], comma), 0.02);
        }

        [Test]
        public void AreaIsExportedToCsvStlAndVtk()
        {
            var exporter = new DataExporter(_project.Storage);
            var csv = PathOf("area.csv");
            exporter.ExportAreaToCsv(_area, csv, new AreaDataCsvExportParameters { SourceType = AreaExportSourceType.EntireRange });
            var rows = ReadCsv(csv, new CsvFormatter());
            var x = Array.IndexOf(rows[0], "X [mm]");
            var shift = Array.IndexOf(rows[0], "Horizontal Displacement [mm]");
            // The area 40..120 by 30..90 holds 5 x 4 = 20 grid points.
            Assert.AreEqual(1 + 3 * 20, rows.Count, "a row per grid point (5 x 4) and frame");
            // Skips the header and frames 0 and 1 (1 + 2 · 20 rows), leaving frame 2.
            var last = rows.Skip(41).ToArray();
            Assert.That(last.Select(row => double.Parse(row[shift], CultureInfo.InvariantCulture)), Has.All.EqualTo(2).Within(0.05));
            Assert.AreEqual(double.Parse(rows[1][x], CultureInfo.InvariantCulture) + 2, double.Parse(last[0][x], CultureInfo.InvariantCulture), 0.05);

            // The mesh of frame 2: 20 grid points, 24 triangles, moved 2 mm along X.
            foreach (var binary in new[] { true, false })
            {
                var stl = PathOf(binary ? "binary.stl" : "text.stl");
                exporter.ExportAreaToStl(_area, 2, stl, new AreaDataStlExportParameters { Binary = binary });
                var parser = new StlParser();
                Assert.IsTrue(parser.Read(stl));
                // 4 x 3 grid cells, two triangles each.
                Assert.AreEqual(24, parser.Triangle3dFaces.Count);
                Assert.AreEqual(20, parser.TriangleVertices.Count);
                // The binary file's name is empty; the text file carries the area name.
                Assert.AreEqual(binary ? string.Empty : _area, parser.StlTrimmedName);
            }
            var vtk = PathOf("area.vtk");
            exporter.ExportAreaToVtk(_area, 2, vtk);
            var model = new VtkParser().Parse(vtk);
            Assert.AreEqual(_area, model.Title);
            Assert.AreEqual(20, model.Points.Count);
            // Triangles holds three indices per triangle.
            Assert.AreEqual(24 * 3, model.Triangles.Count);
            // The VTK points follow the same order as the CSV rows.
            Assert.AreEqual(double.Parse(last[0][x], CultureInfo.InvariantCulture), model.Points[0].X, 1e-3);
        }

        [Test]
        public void AreaExportFollowsItsRangeAndRefusesWhatItCannotExport()
        {
            var exporter = new DataExporter(_project.Storage);
            // One file per slice: out_0000.csv ... out_0002.csv, each a header and the 20 points.
            exporter.ExportAreaToCsv(_area, PathOf("out.csv"), new AreaDataCsvExportParameters { SourceType = AreaExportSourceType.EntireRange, OneFilePerSlice = true });
            // With one file per slice, the given name is only a base: the files get a four-digit
            // frame suffix and nothing is written under the name itself.
            Assert.IsFalse(File.Exists(PathOf("out.csv")));
            for (var frame = 0; frame < 3; frame++)
                Assert.AreEqual(21, File.ReadAllLines(PathOf("out_000" + frame + ".csv")).Length);

            // The marked slice: one frame, and none without a mark.
            var marked = new AreaDataCsvExportParameters { SourceType = AreaExportSourceType.MarkedSlice, OneFilePerSlice = true };
            // Without a time slice mark there is nothing to export.
            Assert.Throws<InvalidOperationException>(() => exporter.ExportAreaToCsv(_area, PathOf("marked.csv"), marked));
            _project.Storage.TimeSliceMark = 1;
            try
            {
                exporter.ExportAreaToCsv(_area, PathOf("marked.csv"), marked);
            }
            finally
            {
                // Cleared in finally, because the project is shared with the other tests.
                _project.Storage.TimeSliceMark = null;
            }
            Assert.AreEqual(21, File.ReadAllLines(PathOf("marked.csv")).Length);

            // No such area: nothing is written. A frame outside the project is refused.
            exporter.ExportAreaToCsv("NoSuchArea", PathOf("none.csv"), new AreaDataCsvExportParameters());
            // An unknown area is not an error, but no file is written.
            Assert.IsFalse(File.Exists(PathOf("none.csv")));
            // Frames run 0..2, so 3 and -1 are both out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => exporter.ExportAreaToStl(_area, 3, PathOf("none.stl"), new AreaDataStlExportParameters()));
            Assert.Throws<ArgumentOutOfRangeException>(() => exporter.ExportAreaToVtk(_area, -1, PathOf("none.vtk")));
        }
    }
}
