// Stand-in for DOLI's DoPE .NET API (Doli.DoPE) to the EDC test-rig controller, which no registry
// serves: only the members the project calls. It finds no controller: opening one throws
// DoPEException unless a test's own call (SimulatedControllers.Add) gives a simulated controller
// that serial number. A simulated controller keeps what the commands set (setup, drive, basic
// tares, moves, checks, enabled keys, display) and sends the controller's data message when the
// test asks it to; the data it sends are the raw values minus the basic tares.
using System;
using System.Collections.Generic;

namespace Doli.DoPE
{
	public static class DoPE
	{
		/// <summary>The middleware version this stand-in offers.</summary>
		public const string ApiVersion = "2.81";

		public enum ERR : short { SUCCESS = 0, NOT_CONNECTED = 1, API_VERSION = 2 }
		/// <summary>Sensor numbers; they index OnData.Data.Sensor.</summary>
		public enum SENSOR : short { DRIVE_POSITION = 0, FORCE = 1, EXTENSION = 2, USER3 = 3, USER4 = 4, USER5 = 5, USER6 = 6, USER7 = 7 }
		/// <summary>Control channels, numbered as the sensors they control.</summary>
		public enum CTRL : short { SPEED = 0, FORCE = 1, EXTENSION = 2 }
		public enum CHK_ID : short { CHK_1 = 1, CHK_2 = 2 }
		/// <summary>Check modes, numbered below and above as the supervision modes.</summary>
		public enum CHK_MODE : short { UNDER_TIME_PLUS_BASIC_TARE = 0, ABOVE_TIME_PLUS_BASIC_TARE = 1 }
		public enum ACTION : short { PRA_STOP, PRA_SWITCH }
		public enum BASICTARE : short { ZERO }
		public enum DESTMODE : short { STOPPED }
		public enum DYN_PEAKCTRL : short { Peak }
		public enum OpenBy { SerNo }
		public enum KEY : short { }
		public enum SETUP_NUMBER : short { }
		public enum LineState { Offline, Online }

		public delegate int LineHandler(LineState lineState, object parameter);
		public delegate int MessageHandler<T>(ref T message, object parameter);

		public class UserScale
		{
			private readonly Dictionary<SENSOR, double> _scale = new Dictionary<SENSOR, double>();

			public double this[SENSOR sensor]
			{
				get { return _scale.TryGetValue(sensor, out var value) ? value : 1; }
				set { _scale[sensor] = value; }
			}
		}

		public struct SensorData { public double[] Sensor; }
		public struct OnData { public ERR DoPError; public SensorData Data; }
		public struct OnCommandError { public short CommandNumber; public short ErrorNumber; public short usTAN; }
		public struct OnCheckMsg { public CHK_ID CheckId; }
		public struct OnPosMsg { public double Position; }
		public struct OnRuntimeError { public short ErrorNumber; }
		public struct OnShieldMsg { public ERR DoPError; public short SensorNo; }
		public struct OnKeyMsg { public long Keys; public long OemKeys; }

		/// <summary>Throws when the offered middleware is older than the version the caller needs.</summary>
		public static void CheckApi(string requiredVersion)
		{
			if (new Version(requiredVersion) > new Version(ApiVersion))
				throw new DoPEException(ERR.API_VERSION, "DoPE " + ApiVersion + " is older than the required " + requiredVersion);
		}
	}

	public class DoPEException : Exception
	{
		public DoPEException(DoPE.ERR error, string message)
			: base(message + " (" + error + ")")
		{
			Error = error;
		}

		public DoPE.ERR Error { get; private set; }
	}

	/// <summary>A supervision check as the controller holds it.</summary>
	public class SimulatedCheck
	{
		public DoPE.SENSOR Sensor;
		public double Limit;
		public double BasicTare;
		public DoPE.CHK_MODE Mode;
		public DoPE.ACTION Action;
	}

	/// <summary>A simulated EDC controller; commands change its state, RaiseData sends its data message.</summary>
	public class SimulatedController
	{
		internal Edc Connection;
		internal short Tan;

		public short SetupNumber { get; internal set; }
		public bool DriveOn { get; internal set; }
		public bool Moving { get; internal set; }
		public DoPE.CTRL MoveControl { get; internal set; }
		public double Speed { get; internal set; }
		public double Destination { get; internal set; }
		public int HalfCycles { get; internal set; }
		public long EnabledKeys { get; internal set; }
		public string HeadLine { get; internal set; }
		public string[] MeasuringValues { get; internal set; }
		public double[] RawSensors { get; } = new double[8];
		public double[] BasicTares { get; } = new double[8];
		public Dictionary<DoPE.CHK_ID, SimulatedCheck> Checks { get; } = new Dictionary<DoPE.CHK_ID, SimulatedCheck>();

		public void RaiseData(params double[] rawSensors)
		{
			Array.Copy(rawSensors, RawSensors, Math.Min(rawSensors.Length, RawSensors.Length));
			var sensors = new double[RawSensors.Length];
			for (int i = 0; i < sensors.Length; i++)
				sensors[i] = RawSensors[i] - BasicTares[i];
			var msg = new DoPE.OnData { DoPError = DoPE.ERR.SUCCESS, Data = new DoPE.SensorData { Sensor = sensors } };
			Connection?.Eh.Raise(msg);
		}
	}

	/// <summary>The controllers on this machine: none until a test adds one.</summary>
	public static class SimulatedControllers
	{
		private static readonly Dictionary<int, SimulatedController> _controllers = new Dictionary<int, SimulatedController>();

		public static void Add(int serialNumber, SimulatedController controller) { lock (_controllers) _controllers[serialNumber] = controller; }
		public static void Remove(int serialNumber) { lock (_controllers) _controllers.Remove(serialNumber); }

		internal static SimulatedController Find(int serialNumber)
		{
			lock (_controllers) return _controllers.TryGetValue(serialNumber, out var controller) ? controller : null;
		}
	}

	/// <summary>A connection to one EDC controller.</summary>
	public class Edc : IDisposable
	{
		private readonly int _serialNumber;
		internal SimulatedController Controller;

		public Edc(DoPE.OpenBy openBy, int serialNumber)
		{
			_serialNumber = serialNumber;
			Controller = SimulatedControllers.Find(serialNumber);
			if (Controller == null)
				throw new DoPEException(DoPE.ERR.NOT_CONNECTED, "No EDC with serial number " + serialNumber + " found");
			Controller.Connection = this;
			Setup = new EdcSetup(this);
			Eh = new EdcEventHandlers();
			Display = new EdcDisplay(this);
			Tare = new EdcTare(this);
			Check = new EdcCheck(this);
			Move = new EdcMove(this);
			Rmc = new EdcRmc(this);
			Key = new EdcKey();
		}

		public EdcSetup Setup { get; private set; }
		public EdcEventHandlers Eh { get; private set; }
		public EdcDisplay Display { get; private set; }
		public EdcTare Tare { get; private set; }
		public EdcCheck Check { get; private set; }
		public EdcMove Move { get; private set; }
		public EdcRmc Rmc { get; private set; }
		public EdcKey Key { get; private set; }

		public bool IsConnected()
		{
			return Controller != null && SimulatedControllers.Find(_serialNumber) == Controller;
		}

		/// <summary>Runs a command on the controller, or reports the lost connection.</summary>
		internal DoPE.ERR Command(Action<SimulatedController> command)
		{
			if (!IsConnected())
				return DoPE.ERR.NOT_CONNECTED;
			command(Controller);
			return DoPE.ERR.SUCCESS;
		}

		internal DoPE.ERR Command(ref short tan, Action<SimulatedController> command)
		{
			var result = Command(command);
			if (result == DoPE.ERR.SUCCESS)
				tan = ++Controller.Tan;
			return result;
		}

		public void Dispose()
		{
			if (Controller != null && Controller.Connection == this)
				Controller.Connection = null;
			Controller = null;
		}
	}

	public class EdcSetup
	{
		private readonly Edc _edc;
		internal EdcSetup(Edc edc) { _edc = edc; }

		public DoPE.ERR SelSetup(DoPE.SETUP_NUMBER setupNumber, DoPE.UserScale scale, ref short tanFirst, ref short tanLast)
		{
			var result = _edc.Command(ref tanFirst, c => c.SetupNumber = (short)setupNumber);
			tanLast = tanFirst;
			return result;
		}
	}

	public class EdcEventHandlers
	{
		public event DoPE.LineHandler OnLineHdlr;
		public event DoPE.MessageHandler<DoPE.OnData> OnDataHdlr;
		public event DoPE.MessageHandler<DoPE.OnCommandError> OnCommandErrorHdlr;
		public event DoPE.MessageHandler<DoPE.OnPosMsg> OnPosMsgHdlr;
		public event DoPE.MessageHandler<DoPE.OnCheckMsg> OnCheckMsgHdlr;
		public event DoPE.MessageHandler<DoPE.OnRuntimeError> OnRuntimeErrorHdlr;
		public event DoPE.MessageHandler<DoPE.OnShieldMsg> OnShieldMsgHdlr;
		public event DoPE.MessageHandler<DoPE.OnKeyMsg> OnKeyMsgHdlr;

		internal void Raise(DoPE.OnData message) { OnDataHdlr?.Invoke(ref message, null); }
	}

	public class EdcDisplay
	{
		private readonly Edc _edc;
		internal EdcDisplay(Edc edc) { _edc = edc; }

		public DoPE.ERR Clear() { return _edc.Command(c => { c.HeadLine = null; c.MeasuringValues = null; }); }
		public DoPE.ERR HeadLine(string text) { return _edc.Command(c => c.HeadLine = text); }

		public DoPE.ERR MValue(string value1, string value2, string unit1, string unit2)
		{
			return _edc.Command(c => c.MeasuringValues = new[] { value1, value2, unit1, unit2 });
		}
	}

	public class EdcTare
	{
		private readonly Edc _edc;
		internal EdcTare(Edc edc) { _edc = edc; }

		public DoPE.ERR GetBasicTare(DoPE.SENSOR sensor, ref double basicTare)
		{
			double value = 0;
			var result = _edc.Command(c => value = c.BasicTares[(int)sensor]);
			basicTare = value;
			return result;
		}

		/// <summary>ZERO makes the sensor's present raw value its basic tare.</summary>
		public DoPE.ERR SetBasicTare(DoPE.SENSOR sensor, DoPE.BASICTARE mode, double value)
		{
			return _edc.Command(c => c.BasicTares[(int)sensor] = c.RawSensors[(int)sensor] + value);
		}
	}

	public class EdcCheck
	{
		private readonly Edc _edc;
		internal EdcCheck(Edc edc) { _edc = edc; }

		public DoPE.ERR SetCheckX(DoPE.CHK_ID id, DoPE.SENSOR sensor, double limit, double basicTare, DoPE.CHK_MODE mode,
			DoPE.ACTION action, DoPE.CTRL ctrl, double parameter1, double parameter2, double parameter3, double parameter4, ref short tan)
		{
			return _edc.Command(ref tan, c => c.Checks[id] = new SimulatedCheck { Sensor = sensor, Limit = limit, BasicTare = basicTare, Mode = mode, Action = action });
		}
	}

	/// <summary>
	/// The modes of the dynamic cycles and of the preload limit come as the caller's enums, whose
	/// numbers are the controller's.
	/// </summary>
	public class EdcMove
	{
		private readonly Edc _edc;
		internal EdcMove(Edc edc) { _edc = edc; }

		public DoPE.ERR On() { return _edc.Command(c => c.DriveOn = true); }
		public DoPE.ERR Off() { return _edc.Command(c => { c.DriveOn = false; c.Moving = false; }); }

		public DoPE.ERR Pos(DoPE.CTRL ctrl, double speed, double destination, ref short tan)
		{
			return _edc.Command(ref tan, c => Start(c, ctrl, speed, destination));
		}

		public DoPE.ERR PosExt(DoPE.CTRL moveCtrl, double speed, Enum limitMode, double limitPosition,
			DoPE.CTRL destinationCtrl, double destination, DoPE.DESTMODE destinationMode, ref short tan)
		{
			return _edc.Command(ref tan, c => Start(c, destinationCtrl, speed, destination));
		}

		public DoPE.ERR SHalt(ref short tan)
		{
			return _edc.Command(ref tan, c => c.Moving = false);
		}

		public DoPE.ERR DynCycles(Enum waveForm, bool peakControlOn, DoPE.DYN_PEAKCTRL peakControl, DoPE.CTRL ctrl, bool relative,
			double speed, double offset, double amplitude, double haltAtPlus, double haltAtMinus, double frequency, int halfCycles,
			double speed2, double amplitude2,
			Enum frequencySweepMode, double frequencySweepEnd, double frequencySweepTime, int frequencySweepCount,
			Enum offsetSweepMode, double offsetSweepEnd, double offsetSweepTime, int offsetSweepCount,
			Enum amplitudeSweepMode, double amplitudeSweepEnd, double amplitudeSweepTime, int amplitudeSweepCount,
			Enum superpositionMode, double superpositionFrequency, double superpositionAmplitude,
			Enum softLoopMode, DoPE.SENSOR softLoopSensor, double softLoopValue1, double softLoopValue2, double softLoopScale,
			ref short tan)
		{
			return _edc.Command(ref tan, c =>
			{
				Start(c, ctrl, speed, offset);
				c.HalfCycles = halfCycles;
			});
		}

		/// <summary>A move needs the drive switched on; with the drive off it does not start.</summary>
		private static void Start(SimulatedController c, DoPE.CTRL ctrl, double speed, double destination)
		{
			c.MoveControl = ctrl;
			c.Speed = speed;
			c.Destination = destination;
			c.Moving = c.DriveOn;
		}
	}

	public class EdcRmc
	{
		private readonly Edc _edc;
		internal EdcRmc(Edc edc) { _edc = edc; }

		public DoPE.ERR Enable(long keys, long oemKeys)
		{
			return _edc.Command(c => c.EnabledKeys = keys);
		}
	}

	public class EdcKey
	{
		/// <summary>True when the key's bit is set in the pressed-keys mask.</summary>
		public bool KeyPressed(DoPE.KEY key, long keys, long oemKeys)
		{
			return (keys & (1L << (short)key)) != 0;
		}
	}
}
