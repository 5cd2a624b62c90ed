using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Panels;
using EvraRen.Presenter.Base.Services;
using EvraRen.Tests.Domain;
using EvraRen.Utilities;
using System.Threading;
using NUnit.Framework;

namespace EvraRen.Tests.PresenterBase
{
    /// <summary>
    /// The project's ShownFramesManager: seeks, steps and the reference frame reach the UI only on
    /// the heart beat, where the merged canvas presenter puts the frame on its view.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class ShownFramesManagerTests
    {
        private static byte FirstPixelOfImage(int n)
        {
            return DomainEnvironment.Pattern(-n, 0);
        }

        [Test]
        public void SeekAdvanceAndReferenceFrameArriveOnTheHeartBeat()
        {
            using (var env = new UiEnvironment())
            {
                env.ImportProject(4);
                Lazy<MergedGLCanvasPresenter> canvas;
                CanvasTestView view = env.OpenMergedCanvas(out canvas);

                ShownFramesManager frames = env.Project.ShownFramesManager;
                var events = new List<ShownFramesEventArgs>();
                frames.ShownFrames += (s, e) => events.Add(e);

                frames.SeekToFrame(2, false);
                Assert.IsEmpty(events, "nothing is shown before the heart beat");
                Assert.AreEqual(-1, frames.FrameIndexOrNegative);
                UiEnvironment.PumpUntil(() => events.Count == 1);
                Assert.AreEqual(ShownFramesEventType.SeekPerformed, events[0].EventType);
                Assert.AreEqual(2, frames.FrameIndexOrNegative);
                Assert.AreEqual(FirstPixelOfImage(2), view.ShownFirstPixels.Last(), "the canvas shows image 2");

                // The canvas panel's step button.
                canvas.Value.AdvanceFrame(1);
                UiEnvironment.PumpUntil(() => events.Count == 2);
                Assert.AreEqual(3, events[1].FrameIndexOrNegative);
                Assert.AreEqual(FirstPixelOfImage(3), view.ShownFirstPixels.Last());

                // Past the last frame: nothing to show, beat after beat.
                frames.AdvanceFrameIfPossible(1);
                var watch = Stopwatch.StartNew();
                while (watch.ElapsedMilliseconds < 500)
                    Application.DoEvents();
                Assert.AreEqual(2, events.Count);

                // The seek panel sets a reference frame, then seeks to it.
                env.Project.ProjectStorage.ReferenceFrameIndexOrNegative = 1;
                frames.SeekToReference();
                UiEnvironment.PumpUntil(() => events.Count == 3);
                Assert.AreEqual(1, frames.FrameIndexOrNegative);
                Assert.AreEqual(FirstPixelOfImage(1), view.ShownFirstPixels.Last());
                Assert.Greater(view.ReferenceDataShown, 0, "the editable reference data are drawn over the reference frame");
            }
        }
    }
}
