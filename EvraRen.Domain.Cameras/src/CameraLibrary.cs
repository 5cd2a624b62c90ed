using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;
using EvraRen.Domain.Cameras.Devices;
using EvraRen.Domain.Cameras.Devices.HighSpeed;
using EvraRen.Utilities;
using AlliedVisionTech.UniControlNet;
using Basler.Pylon;
using DALSA.SaperaLT.SapClassBasic;
using FlyCapture2Managed;
using ManagedCameraLib;
using mv.impact.acquire;
using SpinnakerNET;
using uEye.Defines;
using uEye.Types;
using xiApi.NET;

namespace EvraRen.Domain.Cameras
{
    /// <summary>
    /// The pool of cameras the program can use. For each camera SDK enabled in ActiveCameraDevices
    /// it lists that SDK's cameras and creates their drivers; a failing SDK is reported to the
    /// error logger and leaves the others in place.
    /// </summary>
    public sealed class CameraLibrary : IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The rate a fake camera starts at (CameraFake reports 10 FPS until it is set).
        /// </summary>
        private const double FakeCameraFps = 10;

        private readonly List<CameraBase> _cameras = new List<CameraBase>();
        private readonly ActiveCameraDevices _activeDevices;
        private readonly CameraParameters _cameraParameters;
        private readonly DeferredErrorLogger _encounteredErrors;

        /// <summary>
        /// Camera Link cameras found so far, waiting for a frame grabber to deliver their frames.
        /// </summary>
        private readonly List<ICameraLinkCamera> _cameraLinkCameras = new List<ICameraLinkCamera>();

        private ManagedSystem _spinnakerSystem;

        public CameraLibrary(ActiveCameraDevices activeDevices, CameraParameters cameraParameters, DeferredErrorLogger encounteredErrors)
        {
            if (activeDevices == null) throw new ArgumentNullException("activeDevices");
            if (cameraParameters == null) throw new ArgumentNullException("cameraParameters");
            if (encounteredErrors == null) throw new ArgumentNullException("encounteredErrors");

            _activeDevices = activeDevices;
            _cameraParameters = cameraParameters;
            _encounteredErrors = encounteredErrors;

            // The order matters only for Camera Link: its frame grabbers take the Camera Link
            // cameras that the Basler search has found before them.
            var finders = new[]
            {
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.Null, AddNullCamera),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.AvtProsilica, AddAvtCameras),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.DirectShow, AddDirectShowCameras),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.NorraTorFlyCapture2, AddFlyCapture2Cameras),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.NorraTorSpinnaker, AddSpinnakerCameras),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.Basler, AddBaslerCameras),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.IDS, AddIdsCameras),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.PTP, AddPtpCameras),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.Evercam, AddEvercamCameras),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.MatrixVision, AddMatrixVisionCameras),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.Sapera, AddSaperaCameras),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.Xenics, AddXenicsCameras),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.Photron, AddPhotronCameras),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.Ximea, AddXimeaCameras),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.CameraLink, AddCameraLinkCameras),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.RegularFake, () => AddFakeCameras(false)),
                new KeyValuePair<ActiveCameraDeviceBrandType, Action>(ActiveCameraDeviceBrandType.HighspeedFake, () => AddFakeCameras(true)),
            };

            // The Camera Link cameras come through frame grabbers, which their brands enable.
            var enabled = activeDevices.EnabledBrands;
            if (activeDevices.AvtCameraLinkDevices || activeDevices.SentechDevices)
                enabled |= ActiveCameraDeviceBrandType.CameraLink;

            // Finders run in array order, each through TryAdd. A throwing SDK is logged, and the
            // next finder still runs.
            foreach (var finder in finders.Where(item => enabled.HasFlag(item.Key)))
            {
                TryAdd(finder.Key, finder.Value);
            }
        }

        public ICollection<CameraBase> Cameras
        {
            // This is a read-only view over the live list, not a copy, so it shows cameras added
            // or cleared later.
            get { return new ReadOnlyCollection<CameraBase>(_cameras); }
        }

        /// <summary>
        /// Adds the camera that delivers timer frames with no data; a library holds one at most.
        /// </summary>
        public void AddNullCamera()
        {
            // The method is public and may be called again; the check keeps it to one NullCamera.
            if (!_cameras.OfType<NullCamera>().Any())
            {
                _cameras.Add(new NullCamera());
            }
        }

        public DeviceCameraInfo[] GetConnectedCamerasInfo()
        {
            return _cameras.Select(cam => cam.DeviceCameraInfo).ToArray();
        }

        /// <summary>
        /// The opened AVT cameras share the bus: each gets an equal part of it.
        /// </summary>
        public void AdjustOpenedAvtCamerasBusLoadIfAny()
        {
            // Only opened, idle cameras are rebalanced, and running ones keep their share. With
            // three such cameras each gets 1000 / 3 = 333. The division is inside the loop, so it
            // never runs with a count of 0.
            var openedAvtCameras = _cameras.OfType<AvtCamera>().Where(cam => cam.IsOpen && !cam.IsRunning).ToList();
            foreach (var camera in openedAvtCameras)
            {
                camera.SetMaxRequestedBusLoad((uint)(1000 / openedAvtCameras.Count));
            }
        }

        /// <summary>
        /// Whether the exception comes from a camera driver or SDK.
        /// </summary>
        public static bool IdentifyCameraException(Exception ex)
        {
            return ex is MultiCameraException
                || ex is BaslerCameraException
                || ex is IDSCameraException
                || ex is PhotronCameraException
                || ex is CameraException
                || ex is PylonException
                || ex is UniControlException
                || ex is FC2Exception
                || ex is SpinnakerException
                || ex is xiExc
                || ex is ImpactAcquireException;
        }

        public void Dispose()
        {
            foreach (var camera in _cameras)
            {
                // A camera that fails to release is logged, and the rest are still released.
                try
                {
                    camera.Dispose();
                }
                catch (Exception e)
                {
                    _log.Error("Failed to release camera " + camera.DeviceCameraInfo.CameraId, e);
                }
            }
            _cameras.Clear();

            // The Spinnaker system is released only after the cameras taken from it.
            if (_spinnakerSystem != null)
            {
                _spinnakerSystem.Dispose();
                _spinnakerSystem = null;
            }
        }

        /// <summary>
        /// The error is kept for the user in the deferred logger, prefixed with the brand's
        /// description, and also logged. Nested calls let one failing port or webcam leave the
        /// others of the same brand in place.
        /// </summary>
        private void TryAdd(ActiveCameraDeviceBrandType brand, Action add)
        {
            try
            {
                add();
            }
            catch (Exception e)
            {
                var message = brand.GetDescription() + ": " + e.Message;
                _encounteredErrors.Add(message);
                _log.Error(message, e);
            }
        }

        private void AddAvtCameras()
        {
            foreach (var camera in UniCamera.GetCameras())
            {
                _cameras.Add(new AvtCamera(camera, _cameraParameters.EthernetCameraParameters));
            }
        }

        private void AddFlyCapture2Cameras()
        {
            using (var busManager = new ManagedBusManager())
            {
                // The camera count is read again on each pass of the loop.
                for (uint index = 0; index < busManager.GetNumOfCameras(); index++)
                {
                    var guid = busManager.GetCameraFromIndex(index);
                    CameraInfo info;
                    // The camera is connected only to read its info. It is disconnected and
                    // released before the driver is built from the guid.
                    using (var camera = new FlyCapture2Managed.ManagedCamera())
                    {
                        camera.Connect(guid);
                        info = camera.GetCameraInfo();
                        camera.Disconnect();
                    }
                    _cameras.Add(new MELREMEXFlyCap2Camera(guid, info, busManager.GetInterfaceTypeFromGuid(guid)));
                }
            }
        }

        private void AddSpinnakerCameras()
        {
            // The system is kept open while the cameras taken from it are in use; Dispose releases
            // it.
            _spinnakerSystem = new ManagedSystem();
            foreach (var camera in _spinnakerSystem.GetInterfaces().SelectMany(item => item.GetCameras()))
            {
                _cameras.Add(new MELREMEXSpinnakerCamera(camera));
            }
        }

        /// <summary>
        /// Basler's Camera Link cameras wait for a frame grabber; the others deliver frames themselves.
        /// </summary>
        private void AddBaslerCameras()
        {
            foreach (var info in CameraFinder.Enumerate())
            {
                // This is an exact, case-sensitive match on the device type.
                if (info[CameraInfoKey.DeviceType] == "BaslerCameraLink")
                    _cameraLinkCameras.Add(new BaslerCLCamera(info));
                else
                    _cameras.Add(new BaslerCamera(info));
            }
        }

        private void AddIdsCameras()
        {
            CameraInformation[] cameraList;
            var status = uEye.Info.Camera.GetCameraList(out cameraList);
            // A failed list query throws. TryAdd then reports IDS as a whole, and no IDS camera is
            // added.
            if (status != Status.Success)
                throw new IDSCameraException("IDSCamera: GetCameraList() failed!", status);

            foreach (var info in cameraList)
            {
                _cameras.Add(new IDSCamera(info, _cameraParameters.IDSCameraParameters));
            }
        }

        private void AddPtpCameras()
        {
            using (var library = new ManagedPTPCameraLib())
            {
                foreach (var camera in library.GetCameras())
                {
                    _cameras.Add(new PTPCamera(camera));
                }
            }
        }

        private void AddEvercamCameras()
        {
            foreach (var info in Evercam.FindCameras())
            {
                _cameras.Add(new EvercamHSCamera(info));
            }
        }

        private void AddMatrixVisionCameras()
        {
            for (var index = 0; index < DeviceManager.deviceCount; index++)
            {
                _cameras.Add(new MVCamera(DeviceManager.getDevice(index)));
            }
        }

        /// <summary>
        /// Sapera's own cameras (acquisition devices); its frame grabbers are Camera Link's.
        /// </summary>
        private void AddSaperaCameras()
        {
            // Distinct gives one SapCamera per server, however many acquisition devices that
            // server has.
            foreach (var server in FindSaperaResources(SapManager.ResourceType.AcqDevice).Select(resource => resource.Key).Distinct())
            {
                _cameras.Add(new SapCamera(server));
            }
        }

        private void AddXenicsCameras()
        {
            foreach (var name in XenicsCamera.EnumerateCameras())
            {
                _cameras.Add(new XenicsCamera(name));
            }
        }

        private void AddPhotronCameras()
        {
            foreach (var info in PhotronCamera.InitializeAndDetectCameras())
            {
                _cameras.Add(new PhotronCamera(info));
            }
        }

        private void AddXimeaCameras()
        {
            var count = new xiCam().GetNumberDevices();
            for (var index = 0; index < count; index++)
            {
                _cameras.Add(new XimeaCamera(index));
            }
        }

        /// <summary>
        /// Each Sapera frame grabber delivers the frames of the Camera Link camera on its serial
        /// port: the cameras on the configured ports (AVT, Sentech) and Basler's. A grabber with
        /// no camera is left out.
        /// </summary>
        private void AddCameraLinkCameras()
        {
            var configFile = _activeDevices.CameraLinkParameters.CameraConfigFile;
            // A grabber is built for every Sapera acquisition resource before any camera is
            // matched. Grabbers that stay unmatched are disposed below.
            var grabbers = FindSaperaResources(SapManager.ResourceType.Acq)
                .Select(resource => new SapFrameGrabber(resource.Key, resource.Value, configFile)).ToList();
            // With no grabber, no Camera Link camera can deliver frames, so the configured ports
            // are not opened at all. Basler's Camera Link cameras stay in the waiting list.
            if (grabbers.Count == 0) return;

            foreach (var comParameters in _activeDevices.CameraLinkParameters.CLComParameters)
            {
                var parameters = comParameters;
                if (_activeDevices.AvtCameraLinkDevices)
                    TryAdd(ActiveCameraDeviceBrandType.AvtCameraLink, () => _cameraLinkCameras.Add(new AvtCLCamera(parameters)));
                if (_activeDevices.SentechDevices)
                    TryAdd(ActiveCameraDeviceBrandType.Sentech, () => _cameraLinkCameras.Add(new SentechCLCamera(parameters)));
            }

            foreach (var grabber in grabbers)
            {
                // Each grabber takes the first waiting camera it accepts. Removing that camera
                // keeps a second grabber from taking it.
                var camera = _cameraLinkCameras.FirstOrDefault(grabber.TryAssociateCamera);
                if (camera != null)
                {
                    _cameraLinkCameras.Remove(camera);
                    _cameras.Add(grabber);
                }
                else
                {
                    grabber.Dispose();
                }
            }
        }

        /// <summary>
        /// The Sapera resources of the type, as server name and resource index.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, int>> FindSaperaResources(SapManager.ResourceType type)
        {
            // The enumeration is lazy: servers are queried only as the caller iterates, so Sapera
            // errors surface inside the caller's TryAdd. The server count is re-read on each pass.
            for (var serverIndex = 0; serverIndex < SapManager.GetServerCount(); serverIndex++)
            {
                var server = SapManager.GetServerName(serverIndex);
                for (var index = 0; index < SapManager.GetResourceCount(server, type); index++)
                {
                    yield return new KeyValuePair<string, int>(server, index);
                }
            }
        }

        private void AddDirectShowCameras()
        {
            var pars = _cameraParameters.DirectShowCameraParameters;
            for (var index = 0; index < WebCamera.CameraCount; index++)
            {
                var cameraIndex = index;
                // Each webcam index is tried on its own, so one failing webcam leaves the others
                // in place.
                TryAdd(ActiveCameraDeviceBrandType.DirectShow, () => _cameras.Add(new DirectShowCamera(cameraIndex, pars.DefaultWidth, pars.DefaultHeight,
                    pars.UseMaxResolution, (double)_cameraParameters.CameraDisplayParameters.DefaultCameraFPS)));
            }
        }

        /// <summary>
        /// One fake per sub-folder of the fake camera folder that holds images, or one for the
        /// folder itself when no sub-folder does. All fakes of a kind run on one frame index
        /// sequence, so they deliver the same frame numbers together.
        /// </summary>
        private void AddFakeCameras(bool highSpeed)
        {
            var folder = _cameraParameters.FakeCameraImageFolder;
            if (string.IsNullOrEmpty(folder)) return;

            var brand = highSpeed ? ActiveCameraDeviceBrandType.HighspeedFake : ActiveCameraDeviceBrandType.RegularFake;
            // Ordinal order keeps the fakes in the same order whatever the culture. Sub-folders
            // without a supported image are dropped.
            var imageFolders = Directory.GetDirectories(folder).OrderBy(dir => dir, StringComparer.Ordinal)
                .Where(dir => GetImageExtension(dir) != null).ToList();
            if (imageFolders.Count == 0)
            {
                // This fallback is used even when the folder itself holds no image. Its extension
                // then comes out as "*".
                imageFolders.Add(folder);
            }

            // The first fake is built with null and creates the sequence, and every later fake
            // joins it. If a fake fails to build, the token stays as it was, so the next fake
            // still joins the same sequence.
            FrameIndexSequenceGenerator syncToken = null;
            foreach (var imageFolder in imageFolders)
            {
                TryAdd(brand, () =>
                {
                    var extension = GetImageExtension(imageFolder) ?? "*";
                    var fake = highSpeed
                        ? new CameraFakeHighSpeed(FakeCameraFps, extension, imageFolder, syncToken)
                        : new CameraFake(FakeCameraFps, extension, imageFolder, syncToken);
                    syncToken = fake.SyncToken;
                    _cameras.Add(fake);
                });
            }
        }

        /// <summary>
        /// The extension (without the dot) that most image files of the folder have, or null if
        /// it holds no image.
        /// </summary>
        private static string GetImageExtension(string folder)
        {
            // Extensions are lower-cased so ".JPG" and ".jpg" count together. They are compared
            // with their dot, and Substring(1) then drops it. With 3 png and 1 tif files the
            // result is "png". On a tie, the extension met first in the file listing wins, since
            // GroupBy keeps first-seen order and OrderByDescending is stable.
            return Directory.GetFiles(folder)
                .Select(file => Path.GetExtension(file).ToLowerInvariant())
                .Where(ext => CameraFrameData.SupportedImageExtensions.Contains(ext))
                .GroupBy(ext => ext)
                .OrderByDescending(group => group.Count())
                .Select(group => group.Key.Substring(1))
                .FirstOrDefault();
        }
    }
}
