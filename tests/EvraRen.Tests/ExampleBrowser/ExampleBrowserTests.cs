namespace EvraRen.Tests.ExampleBrowser
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Threading;
    using EvraRen.Domain.DataTypes;
    using EvraRen.Domain.DataTypes.Settings;
    using EvraRen.ExampleBrowser;
    using EvraRen.LicenseManager;
    using EvraRen.Tests.Utilities;
    using EvraRen.Utilities;
    using NUnit.Framework;

    /// <summary>
    /// Help > Examples against a web server on 127.0.0.1 that serves a made examples tree, driven
    /// the way 011's ExamplesBrowser dialog drives the aggregator: the root URL and the local
    /// folder come from ExamplesSettings, an example is downloaded into the local folder plus the
    /// category's relative path, and the downloaded image archive is unpacked and removed.
    /// </summary>
    [TestFixture]
    public class ExampleBrowserTests
    {
        /// <summary>
        /// Only projects named for major version 7 are listed or downloaded, so Intro_v6 stays out.
        /// </summary>
        private const int VersionMajor = 7;
        /// <summary>
        /// Fixed UTC times that differ per file, so a downloaded file's write time can be compared
        /// exactly with the served file's.
        /// </summary>
        private static readonly DateTime ProjectTime = new DateTime(2024, 3, 5, 10, 12, 0, DateTimeKind.Utc);
        private static readonly DateTime NotesTime = new DateTime(2024, 3, 4, 9, 30, 0, DateTimeKind.Utc);
        private static readonly DateTime FrameTime = new DateTime(2024, 2, 1, 8, 0, 0, DateTimeKind.Utc);
        private const string Notes = @"{\rtf1\ansi Tensile test of a dog bone.\par}";

        private string _dir;
        private string _served;
        private AutoindexServer _server;
        private AppFilePaths _filePaths;
        private ExamplesSettings _settings;

        [OneTimeSetUp]
        public void CreateRegistrationManager()
        {
            RegistrationManager.CreateInstance(new Version(VersionMajor, 0));
            _filePaths = new AppFilePaths(RegistrationManager.Instance.CurrentMapper);
        }

        [OneTimeTearDown]
        public void DisposeRegistrationManager()
        {
            RegistrationManager.DisposeInstance();
        }

        /// <summary>
        /// examples/Basics holds Intro_v7 (with Data_Intro_v7/notes.rtf, Data_Intro_v7/cam0/ and the
        /// category's image_data.zip) and Intro_v6 of an older version; examples/Advanced holds
        /// Strain_v7 without notes; examples/Empty holds no project.
        /// </summary>
        [SetUp]
        public void ServeExamples()
        {
            // A unique temporary folder per test keeps served and local trees from leaking between
            // tests.
            _dir = Path.Combine(Path.GetTempPath(), "EvraRenExamples_" + Guid.NewGuid().ToString("N"));
            _served = Path.Combine(_dir, "served", "examples");
            var basics = Path.Combine(_served, "Basics");
            Directory.CreateDirectory(Path.Combine(basics, "Data_Intro_v7", "cam0"));
            Directory.CreateDirectory(Path.Combine(_served, "Advanced"));
            Directory.CreateDirectory(Path.Combine(_served, "Empty"));
            Write(Path.Combine(basics, "Intro_v7.mpr"), "intro project", ProjectTime);
            Write(Path.Combine(basics, "Intro_v6.mpr"), "old project", ProjectTime);
            Write(Path.Combine(basics, "Data_Intro_v7", "notes.rtf"), Notes, NotesTime);
            Write(Path.Combine(basics, "Data_Intro_v7", "cam0", "Frame_000001.bmp"), "frame", FrameTime);
            // The archive's one entry lies under image_data/, which is the folder unpacking
            // creates.
            using (var zip = ZipFile.Open(Path.Combine(basics, "image_data.zip"), ZipArchiveMode.Create))
            using (var entry = new StreamWriter(zip.CreateEntry("image_data/000001.png").Open()))
                entry.Write("image");
            Write(Path.Combine(_served, "Advanced", "Strain_v7.mpr"), "strain project", ProjectTime);

            var local = Path.Combine(_dir, "local");
            Directory.CreateDirectory(local);
            // The server is rooted at "served", so the "examples/" URL maps to _served.
            _server = new AutoindexServer(Path.Combine(_dir, "served"));
            // The trailing slash keeps "examples/" as the base that later relative addresses
            // resolve against.
            _settings = new ExamplesSettings { Url = new Uri(_server.RootUri, "examples/").AbsoluteUri, ExamplesLocalPath = local };
        }

        [TearDown]
        public void StopServer()
        {
            _server.Dispose();
            Directory.Delete(_dir, true);
        }

        [Test]
        public void CategoryTreeIsBuiltFromTheServersListings()
        {
            using (var browser = Open())
            {
                Assert.IsTrue(browser.CheckRemoteBrowserReadyState());
                var categories = browser.RootExampleCategory.Subcategories;
                // A folder without any project of this version is not listed as a category.
                CollectionAssert.AreEquivalent(new[] { "Advanced", "Basics" }, categories.Select(c => c.Name), "Empty holds no project.");
                var basics = categories.Single(c => c.Name == "Basics");
                // Category paths end in a backslash, and that form is what the browser calls take.
                Assert.AreEqual("Basics\\", basics.RelativePath);
                CollectionAssert.AreEqual(new[] { "Intro_v7.mpr" }, basics.ProjectFileNamesExt, "only this version's projects");
                Assert.AreEqual("Intro", basics.GetExampleName(0));
                // Compared in UTC so the local time zone does not matter.
                Assert.AreEqual(ProjectTime, basics.GetExampleCTime("Intro_v7.mpr").ToUniversalTime());
                Assert.IsTrue(browser.CheckIfExampleExists("Advanced\\", "Strain_v7.mpr"));
                Assert.IsFalse(browser.IsExampleDownloaded("Basics\\", "Intro_v7.mpr"));
            }
        }

        [Test]
        public void ExampleDownloadsWithItsFilesAndTheServersTimes()
        {
            using (var browser = Open())
            {
                var finished = Download(browser, "Basics", "Intro_v7.mpr");

                Assert.IsFalse(finished.Cancelled);
                var basics = Path.Combine(_settings.ExamplesLocalPath, "Basics");
                AssertDownloaded(Path.Combine(basics, "Intro_v7.mpr"), ProjectTime);
                AssertDownloaded(Path.Combine(basics, "Data_Intro_v7", "notes.rtf"), NotesTime);
                AssertDownloaded(Path.Combine(basics, "Data_Intro_v7", "cam0", "Frame_000001.bmp"), FrameTime);
                // The image archive takes the example's time.
                AssertDownloaded(Path.Combine(basics, "image_data.zip"), ProjectTime);
                // The other version's project in the same category is not downloaded.
                Assert.IsFalse(File.Exists(Path.Combine(basics, "Intro_v6.mpr")));
            }
        }

        [Test]
        public void NotesAreReadFromTheServerThenFromTheDownloadedCopy()
        {
            using (var browser = Open())
            {
                Assert.AreEqual(Notes, browser.GetRtfDescription("Basics\\", "Intro_v7.mpr"));
                Assert.AreEqual(string.Empty, browser.GetRtfDescription("Advanced\\", "Strain_v7.mpr"), "an example without notes");

                Download(browser, "Basics", "Intro_v7.mpr");
                var localNotes = Path.Combine(_settings.ExamplesLocalPath, "Basics", "Data_Intro_v7", "notes.rtf");
                // Once the example is downloaded, the notes come from the local copy; editing it
                // proves this.
                File.WriteAllText(localNotes, @"{\rtf1 edited\par}");

                Assert.AreEqual(@"{\rtf1 edited\par}", browser.GetRtfDescription("Basics\\", "Intro_v7.mpr"));
            }
        }

        [Test]
        public void DownloadedExampleIsUpToDateUntilTheServersCopyIsNewer()
        {
            using (var browser = Open())
            {
                Download(browser, "Basics", "Intro_v7.mpr");
                browser.RefreshLocalBrowser();

                Assert.IsTrue(browser.IsExampleDownloaded("Basics\\", "Intro_v7.mpr"));
                Assert.IsTrue(browser.IsExampleUpToDate("Basics", "Basics\\", "Intro_v7.mpr"));
                Assert.IsFalse(browser.IsExampleDownloaded("Advanced\\", "Strain_v7.mpr"));
            }

            // The served project is made one day newer, and a newly opened browser must report the
            // local copy as out of date.
            File.SetLastWriteTimeUtc(Path.Combine(_served, "Basics", "Intro_v7.mpr"), ProjectTime.AddDays(1));
            using (var browser = Open())
            {
                Assert.IsTrue(browser.IsExampleDownloaded("Basics\\", "Intro_v7.mpr"));
                Assert.IsFalse(browser.IsExampleUpToDate("Basics", "Basics\\", "Intro_v7.mpr"));
            }
        }

        [Test]
        public void DeletingAnExampleRemovesItsLocalFiles()
        {
            using (var browser = Open())
            {
                Download(browser, "Basics", "Intro_v7.mpr");
                var basics = Path.Combine(_settings.ExamplesLocalPath, "Basics");
                Assert.IsTrue(browser.IsImagesArchiveDownloaded("Basics\\"));
                var archive = Path.Combine(basics, _filePaths.ExampleImagesArchiveName);
                // Unpacked and removed the way the dialog does, so the deletion also has to clear
                // image_data.
                FileManager.ExtractFileToDirectory(archive, basics);
                FileManager.DeleteFile(archive);
                Assert.IsTrue(File.Exists(Path.Combine(basics, "image_data", "000001.png")));

                browser.DeleteLocalExample("Basics\\", "Intro_v7.mpr");
                browser.RefreshLocalBrowser();

                Assert.IsFalse(browser.IsExampleDownloaded("Basics\\", "Intro_v7.mpr"));
                // The emptied category folder is removed, but the local root folder stays, empty.
                Assert.IsFalse(Directory.Exists(basics), "the emptied category folder goes too");
                Assert.IsTrue(Directory.Exists(_settings.ExamplesLocalPath));
                Assert.IsEmpty(Directory.GetFileSystemEntries(_settings.ExamplesLocalPath));
            }
        }

        [Test]
        public void UnreachableServerGivesTheRemoteBrowserException()
        {
            // The server is stopped before Initialize, so the remote listing cannot be read.
            _server.Dispose();
            var browser = new ExampleBrowserAggregator(VersionMajor, _filePaths);

            Assert.Throws<ExampleRemoteBrowserException>(() => browser.Initialize(new Uri(_settings.Url), _settings.ExamplesLocalPath));

            Assert.IsFalse(browser.CheckRemoteBrowserReadyState());
            // The failed remote side still leaves a root category.
            Assert.IsNotNull(browser.RootExampleCategory, "the local tree stays");
            browser.Dispose();
        }

        private ExampleBrowserAggregator Open()
        {
            var browser = new ExampleBrowserAggregator(VersionMajor, _filePaths);
            browser.Initialize(new Uri(_settings.Url), _settings.ExamplesLocalPath);
            return browser;
        }

        private QueueDownloadedEventArgs Download(ExampleBrowserAggregator browser, string categoryName, string projectFile)
        {
            var category = browser.RootExampleCategory.Subcategories.Single(c => c.Name == categoryName);
            QueueDownloadedEventArgs result = null;
            using (var done = new ManualResetEventSlim())
            {
                // The handler is removed after one download so that handlers do not pile up on a
                // reused browser.
                EventHandler<QueueDownloadedEventArgs> finished = (s, e) => { result = e; done.Set(); };
                browser.DownloadAllFilesFinished += finished;
                // The target is the local root plus the category's relative path, e.g.
                // local\Basics\.
                browser.DownloadExampleFromCategory(category, projectFile, Path.Combine(_settings.ExamplesLocalPath, category.RelativePath));
                Assert.IsTrue(done.Wait(TimeSpan.FromSeconds(20)), "download finished");
                browser.DownloadAllFilesFinished -= finished;
            }
            return result;
        }

        private void AssertDownloaded(string localFile, DateTime serverTime)
        {
            // Strips the local root and its separator to find the served twin, e.g.
            // local/Basics/Intro_v7.mpr maps to served/examples/Basics/Intro_v7.mpr.
            var servedFile = Path.Combine(_served, localFile.Substring(_settings.ExamplesLocalPath.Length + 1));
            Assert.IsTrue(File.Exists(localFile), localFile);
            CollectionAssert.AreEqual(File.ReadAllBytes(servedFile), File.ReadAllBytes(localFile), localFile);
            Assert.AreEqual(serverTime, File.GetLastWriteTimeUtc(localFile), localFile);
        }

        private static void Write(string path, string text, DateTime timeUtc)
        {
            File.WriteAllText(path, text);
            // The time is set after writing, because writing the file stamps it with the current
            // time.
            File.SetLastWriteTimeUtc(path, timeUtc);
        }
    }
}
