/*
 * Opens a chosen set of cameras from a camera library, applies each camera's settings, and wraps
 * the cameras in a multi-frame source and a synchronized set. It also exposes scene groups that
 * drive several cameras as one. The private constructor first builds the source from the
 * de-duplicated camera infos of all groups, then builds one PropertyCameraGroup per group from the
 * opened cameras. StartAll and StopAll handle synchronized cameras before the rest and reset the
 * source around them. Dispose releases the source and detaches every group from its main camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EvraRen.Domain.Cameras.Devices.HighSpeed;
using EvraRen.Utilities;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

namespace EvraRen.Domain.Cameras
{
    public sealed class OpenedCameraSet : IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly PropertyCameraGroup[] _cameraGroups;

        /// <summary>
        /// groups holds one array of camera infos per scene; a camera id may appear in several
        /// scenes but only once within a scene.
        /// </summary>
        private OpenedCameraSet(CameraLibrary cameraLibrary, DeviceCameraInfo[][] groups, int bufferSize, bool previewOnly)
        {
            if (cameraLibrary == null) throw new ArgumentNullException("cameraLibrary");
            if (groups == null) throw new ArgumentNullException("groups");

            // Cameras are opened and configured once per unique id, so a camera listed in two
            // groups uses the settings of its first occurrence.
            MultiCamera = CreateMultiCameraUsingCameraIds(cameraLibrary.Cameras, ExtractUniqueCameraInfos(groups), bufferSize, previewOnly);
            SyncedCameras = new SyncedCameraSet(MultiCamera.Cameras);

            // Called only after the cameras have been opened and configured above.
            cameraLibrary.AdjustOpenedAvtCamerasBusLoadIfAny();

            // Create groups.
            _cameraGroups = new PropertyCameraGroup[groups.Length];
            for (var iGroup = 0; iGroup < groups.Length; iGroup++)
            {
                // Check if cameras are unique.
                if (groups[iGroup].DistinctBy(info => info.CameraId).Count() != groups[iGroup].Length)
                    throw new InvalidOperationException("All camera ids in one group must be unique.");

                // Check if individual camera can be shared in multiple scenes.
                var allOpenedCams = MultiCamera.Cameras.Cast<IPropertyCamera>();
                // Maps each info of this group to the opened camera object with the same id; First
                // throws if an id is not among the opened cameras.
                var cams = groups[iGroup].Select(info => allOpenedCams.First(item => item.DeviceCameraInfo.CameraId.Equals(info.CameraId))).ToArray();
                // A camera counts as shared when more than one group lists its id. For groups
                // [[A,B],[B,C]] both groups contain B, so both get anyShared true and report no
                // AOI features.
                var anyShared = cams.Any(cam => groups.Count(group => group.Any(item => cam.DeviceCameraInfo.CameraId.Equals(item.CameraId))) > 1);

                _cameraGroups[iGroup] = new PropertyCameraGroup(anyShared, cams);
            }
        }

        public void Dispose()
        {
            // The source is disposed before the groups; each group's Dispose only detaches its
            // event handlers from its main camera.
            MultiCamera.Dispose();
            MultiCamera = null;

            for (var c = 0; c < _cameraGroups.Length; c++)
            {
                _cameraGroups[c].Dispose();
                _cameraGroups[c] = null;
            }
        }

        public static OpenedCameraSet CreateForSpecifiedCameras(CameraLibrary cameraLibrary, DeviceCameraInfo[][] groups, int bufferSize, bool previewOnly)
        {
            return new OpenedCameraSet(cameraLibrary, groups, bufferSize, previewOnly);
        }

        /// <summary>
        /// Opens every connected camera as one group in preview mode, so unavailable cameras are
        /// kept rather than rejected.
        /// </summary>
        public static OpenedCameraSet CreateForAllCameras(CameraLibrary cameraLibrary, CameraParameters cameraParameters)
        {
            if (cameraLibrary == null) throw new ArgumentNullException("cameraLibrary");
            if (cameraParameters == null) throw new ArgumentNullException("cameraParameters");

            try
            {
                DeviceCameraInfo[] cameraInfos = cameraLibrary.GetConnectedCamerasInfo();
                // Marks available cameras essential and unavailable ones non-essential before they
                // reach the multi-frame source.
                cameraInfos.ForEach(item => item.IsEssential = item.IsAvailable);

                int bufferSize = cameraParameters.CameraFrameInputBufferSize;
                return new OpenedCameraSet(cameraLibrary, new[] { cameraInfos }, bufferSize, true);
            }
            catch (Exception ex)
            {
                // Any failure, including argument or camera exceptions from the constructor, is
                // logged as a warning and becomes a null result, so callers must check for null.
                _log.Warn(ex.Message);
                return null;
            }
        }

        public MultiFrameSource MultiCamera { get; private set; }

        public SyncedCameraSet SyncedCameras { get; private set; }

        /// <summary>
        /// Each group implements IPropertyCameras, so the array is returned directly as a read-only
        /// list.
        /// </summary>
        public IReadOnlyList<IPropertyCameras> PropertyCameras { get { return _cameraGroups; } }

        public bool IsRunning { get; private set; }

        public int HighSpeedCameraCount { get { return MultiCamera.HighSpeedCameraCount; } }

        public void StartAll()
        {
            // The source is reset before any camera starts, and StopAll resets it again after all
            // cameras are stopped.
            MultiCamera.Reset();

            // Synced cameras first
            SyncedCameras.StartAllSynchronized();

            // Immediately after that sync'ed cameras (das / avt / xenics)
            this.MultiCamera.Cameras
                .Where(cam => cam.IsOpen && !cam.IsRunning)
                .ForEach(cam => cam.RequestStart());

            IsRunning = true;
        }

        public void StopAll()
        {
            SyncedCameras.StopAllSynchronized();

            // Immediately after that sync'ed cameras (das / avt / uEye)
            this.MultiCamera.Cameras
                .Where(cam => cam.IsOpen && cam.IsRunning)
                .ForEach(cam => cam.RequestStop());

            // Reset runs only after every stop request has been issued.
            MultiCamera.Reset();

            IsRunning = false;
        }

        public void SetComputerTimestampCorrectionEnabled(bool value)
        {
            MultiCamera.Cameras.ForEach(cam => cam.SetComputerTimestampCorrectionEnabled(value));
        }

        public IReadOnlyList<CameraDataFlowInfo> GetTotalEstimatedDataFlowInfos()
        {
            // Returns one entry per scene group, not per camera; each group aggregates its own
            // cameras.
            return this.PropertyCameras.Select(cam => cam.GetEstimatedDataFlowInfo()).ToArray();
        }

        public IHighSpeedCameraGroup GetHighSpeedCameras()
        {
            var cameras = this.MultiCamera.Cameras.OfType<IHighSpeedCamera>().ToList();
            // Returns null rather than an empty group when no opened camera is a high-speed
            // camera.
            return cameras.Count == 0 ? null : new HighSpeedCameraGroup(cameras);
        }

        // Returns the real FPS value from all essential cameras (min value, not sum).
        public double RealFPS
        {
            get
            {
                // Each group's FPS is read from its main camera, and the smallest is taken, so
                // groups at 30 and 60 give 30.
                return PropertyCameras.Where(cam => cam.DeviceCameraInfo.IsEssential).Min(cam => (double)cam.FPS.Value);
            }
        }

        // This method is added for migration from one SDK to other while keeping current camera settings.
        public void ValidateCameraParameters(DeviceCameraInfo[][] groups)
        {
            var cameraInfos = ExtractUniqueCameraInfos(groups);

            foreach (var camera in PropertyCameras)
            {
                // A group's CameraId is its cameras' ids joined with trailing spaces, such as "A B
                // ", so StartsWith matches the info whose id begins it. A group with no matching
                // info throws.
                var cInfo = cameraInfos.FirstOrDefault(item => camera.DeviceCameraInfo.CameraId.StartsWith(item.CameraId));
                if (cInfo == null)
                    throw new MultiCameraException("All camera infos must be specified.");

                // Each setting is written only when specified and different. The group setter
                // writes every camera, and the readback comes from the main camera.
                if (!cInfo.AOI.IsEmpty && camera.AOI != cInfo.AOI)
                {
                    camera.AOI = cInfo.AOI;
                    // A readback that still differs is only logged as a warning, and the loop
                    // continues with the next setting.
                    if (camera.AOI != cInfo.AOI)
                        _log.Warn("AOI mismatch in camera " + cInfo.CameraId + "!");
                }

                if (cInfo.GainIso != null && camera.GainISO.Value != cInfo.GainIso.Value)
                {
                    camera.GainISO = new DecimalValueAndRange { Value = cInfo.GainIso.Value };
                    if (camera.GainISO.Value != cInfo.GainIso.Value)
                        _log.Warn("Gain mismatch in camera " + cInfo.CameraId + "!");
                }

                // Zero or negative shutter and FPS values mean not specified, so the camera's
                // values are left as they are.
                if (cInfo.ShutterMs > 0 && camera.ShutterMs.Value != cInfo.ShutterMs)
                {
                    camera.ShutterMs = new DecimalValueAndRange { Value = cInfo.ShutterMs };
                    if (camera.ShutterMs.Value != cInfo.ShutterMs)
                        _log.Warn("Shutter mismatch in camera " + cInfo.CameraId + "!");
                }

                if (cInfo.RequestedFPS > 0 && camera.FPS.Value != cInfo.RequestedFPS)
                {
                    camera.FPS = new DecimalValueAndRange { Value = cInfo.RequestedFPS };
                    if (camera.FPS.Value != cInfo.RequestedFPS)
                        _log.Warn("FPS mismatch in camera " + cInfo.CameraId + "!");
                }
            }
        }

        /// <param name="previewOnly">Ture이면 카메라가 연결이 되어 있지 않아도 Error를 뿜지 않음</param>
        private static MultiFrameSource CreateMultiCameraUsingCameraIds(ICollection<CameraBase> cameraPool, DeviceCameraInfo[] cameraInfos, int bufferSize, bool previewOnly)
        {
            // usedCameras and isEssential are parallel arrays indexed like cameraInfos, and both
            // go to the multi-frame source in that order.
            var usedCameras = new CameraBase[cameraInfos.Length];
            var isEssential = new bool[cameraInfos.Length];

            for (var iCamera1 = 0; iCamera1 < cameraInfos.Length; iCamera1++)
            {
                var cameraInfo = cameraInfos[iCamera1];
                if (cameraInfo == null)
                    throw new MultiCameraException("All camera infos must be specified.");

                // Lookup is by exact id over the whole library; an id with no camera throws.
                var theCamera = cameraPool.FirstOrDefault(cam => cam.DeviceCameraInfo.CameraId.Equals(cameraInfo.CameraId));
                if (theCamera == null)
                    throw new MultiCameraException("The camera with id " + cameraInfo.CameraId + " has not been found.");

                // available 하면 open / AOI / shutter / rate.
                // 하나라도 available 하지 않으면 이번에 실행시킬 수 없다는 것. (previewOnly이면 무시하고 넘어감)
                if (theCamera.DeviceCameraInfo.IsAvailable)
                {
                    if (!theCamera.IsOpen)
                        theCamera.OpenCamera();

                    // A running camera is stopped, so the settings below are written to a stopped
                    // camera.
                    if (theCamera.IsRunning)
                        theCamera.RequestStop();

                    // Each setting is applied only when the info specifies it: a non-empty AOI, a
                    // non-null gain, or a positive shutter or FPS.
                    if (!cameraInfo.AOI.IsEmpty)
                        theCamera.AOI = cameraInfo.AOI;

                    if (cameraInfo.GainIso != null)
                        theCamera.GainISO = new DecimalValueAndRange { Value = cameraInfo.GainIso.Value };

                    if (cameraInfo.ShutterMs > 0)
                        theCamera.ShutterMs = new DecimalValueAndRange { Value = cameraInfo.ShutterMs };

                    if (cameraInfo.RequestedFPS > 0)
                        theCamera.FPS = new DecimalValueAndRange { Value = cameraInfo.RequestedFPS };

                    if (cameraInfo.ThermalCameraInfo != null)
                    {
                        // The cast throws InvalidCastException if an info carries thermal settings
                        // for a camera that does not implement IInfraCamera.
                        var infraCam = (IInfraCamera)theCamera;
                        infraCam.ShownTemperatures = cameraInfo.ThermalCameraInfo.ShownTemperatures;
                        // Calibration is loaded before the ambient, atmosphere, emissivity and
                        // transmittance values are set.
                        if (cameraInfo.ThermalCameraInfo.CalibrationFilePath != null)
                            infraCam.LoadCalibration(cameraInfo.ThermalCameraInfo.CalibrationFilePath);
                        infraCam.AmbientTemperature = cameraInfo.ThermalCameraInfo.AmbientTemperature;
                        infraCam.AtmosphereTemperature = cameraInfo.ThermalCameraInfo.AtmosphereTemperature;
                        infraCam.Emissivity = cameraInfo.ThermalCameraInfo.Emissivity;
                        infraCam.Transmittance = cameraInfo.ThermalCameraInfo.Transmittance;
                    }
                }
                else
                {
                    if (!previewOnly)
                        throw new MultiCameraException("The camera with id " + cameraInfo.CameraId + " is no longer available.");
                }

                // In preview mode an unavailable camera is still added, unopened and unconfigured,
                // so the arrays keep one slot per info.
                usedCameras[iCamera1] = theCamera;
                isEssential[iCamera1] = cameraInfo.IsEssential;

                if (!previewOnly)
                    _log.Info(string.Format("The camera {0} with id {1} successfully assigned. ({2})", cameraInfo.CameraName, cameraInfo.CameraId, cameraInfo.BrandType));
            }

            // Every library camera not used in this set is stopped if running and then closed, so
            // only this set's cameras stay open.
            foreach (var camera in cameraPool.Except(usedCameras))
            {
                if (!camera.IsOpen)
                    continue;
                if (camera.IsRunning)
                    camera.RequestStop();
                camera.CloseCamera();
            }

            return new MultiFrameSource(usedCameras, isEssential, bufferSize, !previewOnly);
        }

        private static DeviceCameraInfo[] ExtractUniqueCameraInfos(DeviceCameraInfo[][] groups)
        {
            // Flattens all groups and keeps the first info for each camera id, so [[A,B],[B,C]]
            // yields A, B, C.
            return groups.SelectMany(info => info)
                .DistinctBy(info => info.CameraId)
                .ToArray();
        }
    }
}
