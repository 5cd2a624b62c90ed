/*
 * Base class for physical cameras: subclasses supply opening, closing, start/stop, release and
 * device FPS access. This class adds a software crop (the virtual AOI), optional correction of
 * computer timestamps and data-flow estimates. Frames from the subclass enter through
 * FireNewFrameEvent, which corrects the timestamp, crops to the virtual AOI when one is set, and
 * raises NewFrame. RequestStart fills the cached FPS and AOI size that GetEstimatedDataFlowInfo
 * reads, and property changes made while running refresh those caches. One lock guards the virtual
 * AOI for the AOI property, the applicability check and the frame path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using log4net;
using EvraRen.Domain.Cameras.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.Cameras
{
    public abstract class CameraBase : IPhysicalCamera
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Turns frame ids and computer clock readings into corrected timestamps. It is reset
        /// whenever correction is toggled or the camera starts, so the next frame begins a new
        /// sequence.
        /// </summary>
        private readonly CameraTimestampCorrector _timestampCorrector = new CameraTimestampCorrector();
        /// <summary>
        /// Guards _virtualAOI. Rectangle.Empty means no software crop, so frames pass at full size;
        /// a non-empty rectangle is in full-frame pixel coordinates.
        /// </summary>
        private readonly object _virtualAoiLock = new object();
        private Rectangle _virtualAOI = Rectangle.Empty;

        private bool _computerTimestampCorrectionEnabled;

        #region Abstract methods and properties

        public abstract void OpenCamera();
        public abstract void CloseCamera();
        public abstract DeviceCameraInfo DeviceCameraInfo { get; }

        protected abstract void OnRequestStart();
        protected abstract void OnRequestStop();
        protected abstract void Release();

        #endregion

        #region Public properties and methods

        /// <summary>
        /// Disposal only delegates to the subclass Release; it does not call RequestStop or
        /// CloseCamera itself.
        /// </summary>
        public void Dispose()
        {
            Release();
        }

        public virtual bool IsOpen { get; protected set; }
        
        private bool _isRunning;
        public bool IsRunning
        {
            get { return _isRunning; }
            // Raises StartingOrStopping on every assignment, even when the value does not change.
            protected set
            {
                _isRunning = value;
                StartingOrStopping.SafeInvoke(this);
            }
        }

        public void SetComputerTimestampCorrectionEnabled(bool enabled)
        {
            // Resetting only on a real change keeps an ongoing correction sequence intact when the
            // same value is set again.
            if (_computerTimestampCorrectionEnabled != enabled)
            {
                _computerTimestampCorrectionEnabled = enabled;
                _timestampCorrector.ResetForFirstFrame();
            }
        }

        public void RequestStart()
        {
            // The caches are filled before the subclass starts, so GetEstimatedDataFlowInfo
            // reflects the settings the run begins with.
            RefreshFpsCache();
            RefreshAoiCache();

            _timestampCorrector.ResetForFirstFrame();
            OnRequestStart();
        }

        public void RequestStop()
        {
            // Failures are logged and swallowed, so callers such as the FPS setter cannot tell a
            // failed stop from a successful one.
            try
            {
                OnRequestStop();
            }
            catch (Exception e)
            {
                _log.Error("Failed to stop the specified camera!", e);
            }
        }

        private bool VirtualAoiApplicable
        {
            get
            {
                // C# locks are reentrant, so calling this while AOI or FireNewFrameEvent already
                // holds the same lock does not deadlock.
                lock (_virtualAoiLock)
                {
                    return _virtualAOI != Rectangle.Empty;
                }
            }
        }

        /// <summary>
        /// ROI with zero origin and AOI.Size = MaxAOI.Size.
        /// </summary>
        protected Rectangle MaxAOI
        {
            get { return new Rectangle(new Point(0, 0), MaxFrameSize); }
        }
        #endregion

        #region IPhysicalCamera +  related IDataFlowProvider, IPropertyCamera

        public event EventHandler<CameraSingleFrameEventArgs> NewFrame;

        public virtual CameraSupportedFeature SupportedFeaturesWhenOpen
        {
            get { return CameraSupportedFeature.AoiSize | CameraSupportedFeature.AoiPosition; }
        }

        public virtual CameraSupportedFeature SupportedFeaturesWhenRunning
        {
            get { return SupportedFeaturesWhenOpen & (CameraSupportedFeature.ShutterMs | CameraSupportedFeature.GainISO); }
        }

        public virtual Size MaxFrameSize { get; protected set; }

        public virtual DecimalValueAndRange ShutterMs
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public virtual DecimalValueAndRange GainISO
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Frame rate (capture/acquisition rate).
        /// </summary>
        /// <exception cref="NotSupportedException">If <see cref="IsOpen"/> is <b>false</b>.</exception>
        public DecimalValueAndRange FPS
        {
            get
            {
                if (!IsOpen) throw new NotSupportedException("Cannot query FPS property, camera closed.");

                return GetFps();
            }
            set
            {
                if (!IsOpen) throw new NotSupportedException("Cannot set FPS property, camera closed.");

                bool isStopped = false;
                // Cameras that cannot change frame rate while running are stopped, reconfigured
                // and restarted. The restart also refreshes the caches and resets timestamp
                // correction.
                if (IsRunning && !SupportedFeaturesWhenRunning.HasFlag(CameraSupportedFeature.FPS))
                {
                    RequestStop();
                    isStopped = true;
                }

                var originalFps = GetFps();
                // Requests above the camera maximum are clamped: with Maximum 60, a value of 120
                // is sent as 60. Values below the minimum are passed through unchanged.
                SetFpsToCamera(value.Value < originalFps.Maximum ? value.Value : originalFps.Maximum);

                if (isStopped)
                {
                    RequestStart();
                }
            }
        }

        public virtual DecimalValueAndRangeItems HighSNR
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public virtual Rectangle AOI
        {
            get 
            { 
                lock (_virtualAoiLock)
                {
                    return VirtualAoiApplicable ? _virtualAOI : MaxAOI; 
                }
            }
            set
            {
                bool fireVirtualAoiChanged = false;
                lock (_virtualAoiLock)
                {
                    // Setting the full frame clears the virtual AOI, so a full-size request takes
                    // the uncropped path in FireNewFrameEvent instead of copying every frame.
                    if (value == MaxAOI)
                    {
                        value = Rectangle.Empty;
                    }

                    if (_virtualAOI != value)
                    {
                        _virtualAOI = value;
                        fireVirtualAoiChanged = true;
                    }
                }

                // The event is raised after the lock is released, so handlers run without holding
                // it.
                if (fireVirtualAoiChanged) FirePropertyChanged(LiveCameraPropertyName.AOI);
            }
        }

        /// <summary>
        /// Returns requested frame rate if the camera is open. Otherwise returns 0 frames per second.
        /// </summary>
        public virtual CameraDataFlowInfo GetEstimatedDataFlowInfo()
        {
            // A closed camera reports zero frame size and no FPS.
            if (!IsOpen) return new CameraDataFlowInfo();

            // Frame size in bytes is the AOI area at one byte per pixel: a cached 640x480 AOI
            // gives 307200 bytes.
            return new CameraDataFlowInfo(_cachedAoi.Width*_cachedAoi.Height, _cachedFps);
        }

        public virtual void ShowConfigDialog()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Local events

        public event EventHandler StartingOrStopping;

        public event TypeSafePropertyChangedEventHandler<LiveCameraPropertyName> PropertyChanged;

        #endregion

        #region Local methods

        protected virtual DecimalValueAndRange GetFps()
        {
            throw new NotImplementedException();
        }

        protected virtual void SetFpsToCamera(decimal fps)
        {
            throw new NotImplementedException();
        }

        protected static List<decimal> GetHighSNRValues(decimal minimum, decimal maximum)
        {
            List<decimal> ret = new List<decimal>();
            int i = 0;
            // Starts at minimum, then steps through successive powers of two (2, 4, 8, ...) while
            // within maximum. With minimum 1 and maximum 16 the list is 1, 2, 4, 8, 16.
            for (decimal index = minimum; index <= maximum; index = 1 << ++i)
            {
                ret.Add(index);
            }
            return ret;
        }

        protected void FireNewFrameEvent(CameraSingleFrameEventArgs args)
        {
            // The corrected value replaces only the computer clock time; frame id, date and camera
            // time are kept.
            if (_computerTimestampCorrectionEnabled)
            {
                double correctedTimestamp = _timestampCorrector.GetNextCorrectedTimestamp(args.Info.FrameId, args.Info.ComputerClockTimeSeconds);
                args.Info = args.Info.CloneWithChangedComputerTimeSeconds(correctedTimestamp);
            }
            
            // Invalid frames, and all frames when no virtual AOI is set, are forwarded unchanged.
            if (args.IsValid && VirtualAoiApplicable)
            {
                Rectangle roi;
                lock (_virtualAoiLock)
                {
                    roi = AOI;
                }

                // this allocates
                using (var croppedData = CameraFrameData.CreateCountedRef(roi.Width, roi.Height, false))
                {
                    // Source rows are read as MaxFrameSize.Width bytes long, so this expects a
                    // full-size frame at one byte per pixel.
                    args.Data.Value.Data.CopyRoiTo(MaxFrameSize.Width, roi, croppedData.Value.Data);
                    // Handlers receive the cropped copy, and its reference is released at the end
                    // of the using block after they return.
                    NewFrame.SafeInvoke(this, new CameraSingleFrameEventArgs(args.Info, croppedData));
                }
            }
            else
            {
                NewFrame.SafeInvoke(this, args);
            }
        }
        
        protected void FirePropertyChanged(LiveCameraPropertyName name)
        {
            // Caches are refreshed only while running; when the camera is stopped, RequestStart
            // refills them before the next run.
            if (name == LiveCameraPropertyName.FPS && IsRunning)
            {
                RefreshFpsCache();
            }

            if (name == LiveCameraPropertyName.AOI && IsRunning)
            {
                RefreshAoiCache();
            }

            PropertyChanged.SafeInvoke(this, name);
        }

        #region Cached properties

        private decimal? _cachedFps;
        private Size _cachedAoi;

        private void RefreshFpsCache()
        {
            // A null FPS means the rate is unknown, which makes
            // CameraDataFlowInfo.GetDataFlowMBperS return null. Reading FPS here requires the
            // camera to be open.
            _cachedFps = SupportedFeaturesWhenOpen.HasFlag(CameraSupportedFeature.FPS) ? FPS.Value : (decimal?) null;
        }

        private void RefreshAoiCache()
        {
            // Cameras without AOI size control are assumed to deliver full frames.
            _cachedAoi = SupportedFeaturesWhenOpen.HasFlag(CameraSupportedFeature.AoiSize)
                ? AOI.Size
                : MaxFrameSize;
        }

        #endregion

        #endregion

        #region ToString

        public override string ToString()
        {
            return DeviceCameraInfo.ToString();
        }
        
        #endregion
    }
}
