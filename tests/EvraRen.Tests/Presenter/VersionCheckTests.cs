using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Services;
using EvraRen.Tests.Utilities;
using EvraRen.Utilities.DomainTools;
using NUnit.Framework;

namespace EvraRen.Tests.Presenter
{
    /// <summary>
    /// The program's version check (main window and About dialog): the licence mapper's version
    /// page, here a server on 127.0.0.1, names the newest version.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class VersionCheckTests
    {
        [Test]
        [RequiresThread(ApartmentState.STA)]
        public void LocalServerReportsANewerVersionAndNoServerReportsNone()
        {
            using (var env = new PresenterEnvironment())
            {
                var results = new ConcurrentQueue<VersionCheckEventArgs>();
                System.EventHandler<VersionCheckEventArgs> finished = (s, e) => results.Enqueue(e);
                OnlineVersionChecker.Instance.VersionCheckFinished += finished;
                try
                {
                    var site = Path.Combine(env.Folder, "site");
                    Directory.CreateDirectory(site);
                    File.WriteAllText(Path.Combine(site, "version"), "Newest version: 9.1.2.3\n");
                    using (var server = new AutoindexServer(site))
                    {
                        env.Mapper.VersionPage = server.RootUri + "version";
                        Assert.IsTrue(OnlineVersionChecker.Instance.PerformCheck(false).Wait(20000));
                    }
                    VersionCheckEventArgs result;
                    Assert.IsTrue(results.TryDequeue(out result), "a newer version is reported");
                    Assert.IsTrue(result.NewerVersionDetected);
                    var hidden = SettingsLocator.Instance.GetSettings<SystemSettings>().HiddenSystemInfo;
                    Assert.AreEqual(new[] { 9, 1, 2, 3 }, new[] { hidden.NewestMajorVersion, hidden.NewestMinorVersion, hidden.NewestBuild, hidden.NewestRevision });

                    // The server is gone: even a check that would say "up to date" says nothing,
                    // and the main window shows no message.
                    env.OpenMainWindow();
                    Assert.IsTrue(OnlineVersionChecker.Instance.PerformCheck(true).Wait(20000));
                    CollectionAssert.IsEmpty(results);
                    CollectionAssert.IsEmpty(env.Reporter.Errors);
                    CollectionAssert.IsEmpty(env.Reporter.Warnings);
                    CollectionAssert.IsEmpty(env.Reporter.Infos);
                }
                finally
                {
                    OnlineVersionChecker.Instance.VersionCheckFinished -= finished;
                }
            }
        }
    }
}
