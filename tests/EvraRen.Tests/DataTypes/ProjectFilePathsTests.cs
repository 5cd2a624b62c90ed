using System;
using System.IO;
using EvraRen.Domain.DataTypes;
using NUnit.Framework;

namespace EvraRen.Tests.DataTypes
{
    /// <summary>
    /// The paths of a project, built from its file path. Several are joined with "\", which Mono
    /// reads as a separator with MONO_IOMAP=all (README).
    /// </summary>
    [TestFixture]
    public class ProjectFilePathsTests
    {
        [Test]
        public void DataFolderAndNotesLieBesideTheProjectFile()
        {
            var dir = Path.Combine(Path.GetTempPath(), "EvraRenProjectPaths" + Guid.NewGuid().ToString("N"));
            var paths = new ProjectFilePaths(Path.Combine(dir, "Test." + ProjectFilePaths.ProjectFileExtension));

            Assert.AreEqual("Data_Test", paths.ProjectDataDirName);
            Assert.AreEqual(Path.Combine(dir, "Data_Test"), paths.ProjectDataDirPath);
            Assert.AreEqual(Path.Combine(dir, "Data_Test", "notes.rtf"), paths.NotesRtfFilePath);

            // The camera and calibration folders are joined with "\" and land inside the data folder.
            paths.RecreateDirectoryStructure(2, 1);
            Assert.IsTrue(Directory.Exists(Path.Combine(dir, "Data_Test", "cam1")));
            Assert.IsTrue(Directory.Exists(Path.Combine(dir, "Data_Test", "calibration")));
            File.WriteAllText(paths.GetFrameFilePath(1, 3), string.Empty);
            var images = paths.GetAllImageFilePaths();
            Assert.AreEqual(0, images[0].Length);
            Assert.AreEqual(new[] { Path.Combine(dir, "Data_Test", "cam1", "Frame_000003.bmp") }, images[1]);
            Directory.Delete(dir, true);
        }
    }
}
