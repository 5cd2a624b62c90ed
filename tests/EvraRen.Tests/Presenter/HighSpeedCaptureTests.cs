using System.Threading;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Windows.Views;
using EvraRen.Tests.PresenterBase;
using EvraRen.Utilities;
using NUnit.Framework;

namespace EvraRen.Tests.Presenter
{
    /// <summary>
    /// The high-speed capture tool, opened from the camera synchronization panel on a live project
    /// of 004's high-speed fake camera (four made images).
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class HighSpeedCaptureTests
    {
        [Test]
        [RequiresThread(ApartmentState.STA)]
        public void BurstIsArmedTriggeredShownAndDownloadedIntoTheProject()
        {
            // Four fake camera images are available, but the burst asks for only three, so the
            // assertions below count three.
            using (var env = new PresenterEnvironment(fakeCameraImages: 4, highSpeed: true))
            {
                var main = env.OpenMainWindow();
                env.CreateLiveProject(main, "burst");
                var locator = env.Ui.CreateLocator(new CameraSyncTestView());
                var sync = locator.CreatePresenter<CameraSynchronizationPresenter>();
                locator.InitializePresentersIfNotInitialized();

                // The factory assigns this when the dialog is made, and OnShow reads it through
                // the closure; it is null until then.
                HighSpeedDownloadTestDialog download = null;
                env.Windows.Add<IHighSpeedDownloadView>(() => download = new HighSpeedDownloadTestDialog
                {
                    OnShow = presenter =>
                    {
                        // With the range 0-2 this asks for the range's size plus one, three
                        // frames, the count that the "1 3" info line is checked against.
                        presenter.PrepareForDownload(download.Ranges[0].RangeSize + 1);
                        presenter.StartDownload(download.Ranges);
                        // The download reports its end through NotifyDownloadFinished; returning
                        // OK before that would close the dialog while frames are still arriving.
                        UiEnvironment.PumpUntil(() => download.Finished);
                        return EnhancedDialogResult.OK;
                    }
                });
                HighSpeedCaptureTestDialog tool = null;
                env.Windows.Add<IHighSpeedCaptureToolView>(() => tool = new HighSpeedCaptureTestDialog
                {
                    OnShow = presenter =>
                    {
                        // Three frames are asked for, and Recorded expects exactly one recording
                        // of 3.
                        presenter.ReadyRecording(3, 0);
                        presenter.TriggerRecording();
                        presenter.RetrieveFrame(1, 0);
                        // The download dialog opens from inside this call, so its factory must
                        // already be registered above.
                        return presenter.DownloadFrames(new[] { new RangeI(0, 2) });
                    }
                });

                // Both dialogs run modally inside this call; everything asserted below has
                // happened by the time it returns.
                sync.Value.RunHighSpeedCaptureTool();

                Assert.AreEqual(1, tool.CameraCount);
                CollectionAssert.AreEqual(new[] { 3 }, tool.Recorded, "the burst of three frames was recorded");
                Assert.AreEqual(1, tool.ShownFirstPixels.Count, "a recorded frame was shown");
                Assert.AreEqual("1 3", download.Info);
                Assert.AreEqual(3, env.Project.ProjectStorage.FrameStorage.Count, "the burst is the project's frames");
                // Buffered frame writes are flushed before the error list is checked, so a failed
                // write is reported before the assertion.
                env.Project.ProjectStorage.FrameStorage.WaitForBufferToEmpty();
                CollectionAssert.IsEmpty(env.Reporter.Errors);
            }
        }
    }
}
