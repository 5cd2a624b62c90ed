/*
 * Presents the cameras of one scene as a single property camera. Getters, frame size and running
 * state come from the main camera, initially the first one, while setters write the same value to
 * every camera in the group. Feature flags are the intersection of all cameras' flags, with AOI
 * size and position removed when any camera is shared with another scene. Start/stop and
 * property-change events come from the main camera only, are re-raised with the group as sender,
 * and are re-attached when the main camera changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras
{
    /// <summary>
    /// PropertyCameraGroup on one scene.
    /// Only one IR camera.
    /// </summary>
    internal sealed class PropertyCameraGroup : IPropertyCameras
    {
        internal PropertyCameraGroup(bool anyCameraShared, params IPropertyCamera[] cameras)
        {
            if (cameras == null) throw new ArgumentNullException("cameras");
            if (cameras.Length == 0) throw new ArgumentException("cameras array cannot be empty.");
            if (cameras.Any(item => item == null)) throw new ArgumentNullException("cameras");
            // Distinct uses the cameras' default equality, so the same instance passed twice is
            // rejected.
            if (cameras.Distinct().Count() != cameras.Length) throw new ArgumentException("All cameras must be unique.");
            // Allowing at most one infrared camera lets SingleOrDefault below return it or null
            // without throwing.
            if (cameras.Count(c => c is IInfraCamera) > 1) throw new ArgumentException("Only single IR camera is allowed per scene.");

            // anyCameraShared affects only the reported feature flags, through DisableAoiIfNeeded.
            _aoiDisabled = anyCameraShared;
            _cameras = cameras;
            _mainGroupCameraIndex = 0;
            this.InfraCamera = cameras.OfType<IInfraCamera>().SingleOrDefault();
            RegisterEvents();
        }

        private void RegisterEvents()
        {
            // Handlers are attached to the main camera only; UnregisterEvents must run while
            // _mainGroupCameraIndex still points at that same camera.
            this.MainGroupCamera.StartingOrStopping += MasterCamera_StartingOrStopping;
            this.MainGroupCamera.PropertyChanged += MasterCamera_PropertyChanged;
        }

        private void UnregisterEvents()
        {
            this.MainGroupCamera.StartingOrStopping -= MasterCamera_StartingOrStopping;
            this.MainGroupCamera.PropertyChanged -= MasterCamera_PropertyChanged;
        }

        private void MasterCamera_PropertyChanged(object sender, LiveCameraPropertyName args)
        {
            // Re-raises with the group as sender, so listeners see the group rather than the
            // individual camera.
            this.PropertyChanged.SafeInvoke(this, args);
        }

        private void MasterCamera_StartingOrStopping(object sender, EventArgs e)
        {
            StartingOrStopping.SafeInvoke(this);
        }

        private readonly bool _aoiDisabled;
        private readonly IPropertyCamera[] _cameras;
        private int _mainGroupCameraIndex;

        public void Dispose()
        {
            UnregisterEvents();
        }

        public IReadOnlyList<IPropertyCamera> Cameras { get { return _cameras; } }

        public IInfraCamera InfraCamera { get; private set; }

        private IPropertyCamera MainGroupCamera { get { return _cameras[_mainGroupCameraIndex]; } }

        public DeviceCameraInfo DeviceCameraInfo
        {
            get
            {
                // Builds a new composite info on every call. Names and ids are each followed by a
                // space, so ids A and B give "A B ". The group is available only if every camera
                // is, and brand types are combined with bitwise OR.
                var totalName = "";
                var totalCameraId = "";
                var totalAvailable = true;
                foreach (var camera in _cameras)
                {
                    totalName = totalName + camera.DeviceCameraInfo.CameraName + " ";
                    totalCameraId = totalCameraId + camera.DeviceCameraInfo.CameraId + " ";
                    totalAvailable = totalAvailable && camera.DeviceCameraInfo.IsAvailable;
                }

                return new DeviceCameraInfo(_cameras.Select(cam => cam.DeviceCameraInfo.BrandType).EnumsBitOr(), totalCameraId, totalAvailable, totalName, false, 0);
            }
        }

        public CameraSupportedFeature SupportedFeaturesWhenOpen
        {
            get
            {
                // Bitwise AND keeps only the features that every camera in the group supports.
                var features = _cameras.Select(cam => cam.SupportedFeaturesWhenOpen).EnumsBitAnd();
                features = DisableAoiIfNeeded(features);

                return features;
            }
        }

        public CameraSupportedFeature SupportedFeaturesWhenRunning
        {
            get
            {
                var features = _cameras.Select(cam => cam.SupportedFeaturesWhenRunning).EnumsBitAnd();
                features = DisableAoiIfNeeded(features);

                return features;
            }
        }

        private CameraSupportedFeature DisableAoiIfNeeded(CameraSupportedFeature features)
        {
            // XOR after HasFlag clears a bit that is set: flags AoiSize|AoiPosition|X in a shared
            // group leave only X.
            if (_aoiDisabled && features.HasFlag(CameraSupportedFeature.AoiSize))
            {
                features ^= CameraSupportedFeature.AoiSize;
            }
            if (_aoiDisabled && features.HasFlag(CameraSupportedFeature.AoiPosition))
            {
                features ^= CameraSupportedFeature.AoiPosition;
            }
            return features;
        }

        public DecimalValueAndRange ShutterMs
        {
            get { return this.MainGroupCamera.ShutterMs; }
            set { _cameras.ForEach(cam => cam.ShutterMs = value); }
        }

        public DecimalValueAndRange GainISO
        {
            get { return this.MainGroupCamera.GainISO; }
            set { _cameras.ForEach(cam => cam.GainISO = value); }
        }

        public DecimalValueAndRange FPS
        {
            get { return this.MainGroupCamera.FPS; }
            set { _cameras.ForEach(cam => cam.FPS = value); }
        }

        public DecimalValueAndRangeItems HighSNR
        {
            get { return this.MainGroupCamera.HighSNR; }
            set { _cameras.ForEach(cam => cam.HighSNR = value); }
        }

        public Rectangle AOI
        {
            get { return this.MainGroupCamera.AOI; }
            set { _cameras.ForEach(cam => cam.AOI = value); }
        }

        public CameraDataFlowInfo GetEstimatedDataFlowInfo()
        {
            // Uses the main camera's current FPS. If it has none, an empty info is returned;
            // otherwise that FPS and each camera's estimate go to CameraDataFlowInfo.Aggregate.
            var currentFPS = MainGroupCamera.GetEstimatedDataFlowInfo().CurrentFPS;
            return currentFPS != null ? CameraDataFlowInfo.Aggregate(currentFPS.Value, this.Cameras.Select(cam => cam.GetEstimatedDataFlowInfo())) : new CameraDataFlowInfo();
        }

        public void ShowConfigDialog()
        {
            // Opens the configuration dialog of every camera in turn.
            _cameras.ForEach(cam => cam.ShowConfigDialog());
        }

        public Size MaxFrameSize
        {
            get { return this.MainGroupCamera.MaxFrameSize; }
        }

        public bool IsRunning { get { return this.MainGroupCamera.IsRunning; } }

        public event EventHandler StartingOrStopping;

        public event TypeSafePropertyChangedEventHandler<LiveCameraPropertyName> PropertyChanged;

        /// <summary>
        /// Change master camera when master camera is removed and re connected with different camera id.
        /// In that case master camera pointer and event should be changed.
        /// </summary>
        public void ChangeMasterCameraInGroup(string cameraId)
        {
            if (!ContainsMasterCamera(cameraId))
                throw new ArgumentException("cameraId does not exists in this PropertyCameraGroup");

            // Matching is by exact id. Handlers are detached from the old main camera before the
            // index moves; otherwise they would stay attached to it and could no longer be
            // removed.
            var cam = _cameras.First(camera => camera.DeviceCameraInfo.CameraId == cameraId);
            UnregisterEvents();
            _mainGroupCameraIndex = _cameras.ToList().IndexOf(cam);
            RegisterEvents();
        }

        /// <summary>
        /// Check if a camera with the camera id is in this PropertyCameraGroup
        /// </summary>
        public bool ContainsMasterCamera(string cameraId)
        {
            // Checks every camera of the group, not only the current main camera.
            return _cameras.FirstOrDefault(c => c.DeviceCameraInfo.CameraId == cameraId) != null;
        }
    }
}
