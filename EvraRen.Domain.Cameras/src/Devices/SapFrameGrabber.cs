/*
 * Pairs a Sapera frame-grabber acquisition, configured from a file, with a Camera Link camera
 * object that must be associated through `TryAssociateCamera` before opening. The grabber owns
 * image geometry, buffering and transfer. Exposure, gain, frame rate, device info, supported
 * features and sync calls are forwarded to the associated camera. OpenCamera opens the camera
 * first, then reads the grabber's window parameters into `_aoi` and builds the buffer.
 */
using System;
using System.Drawing;
using System.IO;
using DALSA.SaperaLT.SapClassBasic;

namespace EvraRen.Domain.Cameras.Devices
{
    internal sealed class SapFrameGrabber : SaperaBase, ICameraLinkFrameGrabber, IHardwareSynchronizable
    {
        #region Constructors

        /// <summary>
        /// The device index selects the acquisition device on the server. MaxFrameSize is taken
        /// from the configured active width and vertical height right after creation.
        /// </summary>
        public SapFrameGrabber(string serverName, int deviceIndex, string configFile)
        {
            _location = new SapLocation(serverName, deviceIndex);
            _acquisition = new SapAcquisition(_location, configFile);
            // The notification handler is attached before `Create`.
            _acquisition.AcqNotify += Acquisition_AcqNotify;
            if (!_acquisition.Create())
                throw new InvalidOperationException("Error during SapAcquisition creation!");

            int frameHeight;
            _acquisition.GetParameter(SapAcquisition.Prm.VHeight, out frameHeight);

            int frameWidth;
            _acquisition.GetParameter(SapAcquisition.Prm.HActive, out frameWidth);

            MaxFrameSize = new Size(frameWidth, frameHeight);
        }

        #endregion

        #region ICameraLinkFrameGrabber Members

        /// <summary>
        /// Only one association is allowed: a second call throws even if the earlier camera
        /// matched. A null camera throws only when none is associated yet.
        /// </summary>
        public bool TryAssociateCamera(ICameraLinkCamera camera)
        {
            if (_camera != null)
                throw new InvalidOperationException("Camera is already associated!");
            if (camera == null)
                throw new ArgumentNullException();

            // Matches when the grabber's serial port name appears anywhere in the camera's port
            // name, ignoring case; a camera port "COM3 (Link)" matches a grabber port "com3".
            bool associated = camera.SerialPortName.IndexOf(_acquisition.SerialPortName, StringComparison.OrdinalIgnoreCase) >= 0;

            if (associated)
                _camera = camera;

            return associated;
        }

        #endregion

        #region PropertyCamera Members

        private Rectangle _aoi;

        public override Rectangle AOI
        {
            get { return _aoi; }
            // Frees the buffer first, then rounds width, height and X down to the grabber's step
            // sizes, e.g. width 1001 with step 4 becomes 1000. Y is not rounded.
            set
            {
                ReleaseBufferAndTransfer();

                int widthIncrement;
                _acquisition.GetCapability(SapAcquisition.Cap.HWindowStep, out widthIncrement);

                int heightIncrement;
                _acquisition.GetCapability(SapAcquisition.Cap.VWindowStep, out heightIncrement);

                int offsetIncrement;
                _acquisition.GetCapability(SapAcquisition.Cap.HOffsetStep, out offsetIncrement);

                value.Width = value.Width - value.Width % widthIncrement;
                value.Height = value.Height - value.Height % heightIncrement;
                value.X = value.X - value.X % offsetIncrement;

                // Only width, height and horizontal offset are written. The first two writes pass
                // false and the last passes true, so the grabber applies the three changes
                // together on the final call.
                _acquisition.SetParameter(SapAcquisition.Prm.HActive, value.Width, false);
                _acquisition.SetParameter(SapAcquisition.Prm.VHeight, value.Height, false);
                _acquisition.SetParameter(SapAcquisition.Prm.HFrontPorch, value.X, true);

                _aoi = value;
                // The associated camera receives the same rounded rectangle, so this setter
                // requires `_camera` to be set.
                _camera.AOI = _aoi;
                InitializeBufferAndTransfer();
                FirePropertyChanged(LiveCameraPropertyName.AOI);
            }
        }

        public override DeviceCameraInfo DeviceCameraInfo
        {
            get
            {
                // Combines the Camera Link flag with the camera's own brand by bitwise OR, and
                // reuses the camera's id and name.
                int brandType = (int)ActiveCameraDeviceBrandType.CameraLink | (int)_camera.DeviceCameraInfo.BrandType;
                string id = _camera.DeviceCameraInfo.CameraId;
                string name = _camera.DeviceCameraInfo.CameraName;

                return new DeviceCameraInfo((ActiveCameraDeviceBrandType)brandType, id, true, name, false, 0);
            }
        }

        public override CameraSupportedFeature SupportedFeaturesWhenOpen
        {
            get { return _camera.SupportedFeaturesWhenOpen; }
        }

        public override DecimalValueAndRange ShutterMs
        {
            get { return _camera.ShutterMs; }
            set
            {
                _camera.ShutterMs = value;
                FirePropertyChanged(LiveCameraPropertyName.ShutterMs);
            }
        }

        public override DecimalValueAndRange GainISO
        {
            get { return _camera.GainISO; }
            set
            {
                _camera.GainISO = value;
                FirePropertyChanged(LiveCameraPropertyName.GainISO);
            }
        }

        protected override DecimalValueAndRange GetFps()
        {
            return _camera.FPS;
        }

        protected override void SetFpsToCamera(decimal fps)
        {
            // Only Value is set; the range fields are left at their defaults.
            _camera.FPS = new DecimalValueAndRange { Value = fps };
            FirePropertyChanged(LiveCameraPropertyName.FPS);
        }

        public override CameraDataFlowInfo GetEstimatedDataFlowInfo()
        {
            // Uses the base estimate only when the camera supports data-flow evaluation; otherwise
            // an empty info object is returned.
            return _camera.SupportsDataFlowEvaluation ? base.GetEstimatedDataFlowInfo() : new CameraDataFlowInfo();
        }

        /// <summary>
        /// Requires an associated camera and a closed device. The camera is opened before the
        /// grabber builds its buffer. The AOI comes from the grabber's active width, vertical
        /// height and the two front-porch parameters.
        /// </summary>
        public override void OpenCamera()
        {
            if (_camera == null)
                throw new InvalidOperationException("A Camera Link camera must be set!");
            if (IsOpen)
                throw new IOException("Camera device is already opened!");

            _camera.OpenCamera();

            int width;
            _acquisition.GetParameter(SapAcquisition.Prm.HActive, out width);

            int height;
            _acquisition.GetParameter(SapAcquisition.Prm.VHeight, out height);

            int offsetX;
            _acquisition.GetParameter(SapAcquisition.Prm.HFrontPorch, out offsetX);

            int offsetY;
            _acquisition.GetParameter(SapAcquisition.Prm.VFrontPorch, out offsetY);

            _aoi = new Rectangle(offsetX, offsetY, width, height);

            InitializeBufferAndTransfer();
            IsOpen = true;
        }

        /// <summary>
        /// Grabber buffer and transfer are released before the camera itself is closed.
        /// </summary>
        public override void CloseCamera()
        {
            base.CloseCamera();
            _camera.CloseCamera();
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// The base closes and frees the location first; then the acquisition is destroyed,
        /// disposed and nulled, so a repeated call skips it.
        /// </summary>
        protected override void Release()
        {
            base.Release();

            if (_acquisition != null)
            {
                if (_acquisition.Initialized)
                    _acquisition.Destroy();
                ((SapManager)_acquisition).Dispose();
                _acquisition = null;
            }
        }

        #endregion

        #region Private Members

        private SapAcquisition _acquisition;

        private ICameraLinkCamera _camera;

        #endregion

        #region IHardwareSynchronizable Members

        /// <summary>
        /// Every sync member delegates to the associated camera, so support depends on that
        /// camera's implementation.
        /// </summary>
        public CameraSyncMode SupportedSyncModes
        {
            get { return _camera.SupportedSyncModes; }
        }

        public void SetFwBusSyncOn(bool broadcast)
        {
            _camera.SetFwBusSyncOn(broadcast);
        }

        public void SetMasterSyncOn(MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
        {
            _camera.SetMasterSyncOn(masterPars, slavePars);
        }

        public void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            _camera.SetSlaveSyncOn(slavePars);
        }

        public void SetExternalSyncOn(SlaveCameraTriggerParameters slavePars)
        {
            _camera.SetExternalSyncOn(slavePars);
        }

        public void SetSyncOff()
        {
            _camera.SetSyncOff();
        }

        #endregion

        protected override bool CameraTimestampSupported
        {
            // Camera time is reported only when the grabber provides timestamps.
            get { return _acquisition.TimeStampAvailable; }
        }

        protected override SapTransfer CreateTransfer(SapBuffer buffer)
        {
            // Connects the acquisition to the buffer created by `InitializeBufferAndTransfer`.
            return new SapAcqToBuf(_acquisition, _buffer);
        }

        private void Acquisition_AcqNotify(object sender, SapAcqNotifyEventArgs e)
        {
        }
    }
}
