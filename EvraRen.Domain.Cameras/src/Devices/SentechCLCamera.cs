/*
 * Controls a Sentech CameraLink camera's exposure, gain, frame-rate mode, vertical AOI and trigger
 * over a serial port, and leaves start/stop to a frame grabber. Each property turns into read or
 * write commands. ComPort_ByteReceived parses the reply byte by byte, while WaitForResponse spins
 * until the shared _receiverState returns to Idle. Because the reply is held in shared fields,
 * commands run one at a time, and OpenCamera must run before any property is used.
 */
using System;
using System.Drawing;
using System.Linq;
using EvraRen.Utilities;
using EvraRen.Utilities.InputOutputHelper;

namespace EvraRen.Domain.Cameras.Devices
{
	internal sealed class SentechCLCamera : ICameraLinkCamera
	{
		/// <summary>
		/// States of the reply parser; WaitForResponse waits until the state is back at Idle.
		/// </summary>
		private enum ReceiverState
		{
			Idle,
			AwaitingSof,
			AwaitingDataLength,
			AwaitingData,
			AwaitingEof,
		}

		private const int TimeoutMs = 3000;

		/// <summary>
		/// Some registers share an address (0x10, 0x11), so FPS, SetExternalSyncOn and SetSyncOff
		/// read the register, change their own bits and write it back, which keeps the other bits.
		/// </summary>
		private const byte FormatAddress = 0x10;
		private const byte TriggerModeAddress = 0x10;
		private const byte FPSAddress = 0x11;
		private const byte ShutterSettingsAddress = 0x11;
		private const byte CameraLinkMappingAddress = 0x12;
		private const byte ShutterAddressL = 0x20;
		private const byte ShutterAddressH = 0x21;
		private const byte ShutterAddressM = 0x22;
		private const byte GainAddress = 0x31;
		private const byte VerticalStartAddressL = 0x90;
		private const byte VerticalStartAddressH = 0x91;
		private const byte VerticalSizeAddressL = 0xA0;
		private const byte VerticalSizeAddressH = 0xA1;

		private readonly ComDataParameters _comParameters;
		private ComPortBinaryWrapper _comPort;
		private ReceiverState _receiverState;
		private int _receivedDataLength;
		private byte[] _receivedData;

		/// <summary>
		/// 16777.215 x 1000 = 16777215 (0xFFFFFF), the largest value the three shutter bytes can
		/// hold.
		/// </summary>
		private static readonly decimal MaxShutterMs = 16777.215m;
		private static readonly decimal MaxGain = 255m;
		private Rectangle _aoi;

		public SentechCLCamera(ComDataParameters comParameters)
		{
			if (comParameters == null) throw new ArgumentNullException("comParameters");
			if (String.IsNullOrEmpty(comParameters.PortName)) throw new ArgumentException("CameraLink COM port name cannot be empty.");

			_comParameters = comParameters;

			// The test read throws if the camera does not answer; the finally block releases the
			// port either way, so the instance is left closed.
			try
			{
				this.OpenCamera(); // Test camera
			}
			finally
			{
				this.CloseCamera();
			}
		}

		public DeviceCameraInfo DeviceCameraInfo
		{
			get
			{
				return new DeviceCameraInfo(ActiveCameraDeviceBrandType.Sentech, this.SerialPortName, true, String.Empty, false, 0);
			}
		}

		public string SerialPortName
		{
			get { return _comParameters.PortName; }
		}

		public bool SupportsDataFlowEvaluation
		{
			get { return false; }
		}

		public CameraSupportedFeature SupportedFeaturesWhenOpen
		{
			get
			{
				return CameraSupportedFeature.ShutterMs |
					   CameraSupportedFeature.GainISO |
					   CameraSupportedFeature.FPS |
					   CameraSupportedFeature.AoiSize |
					   CameraSupportedFeature.AoiPosition;
			}
		}

		public CameraSupportedFeature SupportedFeaturesWhenRunning
		{
			get
			{
				return CameraSupportedFeature.ShutterMs |
					   CameraSupportedFeature.GainISO |
					   CameraSupportedFeature.FPS;
			}
		}

		public DecimalValueAndRange ShutterMs
		{
			get
			{
				var bytesL = SendReadCommand(ShutterAddressL).Single();
				var bytesH = SendReadCommand(ShutterAddressH).Single();
				var bytesM = SendReadCommand(ShutterAddressM).Single();
				// Rebuilds the 24-bit value little-endian, lowest byte first; for example 0xD4,
				// 0x30, 0x00 gives 12500, which is returned as 12.5 ms.
				double lines = BitConverter.ToInt32(new[] { bytesL, bytesH, bytesM, (byte)0x00 }, 0);
				var shutterMs = lines / 1000;
				return new DecimalValueAndRange { Value = (decimal)(shutterMs), Minimum = 0, Maximum = MaxShutterMs };
			}
			set
			{
				// Clamped, scaled by 1000 and truncated; 12.5 ms becomes 12500 (0x30D4), and its
				// low three bytes go to L, H and M in turn.
				var lines = (int)(Math.Min(value.Value, MaxShutterMs) * 1000m);

				var lineBytes = BitConverter.GetBytes(lines);
				SendWriteCommand(ShutterAddressL, new[] { lineBytes[0] });
				SendWriteCommand(ShutterAddressH, new[] { lineBytes[1] });
				SendWriteCommand(ShutterAddressM, new[] { lineBytes[2] });
			}
		}

		public DecimalValueAndRange GainISO
		{
			get
			{
				byte value = SendReadCommand(GainAddress).Single();
				return new DecimalValueAndRange { Value = value, Minimum = 0, Maximum = MaxGain };
			}
			set
			{
				// Anything above 255 becomes 255; the cast drops the fraction, so 12.7 is written
				// as 12.
				var gain = (byte)Math.Min(value.Value, MaxGain);
				SendWriteCommand(GainAddress, new[] { gain });
			}
		}

		public DecimalValueAndRange FPS
		{
			get
			{
				var value = SendReadCommand(FPSAddress).Single();
				// With bits 0x20 and 0x40 both clear the value reads as 1; if either is set it
				// reads as 0.
				value &= 0x60;
				return new DecimalValueAndRange { Value = (value == 0 ? 1 : 0), Minimum = 0, Maximum = 1 }; // FPS Accel - Normal
			}
			set
			{
				var było = SendReadCommand(FPSAddress).Single();
				// Clears 0x20 and 0x40 but keeps the register's other bits. A value that rounds to
				// 0 then sets 0x20, so the getter reads 0 back; a value of 1 leaves both bits
				// clear.
				było &= 159; // 0x9F
				if (Math.Round(value.Value) == 0)
				{
					było ^= 32; // 0x20 - Accel
				}
				SendWriteCommand(FPSAddress, new[] { było });
			}
		}

		public DecimalValueAndRangeItems HighSNR
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public Rectangle AOI
		{
			get { return _aoi; }
			set
			{
				// Only Top and Height reach the camera, each as its two low bytes (Top 300 =
				// 0x012C sends 0x2C, then 0x01); Left and Width are kept only in _aoi.
				_aoi = value;
				var topBytes = BitConverter.GetBytes(value.Top);
				var heightBytes = BitConverter.GetBytes(value.Height);
				SendWriteCommand(VerticalStartAddressL, new[] { topBytes[0] });
				SendWriteCommand(VerticalStartAddressH, new[] { topBytes[1] });
				SendWriteCommand(VerticalSizeAddressL, new[] { heightBytes[0] });
				SendWriteCommand(VerticalSizeAddressH, new[] { heightBytes[1] });
			}
		}

		public Size MaxFrameSize { get { throw new NotSupportedException(); } }

		public bool IsRunning
		{
			get { throw new InvalidOperationException("Value cannot be evaluated. A frame grabber is responsible for run/stop camera."); }
		}

		public void OpenCamera()
		{
			_comPort = new ComPortBinaryWrapper();
			_comPort.Open(_comParameters);
			_comPort.ByteReceived += ComPort_ByteReceived;

			this.SendReadCommand(FormatAddress); // Simple test connection
		}

		public void CloseCamera()
		{
			// The null check makes a repeated call do nothing.
			if (_comPort != null)
			{
				_comPort.ByteReceived -= ComPort_ByteReceived;
				_comPort.Dispose();
				_comPort = null;
			}
		}

		public CameraDataFlowInfo GetEstimatedDataFlowInfo()
		{
			throw new NotSupportedException();
		}

		public void ShowConfigDialog()
		{
			throw new NotSupportedException();
		}

		public CameraSyncMode SupportedSyncModes
		{
			get { return CameraSyncMode.ExternalTrigger; }
		}

		public void SetFwBusSyncOn(bool broadcast)
		{
			throw new NotSupportedException();
		}

		public void SetMasterSyncOn(MasterCameraTriggerParameters masterPars, SlaveCameraTriggerParameters slavePars)
		{
			throw new NotSupportedException();
		}

		public void SetSlaveSyncOn(SlaveCameraTriggerParameters slavePars)
		{
			throw new NotSupportedException();
		}

		public void SetExternalSyncOn(SlaveCameraTriggerParameters extPars)
		{
			// All three registers are read first so that the other bits survive the writes. Bit
			// 0x40 picks the trigger edge (clear = rising), clearing 0x08 selects the external
			// trigger, and bit 0x20 picks the input (clear = CameraLink).
			var data = SendReadCommand(TriggerModeAddress).Single();
			var shut = SendReadCommand(ShutterSettingsAddress).Single();
			var inp = SendReadCommand(CameraLinkMappingAddress).Single();

			if (extPars.RisingNotFalling) data &= 0xBF; // Trigger edge
			else data |= 0x40;
			shut &= 0xF7;// Ext trigger
			if (extPars.CameraLinkSignalInput == ClInputConnectorType.CameraLink) inp &= 0xDF;
			else inp |= 0x20;

			SendWriteCommand(TriggerModeAddress, new[] { data });
			SendWriteCommand(ShutterSettingsAddress, new[] { shut });
			SendWriteCommand(CameraLinkMappingAddress, new[] { inp });
		}

		public void SetSyncOff()
		{
			// Undoes only the 0x08 bit that SetExternalSyncOn clears.
			var bytes = SendReadCommand(ShutterSettingsAddress).Single();
			bytes |= 0x08; // ShutterSelect - Int
			SendWriteCommand(ShutterSettingsAddress, new[] { bytes });
		}

		public event EventHandler StartingOrStopping;

		public event TypeSafePropertyChangedEventHandler<LiveCameraPropertyName> PropertyChanged;


		#region Private helpers

		private byte[] SendReadCommand(byte commandCode)
		{
			// Frame layout: 0x02, 0x00, register, length 1, 0x00, 0x03. The state is reset before
			// sending, so a reply that arrives at once is parsed from its first byte.
			var command = new byte[] { 0x02, 0x00, commandCode, 1, 0x00, 0x03 };
			_receiverState = ReceiverState.AwaitingSof;
			_comPort.SendMessage(command, command.Length);

			WaitForResponse(commandCode);
			if (_receivedData == null) throw new InvalidOperationException(String.Format("Read command {0:X} failed!", commandCode));
			return _receivedData;
		}

		private void SendWriteCommand(byte commandCode, byte[] dataBytes)
		{
			// Frame layout: 0x02, 0x02, register, data length, the data, 0x03; setting gain 12
			// sends 02 02 31 01 0C 03.
			var command = new byte[] { 0x02, 0x02, commandCode, (byte)dataBytes.Length }
				.Concat(dataBytes)
				.ConcatOne((byte)0x03)
				.ToArray();
			_receiverState = ReceiverState.AwaitingSof;
			_comPort.SendMessage(command, command.Length);

			WaitForResponse(commandCode);
			// Success means exactly one reply byte equal to 0x01; Single throws for any other
			// count.
			if (_receivedData == null || _receivedData.Single() != 0x01) throw new InvalidOperationException(String.Format("Write command {0:X} failed!", commandCode));
		}

		private void WaitForResponse(byte commandCode)
		{
			var tStart = DateTime.Now;
			// Spins without sleeping until ComPort_ByteReceived completes or rejects a reply.
			while (_receiverState != ReceiverState.Idle)
			{
				if ((DateTime.Now - tStart).TotalMilliseconds >= TimeoutMs)
				{
					throw new InvalidOperationException(String.Format("The command {0:X} timed out. Is a Sentech camera connected?", commandCode));
				}
			}
		}

		private void ComPort_ByteReceived(object sender, MsgReceivedEventArgs<byte> e)
		{
			// Expects 0x02, a length byte, that many data bytes, then 0x03. A wrong first byte
			// ends the reply at once with a null buffer. A wrong last byte also nulls the buffer,
			// but only after the data has been read. Bytes that arrive while Idle are dropped.
			switch (_receiverState)
			{
				case ReceiverState.AwaitingSof:
					if (e.Message != 0x02)
					{
						_receivedData = null; // Error
						_receiverState = ReceiverState.Idle;
						break;
					}
					_receiverState = ReceiverState.AwaitingDataLength;
					break;
				case ReceiverState.AwaitingDataLength:
					_receivedDataLength = e.Message;
					_receivedData = new byte[0];
					_receiverState = ReceiverState.AwaitingData;
					break;
				case ReceiverState.AwaitingData:
					_receivedData = _receivedData.ConcatOne(e.Message).ToArray();
					_receivedDataLength--;
					if (_receivedDataLength <= 0)
					{
						_receiverState = ReceiverState.AwaitingEof;
					}
					break;
				case ReceiverState.AwaitingEof:
					if (e.Message != 0x03)
					{
						_receivedData = null; // Error
					}
					_receiverState = ReceiverState.Idle;
					break;
				default:
					throw new ArgumentOutOfRangeException("_receiverState");
				case ReceiverState.Idle:
					break;
			}
		}

		#endregion
	}

}
