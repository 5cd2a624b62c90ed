/*
 * Checks how the camera pool is built from a list of device brands and then opened. Each test
 * builds a CameraLibrary from brands and CameraParameters, and most then open an OpenedCameraSet
 * over it. Record collects the joined frames: it hooks NewFrame, starts all cameras, takes a fixed
 * number of frames with a 5 s wait for each, then stops them. Fake cameras read numbered PNG files
 * that MakeImages writes into a temporary folder, which MakeRoot creates fresh and RemoveRoot
 * deletes, so Pixel can predict every value. Two tests reach internal members through reflection.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Cameras.Devices;
using EvraRen.Utilities;
using ManagedIO;
using NUnit.Framework;

namespace EvraRen.Tests.Cameras
{
    /// <summary>
    /// The camera pool as the program builds it (CameraLibrary) and opens it (OpenedCameraSet).
    /// </summary>
    [TestFixture]
    public class CameraLibraryTests
    {
        /// <summary>
        /// Fake images are 8 x 6 pixels with FileCount files per camera, so the tests map a frame
        /// id to file FrameId % 3 + 1.
        /// </summary>
        private const int Width = 8, Height = 6, FileCount = 3;
        /// <summary>
        /// Binding flags for the internal constructors, methods and properties that are invoked by
        /// reflection below.
        /// </summary>
        private const System.Reflection.BindingFlags Internal = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;

        /// <summary>
        /// Per-test temporary folder; fake cameras read their image folders under it.
        /// </summary>
        private string _root;

        [SetUp]
        public void MakeRoot()
        {
            // The GUID in the name keeps each test's folder apart, so no file from another run is
            // picked up.
            _root = Path.Combine(Path.GetTempPath(), "evraren-fakes-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_root);
        }

        [TearDown]
        public void RemoveRoot()
        {
            // Recursive delete, so the per-camera subfolders and their images go too.
            Directory.Delete(_root, true);
        }

        /// <summary>Pixel i of file f (1-based) of camera c: every file and camera differs.</summary>
        private static byte Pixel(int camera, int file, int i)
        {
            // For example camera 1, file 3, pixel 15 gives 100 + 60 + 2 = 162. With cameras 0 and
            // 1 and files up to 3 the value peaks at 100 + 60 + 12 = 172, so the byte cast never
            // wraps.
            return (byte)(camera * 100 + file * 20 + i % 13);
        }

        /// <summary>Writes numbered 8-bit grey images 000001.png ... into the folder.</summary>
        private static void MakeImages(string folder, int camera, int count)
        {
            Directory.CreateDirectory(folder);
            for (var file = 1; file <= count; file++)
            {
                // Row-major order, index i = y * Width + x, which the AOI test relies on when it
                // crops.
                var data = Enumerable.Range(0, Width * Height).Select(i => Pixel(camera, file, i)).ToArray();
                // Names are six-digit zero-padded numbers such as 000001.png; the stride equals
                // Width because each pixel is one byte.
                GrayScaleImageLoader.ImageToFile(Path.Combine(folder, file.ToString("000000") + ".png"), Width, Height, data, Width);
            }
        }

        /// <summary>
        /// Library of regular fake cameras reading from the test folder; errors receives the
        /// messages that the tests then inspect.
        /// </summary>
        private CameraLibrary FakeLibrary(DeferredErrorLogger errors)
        {
            var parameters = new CameraParameters { FakeCameraImageFolder = _root };
            return new CameraLibrary(DevicesOf(ActiveCameraDeviceBrandType.RegularFake), parameters, errors);
        }

        /// <summary>Keeps a copy of a joined frame: its info and each camera's pixels.</summary>
        private static CameraMultiFrameEventArgs Copy(CameraMultiFrameEventArgs e)
        {
            // Copies each camera's pixels into a new counted frame so the recorded frames can
            // still be checked after the set has stopped.
            return new CameraMultiFrameEventArgs(e.Info, e.MultiData.Select(d =>
            {
                var copy = CameraFrameData.CreateCountedRef(d.Value.Width, d.Value.Height, false);
                Array.Copy(d.Value.Data, copy.Value.Data, d.Value.Data.Length);
                return copy;
            }).ToArray());
        }
        private static ActiveCameraDevices DevicesOf(params ActiveCameraDeviceBrandType[] brands)
        {
            // Each brand's device id is its own enum name.
            return new ActiveCameraDevices(brands.Select(brand => new DeviceCameraIdAndType(brand, brand.ToString())));
        }

        /// <summary>
        /// Starts the set, collects joined frames until <paramref name="count"/> have come, stops it.
        /// </summary>
        private static CameraMultiFrameEventArgs[] Record(OpenedCameraSet set, int count, Func<CameraMultiFrameEventArgs, CameraMultiFrameEventArgs> keep)
        {
            // Hands frames raised through NewFrame over to the test, which waits on TryTake.
            var frames = new BlockingCollection<CameraMultiFrameEventArgs>();
            // keep runs inside the handler, so any copy it makes is taken before the event
            // returns.
            EventHandler<CameraMultiFrameEventArgs> handler = (sender, e) => frames.Add(keep(e));
            set.MultiCamera.NewFrame += handler;
            // The handler is attached before StartAll so that no early frame is missed.
            set.StartAll();
            var received = new CameraMultiFrameEventArgs[count];
            for (var i = 0; i < count; i++)
            {
                // Each take waits at most 5000 ms, and a timeout fails the test with this message.
                Assert.IsTrue(frames.TryTake(out received[i], 5000), "no frame within 5 s");
            }
            // The set is stopped before the handler is detached; the callers then check that
            // IsRunning is false.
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
                // The Null brand yields exactly one NullCamera and reports no error.
                Assert.IsInstanceOf<NullCamera>(library.Cameras.Single());
                CollectionAssert.IsEmpty(errors.GetErrors());

                using (var set = OpenedCameraSet.CreateForAllCameras(library, new CameraParameters()))
                {
                    // NullCamera frames carry no pixels, so after CopyOrNull each data entry is
                    // expected to be null.
                    var frames = Record(set, 3, e => new CameraMultiFrameEventArgs(e.Info, e.MultiData.Select(d => d.CopyOrNull()).ToArray()));
                    Assert.IsFalse(set.IsRunning);
                    Assert.IsFalse(library.Cameras.Single().IsRunning);
                    Assert.IsTrue(frames.All(f => f.MultiData.Length == 1 && f.MultiData[0] == null));
                    var ids = frames.Select(f => f.Info.FrameId).ToArray();
                    // Pairs each id with the next one, and every pair must rise: 1,2,3 passes but
                    // 1,1,2 fails. The ids go into the failure message.
                    Assert.IsTrue(ids.Zip(ids.Skip(1), (a, b) => b > a).All(up => up), string.Join(",", ids));
                }
            }
        }

        [Test]
        public void EverySdkFlagFindsNoCameraAndRaisesNothing()
        {
            // Every brand except the null and fake ones. With none of their cameras connected, the
            // library must stay empty and report nothing.
            var sdkBrands = Enum.GetValues(typeof(ActiveCameraDeviceBrandType)).Cast<ActiveCameraDeviceBrandType>()
                .Except(new[] { ActiveCameraDeviceBrandType.Null, ActiveCameraDeviceBrandType.RegularFake, ActiveCameraDeviceBrandType.HighspeedFake })
                .ToArray();
            var errors = new DeferredErrorLogger();
            using (var library = new CameraLibrary(DevicesOf(sdkBrands), new CameraParameters(), errors))
            {
                CollectionAssert.IsEmpty(library.Cameras);
                CollectionAssert.IsEmpty(errors.GetErrors());
                CollectionAssert.IsEmpty(library.GetConnectedCamerasInfo());
            }
        }

        [Test]
        public void FakeStereoPairRunsInStepWithThePixelsOfItsFiles()
        {
            // The left folder uses camera value 0 and the right uses 1, so a swapped pair fails
            // the pixel check.
            MakeImages(Path.Combine(_root, "left"), 0, FileCount);
            MakeImages(Path.Combine(_root, "right"), 1, FileCount);
            var errors = new DeferredErrorLogger();
            using (var library = FakeLibrary(errors))
            {
                CollectionAssert.IsEmpty(errors.GetErrors());
                // The left and right folders give two fake cameras.
                Assert.AreEqual(2, library.Cameras.OfType<CameraFake>().Count());

                using (var set = OpenedCameraSet.CreateForAllCameras(library, new CameraParameters()))
                {
                    Assert.IsNotNull(set);
                    var frames = Record(set, 5, Copy);

                    Assert.IsFalse(set.IsRunning);
                    Assert.IsTrue(library.Cameras.All(cam => cam.IsOpen && !cam.IsRunning));
                    foreach (var frame in frames)
                    {
                        // Both cameras' frames of one set come from the same file number.
                        var file = frame.Info.FrameId % FileCount + 1;
                        for (var camera = 0; camera < 2; camera++)
                        {
                            // For frame id 4 the file is 4 % 3 + 1 = 2, so both cameras must show
                            // file 2's pixels.
                            var expected = Enumerable.Range(0, Width * Height).Select(i => Pixel(camera, file, i)).ToArray();
                            CollectionAssert.AreEqual(expected, frame.MultiData[camera].Value.Data, "camera " + camera + ", frame " + frame.Info.FrameId);
                        }
                    }
                    var ids = frames.Select(f => f.Info.FrameId).ToArray();
                    Assert.IsTrue(ids.Zip(ids.Skip(1), (a, b) => b > a).All(up => up), string.Join(",", ids));

                    // After StopAll, a fresh handler must see no frame within 300 ms.
                    var received = 0;
                    // Interlocked because the handler may run on a thread other than the test's.
                    set.MultiCamera.NewFrame += (sender, e) => Interlocked.Increment(ref received);
                    Thread.Sleep(300);
                    Assert.AreEqual(0, received, "frames after StopAll");
                }
            }
        }

        [Test]
        public void AoiOnAFakeCropsItsFrames()
        {
            // Images written straight into the root folder give a single fake camera.
            MakeImages(_root, 0, FileCount);
            var errors = new DeferredErrorLogger();
            using (var library = FakeLibrary(errors))
            {
                var info = library.GetConnectedCamerasInfo().Single();
                // A 4 x 3 window starting at column 2, row 1 of the 8 x 6 image.
                var aoi = new Rectangle(2, 1, 4, 3);
                info.AOI = aoi;
                using (var set = OpenedCameraSet.CreateForSpecifiedCameras(library, new[] { new[] { info } }, 1, false))
                {
                    // Only the last of the two recorded frames is checked.
                    var frame = Record(set, 2, Copy).Last();
                    var data = frame.MultiData[0].Value;
                    Assert.AreEqual(aoi.Width, data.Width);
                    Assert.AreEqual(aoi.Height, data.Height);
                    var file = frame.Info.FrameId % FileCount + 1;
                    // The expected crop is rows 1..3 and columns 2..5 in row order; its first
                    // value is pixel index 1 * 8 + 2 = 10.
                    var expected = (from y in Enumerable.Range(aoi.Y, aoi.Height)
                                    from x in Enumerable.Range(aoi.X, aoi.Width)
                                    select Pixel(0, file, y * Width + x)).ToArray();
                    CollectionAssert.AreEqual(expected, data.Data);
                }
            }
        }

        [Test]
        public void HighSpeedRecordingNotStartingAtFrameOneHasItsOwnLengthAndEndFrame()
        {
            var type = typeof(CameraLibrary).Assembly.GetType("EvraRen.Domain.Cameras.Devices.HighSpeed.RecordingSequenceRange");
            // The internal range type is constructed with the single argument 100.
            var range = Activator.CreateInstance(type, Internal, null, new object[] { 100 }, null);

            // Start 5, end 54.
            type.GetMethod("AdjustStartEnd", Internal).Invoke(range, new object[] { 5, 54 });

            // The range is inclusive: 54 - 5 + 1 = 50 frames.
            Assert.AreEqual(50, type.GetProperty("TotalLength", Internal).GetValue(range), "frames 5..54");
            // Virtual frame 49 is the last of the 50 and maps to real frame 5 + 49 = 54, the end
            // frame.
            Assert.AreEqual(54, type.GetMethod("VirtualFrameToReal", Internal).Invoke(range, new object[] { 49 }));
        }

        [Test]
        public void SetWaitingForANonEssentialFrameIsSentWhenThatFrameComes()
        {
            // Two NullCameras feed the internal MultiFrameSource, and frames are pushed into them
            // by hand.
            var cameras = new IPhysicalCamera[] { new NullCamera(), new NullCamera() };
            // FireNewFrameEvent raises a camera's frame event directly, so no camera has to be
            // started.
            var fire = typeof(CameraBase).GetMethod("FireNewFrameEvent", Internal);
            var sets = new BlockingCollection<int>();
            // The flags mark camera 0 as essential and camera 1 as not; the other arguments, 2 and
            // true, are passed as they stand.
            using (var source = (MultiFrameSource)Activator.CreateInstance(typeof(MultiFrameSource), Internal, null, new object[] { cameras, new[] { true, false }, 2, true }, null))
            {
                source.NewFrame += (sender, e) => sets.Add(e.Info.FrameId);
                // The essential camera delivers first, the non-essential one after it.
                foreach (var camera in cameras)
                {
                    // Both frames carry id 1 and no data, so they belong to the same set.
                    fire.Invoke(camera, new object[] { new CameraSingleFrameEventArgs(new CameraFrameInfo(1, DateTime.Now, 0), null) });
                }

                int id;
                // The joined set with id 1 must arrive even though the non-essential camera's
                // frame came last.
                Assert.IsTrue(sets.TryTake(out id, 5000), "the set was dropped");
                Assert.AreEqual(1, id);
            }
        }

        [Test]
        public void FolderWithOneImageIsRefusedWithTheFakesMessage()
        {
            // A single PNG is too few for a fake camera.
            MakeImages(_root, 0, 1);
            var errors = new DeferredErrorLogger();
            using (var library = FakeLibrary(errors))
            {
                CollectionAssert.IsEmpty(library.Cameras);
                // The library is left empty and reports exactly one error ending with the fakes'
                // message.
                StringAssert.EndsWith("Need at least 2 files with the png extension.", errors.GetErrors().Single());
            }
        }
    }
}
