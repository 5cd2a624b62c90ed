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
using ManagedCameraLib;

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
        private readonly CameraParameters _cameraParameters;
        private readonly DeferredErrorLogger _encounteredErrors;

        public CameraLibrary(ActiveCameraDevices activeDevices, CameraParameters cameraParameters, DeferredErrorLogger encounteredErrors)
        {
            if (activeDevices == null) throw new ArgumentNullException("activeDevices");
            if (cameraParameters == null) throw new ArgumentNullException("cameraParameters");
            if (encounteredErrors == null) throw new ArgumentNullException("encounteredErrors");

            _cameraParameters = cameraParameters;
            _encounteredErrors = encounteredErrors;

            var finders = new Dictionary<ActiveCameraDeviceBrandType, Action>
            {
                { ActiveCameraDeviceBrandType.Null, AddNullCamera },
                { ActiveCameraDeviceBrandType.DirectShow, AddDirectShowCameras },
                { ActiveCameraDeviceBrandType.RegularFake, () => AddFakeCameras(false) },
                { ActiveCameraDeviceBrandType.HighspeedFake, () => AddFakeCameras(true) },
            };

            foreach (var finder in finders.Where(item => activeDevices.EnabledBrands.HasFlag(item.Key)))
            {
                TryAdd(finder.Key, finder.Value);
            }
        }

        public ICollection<CameraBase> Cameras
        {
            get { return new ReadOnlyCollection<CameraBase>(_cameras); }
        }

        /// <summary>
        /// Adds the camera that delivers timer frames with no data; a library holds one at most.
        /// </summary>
        public void AddNullCamera()
        {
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
        }

        /// <summary>
        /// Whether the exception comes from a camera driver or SDK.
        /// </summary>
        public static bool IdentifyCameraException(Exception ex)
        {
            return ex is MultiCameraException
                || ex is CameraException;
        }

        public void Dispose()
        {
            foreach (var camera in _cameras)
            {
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
        }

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

        private void AddDirectShowCameras()
        {
            var pars = _cameraParameters.DirectShowCameraParameters;
            for (var index = 0; index < WebCamera.CameraCount; index++)
            {
                var cameraIndex = index;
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
            var imageFolders = Directory.GetDirectories(folder).OrderBy(dir => dir, StringComparer.Ordinal)
                .Where(dir => GetImageExtension(dir) != null).ToList();
            if (imageFolders.Count == 0)
            {
                imageFolders.Add(folder);
            }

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
