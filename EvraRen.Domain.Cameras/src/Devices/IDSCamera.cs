/*
 * Drives a uEye camera for the framework's camera base class. It opens the device for 8-bit mono
 * capture, copies each frame the SDK signals into a new frame buffer and raises it as an event. It
 * exposes exposure, gain, frame rate and area of interest as properties. Synchronization switches
 * between free running, external trigger input and PWM output (master) modes, and remembers the
 * free-running frame rate so SetSyncOff can restore it. An optional pixel clock search runs on its
 * own thread after OpenCamera; while it runs, capture start, trigger mode and AOI changes are only
 * recorded, then applied when it ends, with _pixelClockLock serializing them against frame copies.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Drawing;
using log4net;
using uEye;
using uEye.Types;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using uEye.Defines;
using uEye.Defines.IO;

namespace EvraRen.Domain.Cameras.Devices
{
	//For camera docs: http://en.ids-imaging.com/manuals/uEye_SDK/EN/uEye_Manual_4.92/index.html

	internal sealed class IDSCamera : CameraBase, IHardwareSynchronizable
	{
		private static readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		private readonly Camera _camera;
		private readonly CameraInformation _camInfo;
		private readonly IDSCameraParameters _idsCameraParameters;

		/// <summary>
		/// Set by OnRequestStart and cleared by OnRequestStop under _pixelClockLock; InitPixelClock
		/// reads it to decide whether to start capture once its search ends.
		/// </summary>
		private bool _captureRequested;

		private readonly object _pixelClockLock = new object();
		/// <summary>
		/// True while InitPixelClock owns the device; start, trigger and AOI calls made meanwhile
		/// go only into the requested fields instead of reaching the camera.
		/// </summary>
		private bool _pixelClockInitInProgress;
		/// <summary>
		/// Trigger mode the device should end up in; InitPixelClock reapplies it after forcing the
		/// trigger off for its search.
		/// </summary>
		private TriggerMode _requestedTriggerMode = TriggerMode.Continuous;
		/// <summary>
		/// PWM output mode chosen by SetMasterSyncOn. Off means the frame rate comes from
		/// Framerate, anything else means it is the PWM frequency. OnRequestStop turns the hardware
		/// PWM off but keeps this value, so OnRequestStart can switch it back on.
		/// </summary>
		private PwmMode _activePwmMode;
		/// <summary>
		/// Duty cycle as a fraction rather than a percent, already clipped and rounded to the
		/// device range by SetMasterSyncOn.
		/// </summary>
		private double _activePwmDutyCycle;
		/// <summary>
		/// Frame rate in effect before synchronization was turned on; null while not synchronized.
		/// While set, GetFps reports it and SetFpsToCamera only updates it, so SetSyncOff restores
		/// the latest requested rate.
		/// </summary>
		private decimal? _preSynchronizationFps;
		private Thread _pixelClockInitThread;
		/// <summary>
		/// AOI to reapply after the pixel clock search; Rectangle.Empty stands for the full sensor,
		/// which is then left as it is.
		/// </summary>
		private Rectangle _requestedAoi;

		/// <summary>
		/// Cleared after the first failed temperature read, so the frame handler stops querying it.
		/// </summary>
		private bool _temperatureStatusSupported;
		/// <summary>
		/// Only changes of this status are logged, so a lasting warning state is not repeated on
		/// every frame.
		/// </summary>
		private TemperatureStatus _lastTemperatureStatus;

		internal IDSCamera(CameraInformation info, IDSCameraParameters idsCameraParameters)
		{
			_camInfo = info;
			_camera = new Camera();
			_idsCameraParameters = idsCameraParameters;
		}

		/// <summary>
		/// Runs for each frame the SDK signals once OpenCamera has subscribed it: checks
		/// temperature, copies the active buffer into a new frame object under the lock and raises
		/// it with SDK and host timestamps.
		/// </summary>
		private void Camera_EventFrame(Object sender, EventArgs e)
		{
			// Taken before any SDK call so the host timestamp is as close as possible to the frame
			// event.
			var captureTime = PerfCounter.Instance.Seconds;

			if (!IsRunning)
			{
				//It should not happen but it does. This check is a quick workaround.
				return;
			}

			if (_temperatureStatusSupported)
			{
				TemperatureStatus tempStatus;
				var status = _camera.Device.Feature.Temperature.Status.Get(out tempStatus);
				if (status == Status.Success)
				{
					if (tempStatus != _lastTemperatureStatus)
					{
						_log.Warn($"IDSCamera: Temperature status has changed to {tempStatus}!");
						_lastTemperatureStatus = tempStatus;
					}
				}
				else
				{
					_log.Warn($"IDSCamera: Temperature.Status.Get() failed! ({status})");
					_temperatureStatusSupported = false;
				}
			}

			CountedRef<CameraFrameData> countedRef = null;

			try
			{
				CameraFrameInfo frameInfo;

				// Held across the buffer copy so ReallocateMemory, which the AOI setter calls
				// under the same lock, cannot free the buffer while it is read.
				lock (_pixelClockLock)
				{
					int memId;
					var status = _camera.Memory.GetActive(out memId);
					if (status != Status.Success)
						throw new IDSCameraException("IDSCamera: Memory.GetActive() failed!", status);

					// A lock failure is only logged; the copy still goes ahead.
					status = _camera.Memory.Lock(memId);
					if (status != Status.Success)
						_log.Error($"IDSCamera: Memory.Lock() failed! {status}");

					ImageInfo imageInfo;
					status = _camera.Information.GetImageInfo(memId, out imageInfo);
					if (status != Status.Success)
						throw new IDSCameraException("IDSCamera: GetImageInfo() failed!", status);

					// Converts the tick counter to seconds at ten million ticks per second, e.g.
					// 25,000,000 ticks give 2.5 s.
					var uEyeTimeSec = imageInfo.TimestampTick/10000000.0;

					frameInfo = new CameraFrameInfo((int) imageInfo.FrameNumber, imageInfo.TimestampSystem, captureTime, uEyeTimeSec);

					int width = imageInfo.ImageSize.Width;
					int height = imageInfo.ImageSize.Height;
					
					IntPtr pMem;
					status = _camera.Memory.ToIntPtr(memId, out pMem);
					if (status != Status.Success)
						throw new IDSCameraException("IDSCamera: Memory.ToIntPtr() failed!", status); ;

					countedRef = CameraFrameData.CreateCountedRef(width, height, false);
					// Copies width*height bytes, one per pixel as in the Mono8 format set by
					// OpenCamera; a 640 x 480 frame gives 307,200 bytes.
					Marshal.Copy(pMem, countedRef.Value.Data, 0, width*height);

					status = _camera.Memory.Unlock(memId);
					if (status != Status.Success)
						throw new IDSCameraException("IDSCamera: Memory.Unlock() failed!", status);
				}

				// Raised outside the lock so slow handlers do not hold up AOI changes or the pixel
				// clock thread.
				FireNewFrameEvent(new CameraSingleFrameEventArgs(frameInfo, countedRef));
			}
			finally
			{
				// Runs whether or not a step above threw, releasing the frame reference this
				// method holds.
				countedRef.DisposeIfValid();
			}
		}

		protected override void Release()
		{
		}

		protected override void OnRequestStart()
		{
			// The trigger and GPIO readouts below only feed the log line at the end; their
			// failures are warned about and do not stop the start.
			TriggerMode activeTriggerMode;
			var triggerStatus = _camera.Trigger.Get(out activeTriggerMode);
			if (triggerStatus != Status.Success)
				_log.Warn("IDSCamera: Trigger.Get() failed! " + triggerStatus);

			uEye.Defines.IO.GPIOConfiguration supportedConfig;
			uEye.Defines.IO.GPIOConfiguration gpio1Config;
			uEye.Defines.IO.GPIOConfiguration gpio2Config;
			uEye.Defines.IO.State portState;

			var gpio1Status = _camera.IO.Gpio.GetConfiguration(GPIO.Number1, out supportedConfig, out gpio1Config, out portState);
			if (gpio1Status != Status.Success)
				_log.Warn("IDSCamera: Gpio.GetConfiguration() failed! " + gpio1Status);

			var gpio2Status = _camera.IO.Gpio.GetConfiguration(GPIO.Number2, out supportedConfig, out gpio2Config, out portState);
			if (gpio2Status != Status.Success)
				_log.Warn("IDSCamera: Gpio.GetConfiguration() failed! " + gpio2Status);

			// Reapplies the PWM output that OnRequestStop switched off; if the device refuses, the
			// mode falls back to Off so GetFps and SetFpsToCamera use the plain frame rate.
			if (_activePwmMode != PwmMode.Off)
			{
				var status = _camera.IO.Pwm.SetMode(_activePwmMode);
				if (status != Status.Success)
				{
					_log.Warn($"IDSCamera: Pwm.SetMode() failed! ({status})");
					_activePwmMode = PwmMode.Off;
				}
			}

			lock (_pixelClockLock)
			{
				_captureRequested = true;

				// During the pixel clock search the capture is left to InitPixelClock, which
				// starts it because _captureRequested is now true.
				if (!_pixelClockInitInProgress)
				{
					var status = _camera.Acquisition.Capture();
					if (status != Status.Success)
						throw new IDSCameraException("IDSCamera: Capture() failed!", status);
				}
			}

			if (triggerStatus == Status.Success && gpio1Status == Status.Success && gpio2Status == Status.Success)
				_log.Info($"IDSCamera: Requested start in trigger mode {activeTriggerMode} with GPIO One set to {gpio1Config} and GPIO Two set to {gpio2Config}. " + $"PWM mode is set to {_activePwmMode}");

			IsRunning = true;
		}

		protected override void OnRequestStop()
		{
			// PWM is switched off before stopping; unlike on start, a failure here throws and
			// leaves IsRunning set.
			if (_activePwmMode != PwmMode.Off)
			{
				var status = _camera.IO.Pwm.SetMode(PwmMode.Off);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: Pwm.SetMode() failed!", status);
			}

			lock (_pixelClockLock)
			{
				_captureRequested = false;

				// While the pixel clock search runs, Stop is skipped; clearing _captureRequested
				// keeps InitPixelClock from starting capture afterwards.
				if (!_pixelClockInitInProgress)
				{
					Status status;
					int retryCount = 0;
					// Tries up to five times: the first four failures each log and wait one
					// second, the fifth throws.
					do
					{
						status = _camera.Acquisition.Stop();
						retryCount++;
						if (status != Status.Success)
						{
							if (retryCount < 5)
							{
								_log.Warn($"IDSCamera: Stop() failed! ({status})");
								Thread.Sleep(1000);
							}
							else
							{
								throw new IDSCameraException("IDSCamera: Stop() failed!", status);
							}
						}
					} while (status != Status.Success);
				}
			}

			IsRunning = false;
		}

		public override DeviceCameraInfo DeviceCameraInfo
		{
			get
			{
				// The device is reported as available when the SDK does not mark it in use.
				return new DeviceCameraInfo(ActiveCameraDeviceBrandType.IDS,
				                            _camInfo.SerialNumber,
				                            !_camInfo.InUse,
				                            _camInfo.Model, false, 0);
			}
		}

		private CameraSupportedFeature SupportedFeatures
		{
			get
			{
				// Frame rate and AOI size and position are always reported; exposure only when
				// supported, and GainISO only when master hardware gain is supported.
				var supported = CameraSupportedFeature.FPS | CameraSupportedFeature.AoiSize | CameraSupportedFeature.AoiPosition;
				if (_camera.Timing.Exposure.Supported)
					supported |= CameraSupportedFeature.ShutterMs;

				bool masterGain, redGain, greenGain, blueGain;
				var status = _camera.Gain.Hardware.GetSupported(out masterGain, out redGain, out greenGain, out blueGain);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: Gain.Hardware.GetSupported() failed!", status);

				if (masterGain)
					supported |= CameraSupportedFeature.GainISO;

				return supported;
			}
		}
		public override CameraSupportedFeature SupportedFeaturesWhenRunning => SupportedFeatures;
		public override CameraSupportedFeature SupportedFeaturesWhenOpen => SupportedFeatures;

		public override DecimalValueAndRange ShutterMs
		{
			get
			{
				double value;
				var status = _camera.Timing.Exposure.Get(out value);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: Exposure.Get() failed!", status);

				Range<double> minMax;
				status = _camera.Timing.Exposure.GetRange(out minMax);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: Exposure.GetRange() failed!", status);

				return new DecimalValueAndRange
				{
					Value = (decimal)value,
					Minimum = (decimal)minMax.Minimum,
					Maximum = (decimal)minMax.Maximum
				};
			}
			set
			{
				// No clamping happens here; a non-success status becomes an IDSCameraException and
				// no change event is raised.
				var status = _camera.Timing.Exposure.Set((double)value.Value);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: Exposure.Set() failed!", status);

				FirePropertyChanged(LiveCameraPropertyName.ShutterMs);
			}
		}

		public override DecimalValueAndRange GainISO
		{
			get
			{
				int value;
				var status = _camera.Gain.Hardware.Scaled.GetMaster(out value);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: Gain.Hardware.Scaled.GetMaster() failed!", status);

				// Scaled master gain is reported on a fixed 0 to 100 scale instead of a range read
				// from the device.
				return new DecimalValueAndRange
				{
					Value = value,
					Minimum = 0,
					Maximum = 100
				};
			}
			set
			{
				// The cast truncates, so 42.7 is sent as 42.
				var status = _camera.Gain.Hardware.Scaled.SetMaster((int)value.Value);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: Gain.Hardware.Scaled.SetMaster() failed!", status);

				FirePropertyChanged(LiveCameraPropertyName.GainISO);
			}
		}

		/// <summary>
		/// In plain mode the value is the camera frame rate, or the remembered rate while
		/// synchronized, and the maximum is cut by MaximumFPSLimitPercent. In PWM mode value and
		/// range are the PWM frequency, with no percentage limit.
		/// </summary>
		protected override DecimalValueAndRange GetFps()
		{
			double value;
			Range<double> fpsMinMax;

			if (_activePwmMode == PwmMode.Off)
			{
				Status status;
				if (!_preSynchronizationFps.HasValue)
				{
					status = _camera.Timing.Framerate.Get(out value);
					if (status != Status.Success)
						throw new IDSCameraException("IDSCamera: Framerate.Get() failed!", status);
				}
				else
				{
					value = (double)_preSynchronizationFps.Value;
				}

				status = _camera.Timing.Framerate.GetFrameRateRange(out fpsMinMax);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: Framerate.GetFrameRateRange() failed!", status);

				// For example a limit of 90 percent and a device maximum of 60 fps give 54 fps.
				fpsMinMax.Maximum *= _idsCameraParameters.MaximumFPSLimitPercent * 0.01;
			}
			else
			{
				double dutyCycle;
				var status = _camera.IO.Pwm.GetParams(out value, out dutyCycle);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: Pwm.GetParams() failed!", status);

				status = _camera.IO.Pwm.GetFrequencyRange(out fpsMinMax);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: Pwm.GetFrequencyRange() failed!", status);
			}

			return new DecimalValueAndRange
			{
				Value = (decimal)value,
				Minimum = (decimal)fpsMinMax.Minimum,
				Maximum = (decimal)fpsMinMax.Maximum
			};
		}

		protected override void SetFpsToCamera(decimal fps)
		{
			if (_activePwmMode == PwmMode.Off)
			{
				// While synchronized the camera rate is left alone and only the remembered rate is
				// changed below, for SetSyncOff to restore.
				if (!_preSynchronizationFps.HasValue)
				{
					var status = _camera.Timing.Framerate.Set((double)fps);
					// Failures only log a warning, and the change event below is still raised.
					if (status != Status.Success)
						_log.Warn($"IDSCamera: Framerate.Set({fps}) failed! ({status})");
				}
			}
			else
			{
				// In PWM mode the frequency is the frame rate; it is sent with the stored duty
				// cycle.
				var status = _camera.IO.Pwm.SetParams((double)fps, _activePwmDutyCycle);
				if (status != Status.Success)
					_log.Warn($"IDSCamera: Pwm.SetParams() failed! ({status})");
			}

			if (_preSynchronizationFps.HasValue)
				_preSynchronizationFps = fps;

			FirePropertyChanged(LiveCameraPropertyName.FPS);
		}

		public override Rectangle AOI
		{
			get
			{
				Rectangle aoi;
				var status = _camera.Size.AOI.Get(out aoi);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: AOI.Get() failed!", status);

				return aoi;
			}
			set
			{
				Range<int> minMaxX, minMaxY;
				var status = _camera.Size.AOI.GetPosRange(out minMaxX, out minMaxY);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: AOI.GetPosRange() failed!", status);

				Range<int> minMaxWidth, minMaxHeight;
				status = _camera.Size.AOI.GetSizeRange(out minMaxWidth, out minMaxHeight);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: AOI.GetSizeRange() failed!", status);

				// Snaps position and size down to the device increments and raises size to the
				// minimum: X = 101 with increment 4 becomes 100, and a width of 50 with increment
				// 8 and minimum 64 becomes 48, then 64.
				value.X = (value.X/minMaxX.Increment)*minMaxX.Increment;
				value.Y = (value.Y/minMaxY.Increment)*minMaxY.Increment;
				value.Width = (value.Width/minMaxWidth.Increment)*minMaxWidth.Increment;
				value.Width = Math.Max(minMaxWidth.Minimum, value.Width);
				value.Height = (value.Height/minMaxHeight.Increment)*minMaxHeight.Increment;
				value.Height = Math.Max(minMaxHeight.Minimum, value.Height);

				lock (_pixelClockLock)
				{
					// Remembered for InitPixelClock; a value equal to MaxAOI is stored as Empty so
					// it is not reapplied.
					_requestedAoi = (value != MaxAOI) ? value : Rectangle.Empty;

					status = _camera.Size.AOI.Set(value);
					if (status != Status.Success)
						throw new IDSCameraException("IDSCamera: AOI.Set() failed!", status);

					// Buffers are reallocated after each AOI change inside the lock, so the frame
					// handler never copies from a freed buffer.
					ReallocateMemory();
				}

				FirePropertyChanged(LiveCameraPropertyName.AOI);
			}
		}

		/// <summary>
		/// Frees every buffer the SDK lists for this camera, then allocates again with the same
		/// call OpenCamera uses.
		/// </summary>
		private void ReallocateMemory()
		{
			int[] idList;
			var status = _camera.Memory.GetList(out idList);
			if (status != Status.Success)
				throw new IDSCameraException("IDSCamera: Memory.GetList() failed!", status);

			status = _camera.Memory.Free(idList);
			if (status != Status.Success)
				throw new IDSCameraException("IDSCamera: Memory.Free() failed!", status);

			status = _camera.Memory.Allocate();
			if (status != Status.Success)
				throw new IDSCameraException("IDSCamera: Memory.Allocate() failed!", status);
		}

		public override bool IsOpen => _camera.IsOpened;

		public override void OpenCamera()
		{
			if (IsOpen)
				throw new InvalidOperationException("Camera device is already open.");

			// Opens by device ID rather than camera ID by OR-ing the UseDeviceID flag into the ID.
			var status = _camera.Init(_camInfo.DeviceID | (int)DeviceEnumeration.UseDeviceID);
			if (status != Status.Success)
				throw new IDSCameraException("IDSCamera: Init() failed!", status);

			// One byte per pixel, which the frame handler's copy size depends on.
			status = _camera.PixelFormat.Set(ColorMode.Mono8);
			if (status != Status.Success)
				throw new IDSCameraException("IDSCamera: PixelFormat.Set() failed!", status);

			status = _camera.Memory.Allocate();
			if (status != Status.Success)
				throw new IDSCameraException("IDSCamera: Memory.Allocate() failed!", status);

			Rectangle rectOriginalAoi;
			status = _camera.Size.AOI.GetOriginal(out rectOriginalAoi);
			if (status != Status.Success)
				throw new IDSCameraException("IDSCamera: AOI.GetOriginal() failed!", status);

			// The maximum frame size is the original, full sensor AOI.
			this.MaxFrameSize = new System.Drawing.Size(rectOriginalAoi.Width, rectOriginalAoi.Height);

			// Software auto frame rate, gain and shutter are switched off where supported;
			// unsupported ones are skipped.
			if (_camera.AutoFeatures.Software.Framerate.Supported)
			{
				status = _camera.AutoFeatures.Software.Framerate.SetEnable(false);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: AutoFeatures.Software.Framerate.SetEnable() failed!", status);
			}
			if (_camera.AutoFeatures.Software.Gain.Supported)
			{
				status = _camera.AutoFeatures.Software.Gain.SetEnable(false);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: AutoFeatures.Software.Gain.SetEnable() failed!", status);
			}
			if (_camera.AutoFeatures.Software.Shutter.Supported)
			{
				status = _camera.AutoFeatures.Software.Shutter.SetEnable(false);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: AutoFeatures.Software.Shutter.SetEnable() failed!", status);
			}

			// Lowers the frame rate to the percentage-limited maximum from GetFps if the camera is
			// currently above it.
			var fpsMinMax = GetFps();
			if (fpsMinMax.Maximum < fpsMinMax.Value)
				SetFpsToCamera(fpsMinMax.Maximum);

			_temperatureStatusSupported = _camera.Device.Feature.Temperature.Status.Supported;
			if (!_temperatureStatusSupported)
				_log.Warn("IDSCamera: Temperature status readout is not supported!");

			if (_idsCameraParameters.UseOptimalPixelClock)
			{
				// The search runs in the background so OpenCamera returns at once; start, trigger
				// and AOI requests made meanwhile are deferred.
				_pixelClockInitThread = new Thread(InitPixelClock);
				_pixelClockInitThread.Start();
			}

			// Frames are handled only after every setup step above has succeeded.
			_camera.EventFrame += Camera_EventFrame;
		}

		public override void CloseCamera()
		{
			if (_pixelClockInitThread != null)
			{
				// Waits for the pixel clock search to finish so Exit does not run underneath it.
				_pixelClockInitThread.Join();
				_pixelClockInitThread = null;
			}

			var status = _camera.Exit();
			if (status != Status.Success)
				throw new IDSCameraException("IDSCamera: Exit() failed!", status);

			_camera.EventFrame -= Camera_EventFrame;
		}

		private void InitPixelClock()
		{
			int pixelClock;
			double newFps;

			lock (_pixelClockLock)
			{
				// Trigger off and the flag set under one lock, so from here on other callers only
				// record their requests.
				_camera.Trigger.Set(TriggerMode.Off);
				_pixelClockInitInProgress = true;
			}

			_log.Info("IDSCamera: Initializing optimal pixel clock...");

			// A failed search or fallback is logged, and the requested acquisition parameters are
			// still restored below, so capture can start.
			Status status;
			try
			{
				// Runs outside the lock for PixelClockTestingPeriodMs; the flag alone keeps the
				// other calls off the device.
				status = _camera.Timing.Optimal(_idsCameraParameters.PixelClockTestingPeriodMs, out pixelClock, out newFps);
				if (status == Status.Success)
				{
					_log.Info("IDSCamera: Optimal pixel clock initialized successfully.");
				}
				else if (status == Status.NotSupported)
				{
					Range<int> pixelClockRange;
					status = _camera.Timing.PixelClock.GetRange(out pixelClockRange);
					if (status != Status.Success)
						throw new IDSCameraException("IDSCamera: Timing.PixelClock.GetRange() failed!", status);

					// Clips the configured fallback into the device range: 30 MHz with a range of
					// 5 to 86 stays 30, 100 becomes 86.
					var pixelClockClipped = Math.Min(Math.Max(_idsCameraParameters.FallbackPixelClockMHz, pixelClockRange.Minimum), pixelClockRange.Maximum);

					int[] pixelClocks;
					status = _camera.Timing.PixelClock.GetList(out pixelClocks);
					if (status != Status.Success)
						throw new IDSCameraException("IDSCamera: Timing.PixelClock.GetList() failed!", status);

					// Picks the last listed clock not below the clipped value; for the list 5, 10,
					// 20, 30, 40 and a value of 30 this is 40.
					status = _camera.Timing.PixelClock.Set(pixelClocks.Last(value => (pixelClockClipped <= value)));
					if (status != Status.Success)
						throw new IDSCameraException("IDSCamera: Timing.PixelClock.Set() failed!", status);

					_log.Info("IDSCamera: Optimal pixel clock is not supported, using a fallback value instead.");
				}
				else
				{
					throw new IDSCameraException("IDSCamera: Optimal() failed!", status); ;
				}
			}
			catch (IDSCameraException e)
			{
				// Only IDSCameraException is caught, so after a failed search the restore below
				// still runs.
				_log.Error("IDSCamera: Pixel clock initialization failed!", e);
			}

			lock (_pixelClockLock)
			{
				_pixelClockInitInProgress = false;

				// An empty AOI means the full sensor was requested, and nothing is set.
				if (!_requestedAoi.IsEmpty)
				{
					status = _camera.Size.AOI.Set(_requestedAoi);
					if (status != Status.Success)
						throw new IDSCameraException("IDSCamera: AOI.Set() failed!", status);
				}

				status = _camera.Trigger.Set(_requestedTriggerMode);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: Trigger.Set() failed!", status);

				// Capture starts here if OnRequestStart was called during the search.
				if (_captureRequested)
				{
					status = _camera.Acquisition.Capture();
					if (status != Status.Success)
						throw new IDSCameraException("IDSCamera: Capture() failed!", status);
				}

				_log.Info($"IDSCamera: Acquisition parameters restored (AOI = {(_requestedAoi.IsEmpty ? "default" : _requestedAoi.ToString())}, trigger mode = {_requestedTriggerMode}).");
			}

			// The new pixel clock may change the frame rate, so listeners are told to read it
			// again.
			FirePropertyChanged(LiveCameraPropertyName.FPS);
		}

		public CameraSyncMode SupportedSyncModes
		{
			get
			{
				// External trigger is always offered; master mode only when PWM reports a GPIO
				// other than Off.
				var supported = CameraSyncMode.ExternalTrigger;
				GPIO gpioSupported;
				var status = _camera.IO.Pwm.GetSupported(out gpioSupported);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: Pwm.GetSupported() failed!", status);

				if (gpioSupported != GPIO.Off)
					supported |= CameraSyncMode.MasterSlave;

				return supported;
			}
		}

		public void SetFwBusSyncOn(bool broadcast)
		{
			throw new InvalidOperationException("Device does not support this synchronization mode.");
		}

		public void SetMasterSyncOn(MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
		{
			// The slave setup runs first; it resets PWM to Off and makes sure
			// _preSynchronizationFps holds a value, which the clipping below reads.
			SetExternalSyncOn(slavePars);

			// Pin 1 or 2 routes PWM to that GPIO; any other number selects EightBit mode.
			switch (masterPars.PinNumber)
			{
				case 1:
					_activePwmMode = PwmMode.SignalsGpio1;
					break;
				case 2:
					_activePwmMode = PwmMode.SignalsGpio2;
					break;
				default:
					_activePwmMode = PwmMode.EightBit;
					break;
			}

			Range<double> valueRange;
			var status = _camera.IO.Pwm.GetFrequencyRange(out valueRange);
			if (status != Status.Success)
				throw new IDSCameraException("IDSCamera: Pwm.GetFrequencyRange() failed!", status);

			// Clips the remembered rate into the frequency range and rounds to its increment: 30
			// fps with range 1 to 25 gives 25, and 12.3 with increment 0.5 gives 12.5.
			var clippedValue = Math.Min(Math.Max((double)_preSynchronizationFps.Value, valueRange.Minimum), valueRange.Maximum);
			clippedValue = Math.Round(clippedValue/valueRange.Increment)*valueRange.Increment;

			status = _camera.IO.Pwm.GetDutyCycleRange(out valueRange);
			if (status != Status.Success)
				throw new IDSCameraException("IDSCamera: Pwm.GetDutyCycleRange() failed!", status);

			// Percent to fraction, then clipped and rounded: 33 percent with increment 0.05 gives
			// 0.33, Round(6.6) = 7 steps, so 0.35.
			_activePwmDutyCycle = masterPars.PwmDutyCyclePercent/100.0;
			_activePwmDutyCycle = Math.Min(Math.Max(_activePwmDutyCycle, valueRange.Minimum), valueRange.Maximum);
			_activePwmDutyCycle = Math.Round(_activePwmDutyCycle/valueRange.Increment)*valueRange.Increment;

			// Only frequency and duty cycle are set here; the PWM mode itself is switched on by
			// OnRequestStart.
			status = _camera.IO.Pwm.SetParams(clippedValue, _activePwmDutyCycle);
			if (status != Status.Success)
				throw new IDSCameraException("IDSCamera: Pwm.SetParams() failed!", status);

			FirePropertyChanged(LiveCameraPropertyName.FPS);
		}

		public void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars)
		{
			SetExternalSyncOn(slavePars);
		}

		public void SetExternalSyncOn(SlaveCameraTriggerParameters slavePars)
		{
			ThrowWhenSyncCannotBeChanged();

			Status status;
			lock (_pixelClockLock)
			{
				// Rising edge maps to Lo_Hi, falling edge to Hi_Lo.
				_requestedTriggerMode = slavePars.RisingNotFalling ? TriggerMode.Lo_Hi : TriggerMode.Hi_Lo;
				if (!_pixelClockInitInProgress)
				{
					status = _camera.Trigger.Set(_requestedTriggerMode);
					if (status != Status.Success)
						throw new IDSCameraException("IDSCamera: Trigger.Set() failed!", status);
				}
			}

			// Both GPIOs leave trigger input first, so only the chosen pin ends up as trigger
			// input.
			ResetExternalTrigger(GPIO.Number1);
			ResetExternalTrigger(GPIO.Number2);

			if (slavePars.InputPinNumber > 0)
			{
				// Numbers outside 1 to 6 fall back to GPIO 1; 0 or below leaves no pin configured.
				var gpio = GetGPIOFromNumber(slavePars.InputPinNumber, GPIO.Number1);
				status = _camera.IO.Gpio.SetConfiguration(gpio, GPIOConfiguration.TriggerInput);
				if (status != Status.Success)
					_log.Warn($"IDSCamera: Gpio.SetConfiguration() failed! ({status})");
			}

			ResetPwmMode();

			// Only on the first switch into synchronization. It reads the current rate, sets the
			// camera to SynchronizationFpsLimitPercent of the maximum (80 percent of 50 fps gives
			// 40) and then stores the old rate. The order matters: the field must still be null so
			// SetFpsToCamera writes to the camera.
			if (!_preSynchronizationFps.HasValue)
			{
				var range = GetFps();
				SetFpsToCamera(range.Maximum * ((decimal)_idsCameraParameters.SynchronizationFpsLimitPercent/100.0m));
				_preSynchronizationFps = range.Value;
			}
		}

		public void SetSyncOff()
		{
			ThrowWhenSyncCannotBeChanged();

			lock (_pixelClockLock)
			{
				_requestedTriggerMode = TriggerMode.Continuous;
				if (!_pixelClockInitInProgress)
				{
					var status = _camera.Trigger.Set(_requestedTriggerMode);
					if (status != Status.Success)
						throw new IDSCameraException("IDSCamera: Trigger.Set() failed!", status);
				}
			}

			ResetExternalTrigger(GPIO.Number1);
			ResetExternalTrigger(GPIO.Number2);

			ResetPwmMode();

			// The stored rate is cleared before SetFpsToCamera, so the call writes to the camera
			// instead of only updating the field.
			if (_preSynchronizationFps.HasValue)
			{
				var fps = _preSynchronizationFps.Value;
				_preSynchronizationFps = null;

				SetFpsToCamera(fps);
				FirePropertyChanged(LiveCameraPropertyName.FPS);
			}
		}

		private void ThrowWhenSyncCannotBeChanged()
		{
			// Synchronization can only change while the camera is open and stopped.
			if (!IsOpen || IsRunning)
				throw new InvalidOperationException("Camera must be open and not running.");
		}

		private GPIO GetGPIOFromNumber(int number, GPIO defaultGpio)
		{
			// Maps pin numbers 1 to 6 to GPIOs; any other number returns the given default.
			switch (number)
			{
				case 1:
					return GPIO.Number1;
				case 2:
					return GPIO.Number2;
				case 3:
					return GPIO.Number3;
				case 4:
					return GPIO.Number4;
				case 5:
					return GPIO.Number5;
				case 6:
					return GPIO.Number6;
				default:
					return defaultGpio;
			}
		}

		private void ResetExternalTrigger(GPIO gpio)
		{
			uEye.Defines.IO.GPIOConfiguration supportedConfig;
			uEye.Defines.IO.GPIOConfiguration config;
			uEye.Defines.IO.State state;
			var status = _camera.IO.Gpio.GetConfiguration(gpio, out supportedConfig, out config, out state);
			if (status != Status.Success)
				throw new IDSCameraException("IDSCamera: Gpio.GetConfiguration() failed!", status);

			// Reverts the pin to plain input only if it is a trigger input and supports input;
			// other configurations are left untouched.
			if (supportedConfig.HasFlag(uEye.Defines.IO.GPIOConfiguration.Input) && config == uEye.Defines.IO.GPIOConfiguration.TriggerInput)
			{
				status = _camera.IO.Gpio.SetConfiguration(gpio, uEye.Defines.IO.GPIOConfiguration.Input);
				if (status != Status.Success)
					throw new IDSCameraException("IDSCamera: Gpio.SetConfiguration() failed!", status);
			}
		}

		private void ResetPwmMode()
		{
			// Without PWM support there is nothing to reset, and _activePwmMode is left unchanged.
			if (!SupportedSyncModes.HasFlag(CameraSyncMode.MasterSlave))
				return;

			var status = _camera.IO.Pwm.SetMode(PwmMode.Off);
			if (status != Status.Success)
				throw new IDSCameraException("IDSCamera: Pwm.SetMode() failed!", status);

			_activePwmMode = PwmMode.Off;
		}
	}
}
