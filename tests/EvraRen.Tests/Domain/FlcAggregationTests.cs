using System;
using System.Globalization;
using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.Repository.ProjectAggregation;
using EvraRen.Utilities;
using NUnit.Framework;

namespace EvraRen.Tests.Domain
{
    /// <summary>
    /// The FLC tool's aggregation: each project of a folder is opened, its marked time slice's
    /// major and minor strains are added to ProjectFlcDataAggregator, and the points are written to
    /// CSV.
    /// </summary>
    [TestFixture]
    public class FlcAggregationTests
    {
        [Test]
        public void FlcDataIsAggregatedFromProjects()
        {
            using (var job = new JobProject(0))
            {
                // Two projects stretched along X and narrowed along Y about the image centre, by
                // 1 % and 2 % a frame; the time slice marked at frame 2.
                foreach (var stretch in new[] { 0.01, 0.02 })
                {
                    job.Create("stretch" + (int)(stretch * 100), 3, 10, (n, x, y) =>
                        JobProject.Speckle((x - 80) / (1 + stretch * n) + 80, (y - 60) / (1 - stretch / 2 * n) + 60));
                    job.DrawArea(PrimitiveType.GridArea, new DoublePoint(40, 30), new DoublePoint(120, 30), new DoublePoint(120, 90), new DoublePoint(40, 90));
                    var area = job.Storage.SceneStorages[0].CameraStorages[0].ReferenceData.GetGridArea();
                    CollectionAssert.IsSubsetOf(new[] { GraphDataValueType.StrainE1, GraphDataValueType.StrainE2 }, area.SelectedValueTypes);
                    job.Recompute();
                    job.Storage.TimeSliceMark = 2;
                    job.App.ProjectManager.SaveProjectIfAny();
                    job.App.ProjectManager.CloseProject();
                }
                // A project without a marked time slice adds nothing and is not counted.
                job.Create("unmarked", 1, 10, (n, x, y) => JobProject.Speckle(x, y));
                job.App.ProjectManager.CloseProject();

                var aggregator = new ProjectFlcDataAggregator();
                foreach (var project in Directory.GetFiles(job.Folder, "*.dit").OrderBy(p => p))
                {
                    job.App.ProjectManager.OpenProject(project, job.App.CameraLibrary);
                    aggregator.AddProjectStorage(job.Storage);
                    job.App.ProjectManager.CloseProject();
                }
                var csv = Path.Combine(job.Folder, "flc.csv");
                using (var exporter = new CsvStreamExporter(csv, new CsvFormatter()))
                    aggregator.ExportToCsvFile(exporter);

                Assert.AreEqual(2, aggregator.AggregatedProjectCount);
                var rows = File.ReadAllLines(csv);
                Assert.AreEqual("Project;group;Maximal Strain;Minimal Strain", rows[0]);
                Assert.AreEqual(3, rows.Length, "a point per project: its grid's largest major strain and the minor strain there");
                var points = rows.Skip(1).Select(row => row.Split(';')).ToArray();
                CollectionAssert.AreEqual(new[] { "stretch1", "stretch2" }, points.Select(p => p[0]));
                CollectionAssert.AreEqual(new[] { "0", "1" }, points.Select(p => p[1]));
                for (var i = 0; i < 2; i++)
                {
                    Assert.AreEqual(2 * (i + 1), double.Parse(points[i][2], CultureInfo.InvariantCulture), 0.15, "major strain [%]");
                    Assert.AreEqual(-(i + 1), double.Parse(points[i][3], CultureInfo.InvariantCulture), 0.1, "minor strain [%]");
                }
                // Each project is a group of its own; the groups come sorted by their minor strain.
                CollectionAssert.AreEqual(new[] { "stretch2", "stretch1" }, aggregator.GetGroupedPoints().Select(p => p.Description.ProjectName));
            }
        }
    }
}
