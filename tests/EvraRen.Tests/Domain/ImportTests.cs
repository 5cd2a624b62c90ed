using System;
using System.Drawing;
using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.Repository.Import;
using EvraRen.Utilities;
using ManagedIO;
using NUnit.Framework;

namespace EvraRen.Tests.Domain
{
    /// <summary>
    /// Import as 024's ImportFilesOrVideo and 023's measured-data import tool run it: images or a
    /// video become a project through DomainProjectManager's DataImporter; a sensor's CSV column
    /// goes into the frames' measured data through MeasuredDataImporter.
    /// </summary>
    [TestFixture]
    public class ImportTests
    {
        /// <summary>
        /// A frame holds a single image. Only its first Width x Height bytes are compared.
        /// </summary>
        private static byte[] Pixels(JobProject project, int frame)
        {
            using (var frames = project.Storage.FrameStorage.GetFrameData(frame))
                return frames.Single().Value.Data.Take(JobProject.Width * JobProject.Height).ToArray();
        }

        [Test]
        public void ImagesAndAVideoAreImported()
        {
            using (var project = new JobProject(4, 10))
            {
                Assert.AreEqual(4, project.Storage.FrameStorage.Count);
                // At 10 frames per second, frame 3 is at 0.3 s.
                Assert.AreEqual(0.3, project.Storage.FrameStorage.GetMeasuredData(3).FrameRelativeTimeSeconds, 1e-9);
                // Frame 2 is the speckle moved 2 px right.
                var expected = Enumerable.Range(0, JobProject.Width * JobProject.Height).Select(i => JobProject.Speckle(i % JobProject.Width - 2, i / JobProject.Width));
                CollectionAssert.AreEqual(expected, Pixels(project, 2));
                // Closed so the import below builds a new project.
                project.App.ProjectManager.CloseProject();

                // A video of four frames, grey levels 40, 100, 160, 220 with a dark left half.
                var video = Path.Combine(project.Folder, "clip.avi");
                var levels = new[] { 40, 100, 160, 220 };
                using (var writer = new SimpleVideoWriter(video, SimpleVideoWriter.FourCC((sbyte)'x', (sbyte)'v', (sbyte)'i', (sbyte)'d'), 25, new Size(JobProject.Width, JobProject.Height), true))
                    foreach (var level in levels)
                        using (var frame = DataToBitmapConverter.CreateGrayscaleBitmap(JobProject.Width, JobProject.Height))
                        {
                            // The left half is at 10; the right half is at the frame's level.
                            var data = Enumerable.Range(0, JobProject.Width * JobProject.Height).Select(i => (byte)(i % JobProject.Width < JobProject.Width / 2 ? 10 : level)).ToArray();
                            DataToBitmapConverter.CopyDataToBitmap(JobProject.Width, data, frame);
                            writer.Write(frame);
                        }

                // At 25 frames per second, frame 3 is at 3 / 25 = 0.12 s.
                project.Import("clip", video, 25, false);

                var storage = project.Storage;
                Assert.AreEqual(4, storage.FrameStorage.Count);
                Assert.AreEqual(0.12, storage.FrameStorage.GetMeasuredData(3).FrameRelativeTimeSeconds, 1e-9);
                for (var frame = 0; frame < 4; frame++)
                {
                    // Each frame is written as an image into the project's data folder.
                    var path = storage.FrameStorage.GetFullFramePaths(frame).Single();
                    Assert.IsTrue(File.Exists(path), path);
                    StringAssert.StartsWith(storage.FilePaths.ProjectDirPath, Path.GetFullPath(path));
                    var pixels = Pixels(project, frame);
                    // The video codec is lossy, so the grey levels are checked within 6. Column 20
                    // is in the dark half and column 140 in the lit half.
                    Assert.AreEqual(10, pixels[JobProject.Width * 60 + 20], 6);
                    Assert.AreEqual(levels[frame], pixels[JobProject.Width * 60 + 140], 6);
                }
            }
        }

        private static string WriteSensorCsv(string folder)
        {
            // A header, then seven samples of a load 0, 10, ... 60 N; one sample is unreadable.
            var path = Path.Combine(folder, "sensor.csv");
            File.WriteAllLines(path, new[] { "time;load" }.Concat(Enumerable.Range(0, 7).Select(i => i * 0.05 + ";" + (i == 3 ? "n/a" : (i * 10).ToString()))));
            return path;
        }

        private static double?[] Loads(JobProject project)
        {
            return Enumerable.Range(0, project.Storage.FrameStorage.Count)
                .Select(i => project.Storage.GetGraphData(i).GetMeasuredGraphDataUnit(MeasuredQuantityType.TestRigLoadN).DataValue).ToArray();
        }

        [Test]
        public void MeasuredSensorDataIsImportedFromCsv()
        {
            using (var project = new JobProject(4, 10))
            {
                var importer = new MeasuredDataImporter(project.Storage.FrameStorage, MeasuredQuantityType.TestRigLoadN);
                // Column 1 is the load column. XValues are sample indices, not the times.
                importer.LoadCsvFile(WriteSensorCsv(project.Folder), 1, new CsvFormatter { FieldSeparator = CsvFieldSeparator.Semicolon });
                // The unreadable sample becomes NaN rather than being dropped, so later samples
                // keep their index.
                Assert.That(importer.YValues, Is.EqualTo(new[] { 0, 10, 20, double.NaN, 40, 50, 60 }));
                CollectionAssert.AreEqual(new double[] { 0, 1, 2, 3, 4, 5, 6 }, importer.XValues);

                // Frames 0..3 take samples 0..6: frame k the sample 2k.
                importer.ImportData(new MeasuredDataImportParams { MeasuredDataStartIndex = 0, MeasuredDataEndIndex = 3, ImportedDataStartIndex = 0, ImportedDataEndIndex = 6 });
                // The graph data is invalidated so that it rereads the imported values.
                project.Storage.InvalidateMeasuredGraphData();

                // Sample 3, the NaN, falls between frames and is never taken.
                Assert.That(Loads(project), Is.EqualTo(new double?[] { 0, 20, 40, 60 }));

                // The loads are kept with the project.
                project.App.ProjectManager.SaveProjectIfAny();
                project.App.ProjectManager.CloseProject();
                // Reopened from disk, so the loads must have been saved with the project.
                project.App.ProjectManager.OpenProject(project.ProjectPath, project.App.CameraLibrary);
                Assert.That(Loads(project), Is.EqualTo(new double?[] { 0, 20, 40, 60 }));
            }
        }

        [Test]
        public void ShortCsvLineKeepsLaterSamplesOnTheirFrames()
        {
            using (var project = new JobProject(4, 10))
            {
                // The second sample's line lacks the load column.
                var path = Path.Combine(project.Folder, "short.csv");
                // The line "0.05" is kept as a sample with no load, so 20 and 30 stay on frames 2
                // and 3.
                File.WriteAllLines(path, new[] { "time;load", "0;0", "0.05", "0.1;20", "0.15;30" });
                var importer = new MeasuredDataImporter(project.Storage.FrameStorage, MeasuredQuantityType.TestRigLoadN);
                // The default formatter reads these semicolon-separated lines as well.
                importer.LoadCsvFile(path, 1, new CsvFormatter());
                importer.ImportData(new MeasuredDataImportParams { MeasuredDataStartIndex = 0, MeasuredDataEndIndex = 3, ImportedDataStartIndex = 0, ImportedDataEndIndex = 3 });
                project.Storage.InvalidateMeasuredGraphData();

                Assert.That(Loads(project), Is.EqualTo(new double?[] { 0, null, 20, 30 }));
            }
        }

        [Test]
        public void MeasuredDataImportMapsRangesAndRefusesEmptyOnes()
        {
            using (var project = new JobProject(4, 10))
            {
                var importer = new MeasuredDataImporter(project.Storage.FrameStorage, MeasuredQuantityType.TestRigLoadN);
                // Before any file is loaded, every import is refused with this message.
                var ex = Assert.Throws<MeasuredDataImporterException>(() => importer.ImportData(new MeasuredDataImportParams { MeasuredDataEndIndex = 3, ImportedDataEndIndex = 6 }));
                Assert.AreEqual("There is no data to import.", ex.Message);
                importer.LoadCsvFile(WriteSensorCsv(project.Folder), 1, new CsvFormatter());
                // Start not before end: refused, nothing changes.
                Assert.Throws<MeasuredDataImporterException>(() => importer.ImportData(new MeasuredDataImportParams { MeasuredDataStartIndex = 2, MeasuredDataEndIndex = 2, ImportedDataEndIndex = 6 }));
                // A reversed imported range is refused too.
                Assert.Throws<MeasuredDataImporterException>(() => importer.ImportData(new MeasuredDataImportParams { MeasuredDataEndIndex = 3, ImportedDataStartIndex = 6, ImportedDataEndIndex = 1 }));

                // Frames 1..2 take samples 2..3: the unreadable sample 3 gives no value, and the
                // frames outside the range have none either.
                importer.ImportData(new MeasuredDataImportParams { MeasuredDataStartIndex = 1, MeasuredDataEndIndex = 2, ImportedDataStartIndex = 2, ImportedDataEndIndex = 3 });
                project.Storage.InvalidateMeasuredGraphData();

                // Frame 1 takes sample 2 (20). Frame 2 takes sample 3, whose NaN gives null.
                Assert.That(Loads(project), Is.EqualTo(new double?[] { null, 20, null, null }));
            }
        }
    }
}
