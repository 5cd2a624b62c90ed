using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Cameras.Devices;
using EvraRen.Utilities;
using NUnit.Framework;

namespace EvraRen.Tests.Cameras
{
    /// <summary>
    /// The camera pool as the program builds it (CameraLibrary) and opens it (OpenedCameraSet).
    /// </summary>
    [TestFixture]
    public class CameraLibraryTests
    {
        private static ActiveCameraDevices DevicesOf(params ActiveCameraDeviceBrandType[] brands)
        {
            return new ActiveCameraDevices(brands.Select(brand => new DeviceCameraIdAndType(brand, brand.ToString())));
        }

        /// <summary>
        /// Starts the set, collects joined frames until <paramref name="count"/> have come, stops it.
        /// </summary>
        private static CameraMultiFrameEventArgs[] Record(OpenedCameraSet set, int count, Func<CameraMultiFrameEventArgs, CameraMultiFrameEventArgs> keep)
        {
            var frames = new BlockingCollection<CameraMultiFrameEventArgs>();
            EventHandler<CameraMultiFrameEventArgs> handler = (sender, e) => frames.Add(keep(e));
            set.MultiCamera.NewFrame += handler;
            set.StartAll();
            var received = new CameraMultiFrameEventArgs[count];
            for (var i = 0; i < count; i++)
            {
                Assert.IsTrue(frames.TryTake(out received[i], 5000), "no frame within 5 s");
            }
            set.StopAll();
            set.MultiCamera.NewFrame -= handler;
            return received;
        }

        [Test]
        public void NullFlagGivesNullCameraWithTimerFramesWithoutData()
        {
            var errors = new DeferredErrorLogger();
            using (var library = new CameraLibrary(DevicesOf(ActiveCameraDeviceBrandType.Null), new CameraParameters(), errors))
            {
                Assert.IsInstanceOf<NullCamera>(library.Cameras.Single());
                CollectionAssert.IsEmpty(errors.GetErrors());

                using (var set = OpenedCameraSet.CreateForAllCameras(library, new CameraParameters()))
                {
                    var frames = Record(set, 3, e => new CameraMultiFrameEventArgs(e.Info, e.MultiData.Select(d => d.CopyOrNull()).ToArray()));
                    Assert.IsFalse(set.IsRunning);
                    Assert.IsFalse(library.Cameras.Single().IsRunning);
                    Assert.IsTrue(frames.All(f => f.MultiData.Length == 1 && f.MultiData[0] == null));
                    var ids = frames.Select(f => f.Info.FrameId).ToArray();
                    Assert.IsTrue(ids.Zip(ids.Skip(1), (a, b) => b > a).All(up => up), string.Join(",", ids));
                }
            }
        }
    }
}
