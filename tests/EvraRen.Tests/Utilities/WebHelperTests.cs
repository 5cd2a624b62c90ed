namespace EvraRen.Tests.Utilities
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net;
    using EvraRen.Utilities;
    using NUnit.Framework;

    /// <summary>
    /// WebHelper reads a web folder through its autoindex listing, as 010's example browser does.
    /// </summary>
    [TestFixture]
    public class WebHelperTests
    {
        [Test]
        public void FolderListingGivesFilesWithTheirTimesAndSubfolders()
        {
            // A fresh folder per run; the finally block deletes it even when an assertion fails.
            var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            var folder = Path.Combine(root, "examples", "Tensile");
            Directory.CreateDirectory(Path.Combine(folder, "Data_Demo_v7"));
            File.WriteAllText(Path.Combine(folder, "Demo_v7.mpr"), "project");
            // The space in this name checks that listed names come back decoded.
            File.WriteAllText(Path.Combine(folder, "My Example_v7.mpr"), "project");
            // UTC kind makes the conversion to local time in the assertion well defined.
            var time = new DateTime(2024, 3, 5, 10, 12, 0, DateTimeKind.Utc);
            File.SetLastWriteTimeUtc(Path.Combine(folder, "Demo_v7.mpr"), time);
            try
            {
                using (var server = new AutoindexServer(root))
                {
                    var listing = WebHelper.GetResponse(new Uri(server.RootUri, "examples/Tensile/"));
                    var content = WebHelper.GetFolderContent(listing);

                    CollectionAssert.AreEqual(new[] { "Demo_v7.mpr", "My Example_v7.mpr" }, content.Files);
                    // Index 0 is Demo_v7.mpr, the only file given a fixed time.
                    Assert.AreEqual(time.ToLocalTime(), content.FilesCTime[0]);
                    CollectionAssert.AreEqual(new[] { "Data_Demo_v7" }, content.Subfolders, "The parent link ../ is no subfolder.");

                    var top = WebHelper.GetFolderContent(WebHelper.GetResponse(new Uri(server.RootUri, "examples/")));
                    CollectionAssert.AreEqual(new[] { "Tensile" }, top.Subfolders);
                    Assert.IsEmpty(top.Files);
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Test]
        public void UnreachableServerThrowsWebException()
        {
            Uri closedPort;
            // The server is disposed before use, so its URI should find no listener.
            using (var server = new AutoindexServer(Path.GetTempPath()))
                closedPort = server.RootUri;

            Assert.Throws<WebException>(() => WebHelper.GetResponse(closedPort));
        }
    }
}
