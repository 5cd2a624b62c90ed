/*
 * Runs a Xenics thermal camera through the Xeneth library and turns its raw 16-bit pixel values
 * into 8-bit images of a chosen temperature window. Opening the camera builds a table that maps
 * each ADU value to a temperature. A XenicsCameraGrabber thread then fetches frames into its
 * Buffer and reports each one. GrabberOnIdentifiedProgressChanged converts every pixel: it
 * corrects for transmittance and emissivity, looks the result up in that table and scales it into
 * ShownTemperatures. The ambient and atmosphere responses are cached from the same table, so they
 * are recomputed whenever the table or those temperatures change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using Xenics.Xeneth;

namespace EvraRen.Domain.Cameras.Devices
{
	internal sealed class XenicsCamera : CameraBase, IInfraCamera // Sealed only for CA1812
	{
		private readonly string _cameraName;
		private readonly string _connectionString;
		private XCamera _openedCamera;
		/// <summary>
		/// Table from ADU value to temperature, indexed by raw value; null until the camera is
		/// opened.
		/// </summary>
		private double[] _tempLut;
		private int _frameCount;
		private XenicsCameraGrabber _grabber;
		private RangeD _shownTemperatures;
		private double _emissivity = 1.0;
		private double _transmittance = 1.0;
		private double _ambientTemperature = 25;
		private double _atmosphereTemperature = 25;
		/// <summary>
		/// Raw responses a blackbody gives at the atmosphere and ambient temperatures, looked up in
		/// _tempLut and used to correct each pixel.
		/// </summary>
		private double _atmosphereResponse;
		private double _ambientResponse;

		public XenicsCamera(string cameraName)
		{
			// Expects "connection|name", as produced by EnumerateCameras. The text before the
			// first '|' is passed to XCamera; the second part is used only in messages and in
			// DeviceCameraInfo.
			_connectionString = cameraName.Split('|')[0];
			_cameraName = cameraName.Split('|')[1];
			ShownTemperatures = new RangeD(0, 50);
		}

		public static IEnumerable<string> EnumerateCameras()
		{
			// The device list alternates connection strings and descriptions separated by '|', so
			// the loop steps by two and skips blank connection entries.
			var sbNamesList = new StringBuilder(1024);
			XCamera.GetDeviceList(sbNamesList);
			var list = sbNamesList.ToString().Split('|');
			for (int i = 0; i < list.Length; i += 2)
			{
				if (!String.IsNullOrWhiteSpace(list[i]))
				{
					yield return String.Join("|", list[i], ParseCameraName(list[i + 1]));
				}
			}
		}

		private static string ParseCameraName(string description)
		{
			// Replaces a hexadecimal serial in a GEV description with its decimal form, so "GEV -
			// Cam (SER=1A) x" becomes "Cam (26) x"; text that does not match or parse is returned
			// unchanged.
			var regEx = new Regex(@"^GEV - (.*\().*SER=([0-9A-F]*)(\).*)$");
			var match = regEx.Match(description);
			if (!match.Success)
			{
				return description;
			}

			int serNo;
			if (!Int32.TryParse(match.Groups[2].Value, NumberStyles.HexNumber, NumberFormatInfo.CurrentInfo, out serNo))
			{
				return description;
			}

			return String.Join("", match.Groups[1].Value, serNo, match.Groups[3].Value);
		}

		public override CameraSupportedFeature SupportedFeaturesWhenOpen
		{
			get
			{
				return CameraSupportedFeature.AoiSize |
				CameraSupportedFeature.AoiPosition |
				CameraSupportedFeature.ShownTemperatures |
				CameraSupportedFeature.LoadThermalCalibration |
				CameraSupportedFeature.Emissivity |
				CameraSupportedFeature.Transmittance;
			}
		}

		public override CameraSupportedFeature SupportedFeaturesWhenRunning
		{
			get
			{
				return CameraSupportedFeature.ShownTemperatures |
				CameraSupportedFeature.Emissivity |
				CameraSupportedFeature.Transmittance;
			}
		}

		public override DecimalValueAndRange ShutterMs { get; set; }

		public RangeD SupportedTemperatures
		{
			get
			{
				if (_tempLut == null) throw new InvalidOperationException("The camera is not opened.");
				return new RangeD(_tempLut.First(), _tempLut.Last());
			}
		}

		public RangeD ShownTemperatures
		{
			get { return _shownTemperatures; }
			set
			{
				if (value.Equals(_shownTemperatures)) return;
				_shownTemperatures = value;
				InfraPropertyChanged.SafeInvoke(this, InfraCameraPropertyName.ShownTemperatures);
			}
		}

		public double Emissivity
		{
			get { return _emissivity; }
			set
			{
				if (_emissivity.Equals(value)) return;
				// Clamped to 0.1..1.0, which keeps the division in
				// CorrectResponseForEmissivityAndAbsorption away from zero.
				if (value < 0.1) value = 0.1;
				if (value > 1.0) value = 1.0;
				_emissivity = value;
				InfraPropertyChanged.SafeInvoke(this, InfraCameraPropertyName.Emissivity);
			}
		}

		public double AmbientTemperature
		{
			get { return _ambientTemperature; }
			set
			{
				if (_ambientTemperature.Equals(value)) return;
				_ambientTemperature = value;
				// The table exists only while the camera is open; otherwise UpdateCachedValues
				// computes this response when it builds the table.
				if (IsOpen)
				{
					_ambientResponse = GetBlackBodyResponse(_ambientTemperature, _tempLut);
				}
				InfraPropertyChanged.SafeInvoke(this, InfraCameraPropertyName.AmbientTemperature);
			}
		}

		public double Transmittance
		{
			get { return _transmittance; }
			set
			{
				if (_transmittance.Equals(value)) return;
				if (value < 0.1) value = 0.1;
				if (value > 1.0) value = 1.0;
				_transmittance = value;
				InfraPropertyChanged.SafeInvoke(this, InfraCameraPropertyName.Transmittance);
			}
		}

		public double AtmosphereTemperature
		{
			get { return _atmosphereTemperature; }
			set
			{
				if (_atmosphereTemperature.Equals(value)) return;
				_atmosphereTemperature = value;
				if (IsOpen)
				{
					_atmosphereResponse = GetBlackBodyResponse(_atmosphereTemperature, _tempLut);
				}
				InfraPropertyChanged.SafeInvoke(this, InfraCameraPropertyName.AtmosphereTemperature);
			}
		}

		public override bool IsOpen
		{
			get { return _openedCamera != null; }
		}

		public override Size MaxFrameSize
		{
			get
			{
				if (_openedCamera == null) throw new InvalidOperationException("The camera is not opened.");
				return new Size((int)_openedCamera.MaxWidth, (int)_openedCamera.MaxHeight);
			}
		}

		public event EventHandler<InfraCameraPropertyName> InfraPropertyChanged;
		public string UsedCalibrationFilePath { get; private set; }

		#region Camera implementation

		protected override DecimalValueAndRange GetFps()
		{
			// Fixed value, since FPS is not set on this camera.
			return new DecimalValueAndRange { Maximum = 9000, Value = 9000, Minimum = 0 };
		}

		protected override void SetFpsToCamera(decimal fps)
		{
			// Ignored, the camera cannot control FPS
		}

		public void LoadCalibration(string path)
		{
			// Loading is refused while running. The calibration changes the mapping from ADU to
			// temperature, so the table and cached responses are rebuilt after it.
			if (_openedCamera == null) throw new InvalidOperationException("The camera must be opened before calibration can be loaded.");
			if (this.IsRunning) throw new InvalidOperationException("The camera cannot be running when loading calibration.");
			_openedCamera.LoadCalibration(path, XLoadCalibrationFlags.XLC_StartSoftwareCorrection);
			UsedCalibrationFilePath = path;
			InfraPropertyChanged.SafeInvoke(this, InfraCameraPropertyName.UsedCalibrationFilePath);
			UpdateCachedValues(_openedCamera);
		}

		public override void OpenCamera()
		{
			if (_openedCamera != null)
				throw new InvalidOperationException("The camera is already opened.");

			_openedCamera = new XCamera(_connectionString);
			// An uninitialised camera is closed and the field cleared, so IsOpen stays false.
			if (!_openedCamera.Initialised)
			{
				_openedCamera.Close();
				_openedCamera = null;
				throw new InvalidOperationException("Failed to initialize camera " + _cameraName);
			}

			// The grabber gets the camera now but starts fetching frames only in OnRequestStart.
			_grabber = new XenicsCameraGrabber(_openedCamera);
			_grabber.IdentifiedProgressChanged += GrabberOnIdentifiedProgressChanged;


			_openedCamera.SetPropertyValueL("_API_FPC_DROPS", 0, "");

			if (!String.IsNullOrWhiteSpace(UsedCalibrationFilePath))
			{
				_openedCamera.LoadCalibration(UsedCalibrationFilePath, XLoadCalibrationFlags.XLC_StartSoftwareCorrection);
				return;
			}
			else
			{
				UpdateCachedValues(_openedCamera);
			}
		}

		public override void CloseCamera()
		{
			if (_openedCamera == null)
				throw new InvalidOperationException("The camera is not opened.");

			_grabber.IdentifiedProgressChanged -= GrabberOnIdentifiedProgressChanged;
			_grabber.Dispose();
			_grabber = null;

			_openedCamera.Close();
			_openedCamera = null;

			// Clearing the path means the next OpenCamera does not reload this calibration.
			UsedCalibrationFilePath = null;
		}

		public override DeviceCameraInfo DeviceCameraInfo
		{
			get
			{
				var thermalCameraInfo = new ThermalCameraInfo(ShownTemperatures, UsedCalibrationFilePath)
				{
					AmbientTemperature = this.AmbientTemperature,
					AtmosphereTemperature = this.AtmosphereTemperature,
					Emissivity = this.Emissivity,
					Transmittance = this.Transmittance,
				};

				return new DeviceCameraInfo(ActiveCameraDeviceBrandType.Xenics, _connectionString, true, _cameraName, false, 0) { ThermalCameraInfo = thermalCameraInfo };
			}
		}

		protected override void OnRequestStart()
		{
			if (_openedCamera == null)
				throw new InvalidOperationException("The camera is not opened.");

			_openedCamera.StartCapture();

			if (!_openedCamera.Capturing)
				throw new InvalidOperationException("Failed to start capture for camera " + _cameraName);

			// IsRunning is set before the grabber starts because the frame handler drops frames
			// while it is false.
			IsRunning = true;
			_grabber.Start();
		}

		protected override void OnRequestStop()
		{
			if (_openedCamera == null)
				throw new InvalidOperationException("The camera is not opened.");

			_grabber.Stop();
			IsRunning = false; // Not all drivers support this, so try to stop the background job manually:
			// Polls up to 100 times at 10 ms, about one second, for the grabber thread to end;
			// capture is stopped only after it has ended.
			for (int i = 0; _grabber.IsTaskRunning && i < 100; i++)
			{
				System.Threading.Thread.Sleep(10);
			}
			if (_grabber.IsTaskRunning)
			{
				throw new Exception("Failed to stop grabber. The camera must be probably manually turned off/on.");
			}

			_openedCamera.StopCapture();
		}

		protected override void Release()
		{
			if (this.IsRunning) RequestStop();
			if (this.IsOpen) CloseCamera();
			if (_grabber != null)
			{
				_grabber.Dispose();
			}
		}

		#endregion

		#region Private helpers

		private void UpdateCachedValues(XCamera openedCamera)
		{
			// Rebuilds the table and both cached responses, then narrows ShownTemperatures to its
			// intersection with the supported range; a supported range of 10..40 turns the default
			// 0..50 into 10..40.
			_tempLut = ComputeTemperatureLookupTable(openedCamera);
			_ambientResponse = GetBlackBodyResponse(AmbientTemperature, _tempLut);
			_atmosphereResponse = GetBlackBodyResponse(AtmosphereTemperature, _tempLut);

			InfraPropertyChanged.SafeInvoke(this, InfraCameraPropertyName.SupportedTemperatures);
			if (!SupportedTemperatures.ContainsRange(ShownTemperatures))
				ShownTemperatures = ShownTemperatures.GetIntersection(SupportedTemperatures);// Prepare "shown" value for data range limits
		}

		private void GrabberOnIdentifiedProgressChanged(object sender, IdentifiedProgressEventArgs identifiedProgressEventArgs)
		{
			// Note: this event is called from "background" thread (inside Grabber)
			var now = PerfCounter.Instance.Seconds;
			// Both timestamps are taken on arrival, before any checks.
			var nowDateTime = DateTime.Now;

			if (!IsRunning) return;

			_frameCount++;
			var frameInfo = new CameraFrameInfo(_frameCount, nowDateTime, now, null);

			if (_openedCamera == null) return;

			// Makes one byte per pixel at the current Width x Height and reads the grabber's
			// Buffer directly; the counted reference is disposed after the event is fired.
			using (var frameCountedRef = CameraFrameData.CreateCountedRef((int)_openedCamera.Width, (int)_openedCamera.Height))
			{
				ConvertCapturedDataToFrameData(_grabber.Buffer, frameCountedRef.Value.Data);

				FireNewFrameEvent(new CameraSingleFrameEventArgs(frameInfo, frameCountedRef));
			}
		}

		private void ConvertCapturedDataToFrameData(ushort[] capturedData, byte[] frameData)
		{
			for (int i = 0; i < capturedData.Length; i++)
			{
				frameData[i] = MapResponseToTemperature(capturedData[i]);
			}
		}

		/// <summary>
		/// Clamps the corrected response to a table index, looks up its temperature and maps
		/// ShownTemperatures onto 0..255. With a window of 0..50, 20 degrees gives 255*20/50 = 102,
		/// 60 gives 255 and -5 gives 0.
		/// </summary>
		private byte MapResponseToTemperature(uint value)
		{
			double dValue = CorrectResponseForEmissivityAndAbsorption(value);
			if (dValue < 0) dValue = 0;
			if (dValue > _tempLut.Length - 1) dValue = _tempLut.Length - 1;
			double temp = _tempLut[(int)dValue];
			double lutPos = 255.0 * (temp - ShownTemperatures.Min) / (ShownTemperatures.Max - ShownTemperatures.Min);
			if (lutPos < 0) return 0;
			if (lutPos > 255.0) return 255;
			return (byte)lutPos;
		}

		/// <summary>
		/// Removes the atmosphere term first, then the ambient one. For example, response 5000 with
		/// transmittance 0.8 and atmosphere response 1000 gives (5000 - 200) / 0.8 = 6000. With
		/// emissivity 0.5 and ambient response 2000 that becomes (6000 - 1000) / 0.5 = 10000. A
		/// factor of exactly 1.0 skips its step.
		/// </summary>
		private double CorrectResponseForEmissivityAndAbsorption(uint response)
		{
			double result = response;
			if (_transmittance < 1.0)
			{
				result -= (1 - _transmittance) * _atmosphereResponse;
				result /= _transmittance;
			}
			if (_emissivity < 1.0)
			{
				result -= (1 - _emissivity) * _ambientResponse;
				result /= _emissivity;
			}
			return result;
		}

		private static double[] ComputeTemperatureLookupTable(XCamera camera)
		{
			var flt = camera.QueueFilter("Thermography", "celsius");
			// One entry per ADU value from 0 to MaxValue, so a MaxValue of 16383 gives 16384
			// entries.
			var temperatures = new double[(int)camera.MaxValue + 1];
			// The filter handle is used for conversion only when it is no larger than
			// int.MaxValue; otherwise each entry holds its own index.
			if (flt <= int.MaxValue)
			{
				for (uint adu = 0; adu <= (int)camera.MaxValue; adu++)
				{
					camera.FLT_ADUToTemperature(flt, adu, ref temperatures[adu]);
				}
			}
			else
			{
				for (uint adu = 0; adu <= (int)camera.MaxValue; adu++)
				{
					temperatures[adu] = adu; // The default value is the Normalized ADU value when the filter is set to none 
				}
			}
			return temperatures;
		}

		private static uint GetBlackBodyResponse(double temperature, double[] tempLut)
		{
			// Needs an ascending table. An exact match returns its index; otherwise ~index is the
			// first larger entry, clamped to the last one. With [10, 20, 30], 25 gives 2, 40 gives
			// 2 and 5 gives 0. The returned index is the ADU response.
			var index = Array.BinarySearch(tempLut, temperature);
			if (index < 0) // Did not find the data in the list:
			{
				index = ~index; // This operation is correct and it works faster than '-overlap - 1'
				if (index == tempLut.Length) index--; // Limit
			}
			return (uint)index;
		}

		#endregion
	}

	/// <summary>
	/// Background thread that keeps fetching frames from an XCamera into Buffer and reports each
	/// one through ReportIdentifiedProgress, which XenicsCamera handles.
	/// </summary>
	internal class XenicsCameraGrabber : BackgroundRunner
	{
		private readonly XCamera _camera;

		public XenicsCameraGrabber(XCamera camera)
			: base("XenicsCameraGrabber")
		{
			_camera = camera;
		}

		public ushort[] Buffer { get; private set; }

		public void Start()
		{
			// The buffer is sized only here, from the Width and Height at the time of each start.
			Buffer = new ushort[_camera.Width * _camera.Height];
			base.StartAsync();
		}

		public void Stop()
		{
			base.InterruptJob();
		}

		protected override void DoRunnerJob()
		{
			while (!_interruptRequested)
			{
				// Each blocking call fills Buffer with one raw frame; the size argument is in
				// bytes, two per ushort.
				_camera.GetFrame(FrameType.FT_16_BPP_GRAY, XGetFrameFlags.XGF_Blocking | XGetFrameFlags.XGF_NoConversion, Buffer, (uint)(2 * Buffer.Length));
				base.ReportIdentifiedProgress(0);
			}
		}
	}
}
