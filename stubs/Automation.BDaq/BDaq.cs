// Stand-in for Advantech's DAQNavi .NET library (Automation.BDaq), which no registry serves: only
// the members the project calls. It finds no device: selecting a device number that no test has
// given (SimulatedDevices.Add) throws DaqException(ErrorDeviceNotExist), and a read or write on a
// device that has gone away returns that error code. A simulated card holds one voltage and one
// value range per channel; Read returns the voltage, Write stores it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Automation.BDaq
{
	public enum ValueRange
	{
		V_Neg15To15, V_Neg10To10, V_Neg5To5, V_Neg2pt5To2pt5, V_Neg1pt25To1pt25, V_Neg1To1,
		V_0To15, V_0To10, V_0To5, V_0To2pt5, V_0To1pt25, V_0To1,
		mV_Neg625To625, mV_Neg500To500, mV_Neg312pt5To312pt5, mV_Neg200To200, mV_Neg150To150,
		mV_Neg100To100, mV_Neg50To50, mV_Neg30To30, mV_Neg20To20, mV_Neg15To15, mV_Neg10To10, mV_Neg5To5,
		mV_0To625, mV_0To500, mV_0To150, mV_0To100, mV_0To50, mV_0To20, mV_0To15, mV_0To10,
		mA_Neg20To20, mA_0To20, mA_4To20, mA_0To24,
		V_Neg2To2, V_Neg4To4, V_Neg20To20
	}

	public enum ErrorCode
	{
		Success = 0,
		ErrorDeviceNotExist,
		ErrorParamOutOfRange
	}

	public class DaqException : Exception
	{
		public DaqException(ErrorCode errorCode)
			: base("DAQ function failed: " + errorCode)
		{
			ErrorCode = errorCode;
		}

		public ErrorCode ErrorCode { get; private set; }
	}

	public class DeviceInformation
	{
		public DeviceInformation(int deviceNumber)
		{
			DeviceNumber = deviceNumber;
		}

		public int DeviceNumber { get; set; }
	}

	/// <summary>A simulated card: one voltage and one value range per channel.</summary>
	public class SimulatedDevice
	{
		public SimulatedDevice(int channelCount, ValueRange valueRange)
		{
			Volts = new double[channelCount];
			ValueRanges = Enumerable.Repeat(valueRange, channelCount).ToArray();
		}

		public double[] Volts { get; private set; }
		public ValueRange[] ValueRanges { get; private set; }
	}

	/// <summary>The cards present on this machine: none until a test adds one.</summary>
	public static class SimulatedDevices
	{
		private static readonly Dictionary<int, SimulatedDevice> _devices = new Dictionary<int, SimulatedDevice>();

		public static void Add(int deviceNumber, SimulatedDevice device) { lock (_devices) _devices[deviceNumber] = device; }
		public static void Remove(int deviceNumber) { lock (_devices) _devices.Remove(deviceNumber); }

		internal static SimulatedDevice Find(int deviceNumber)
		{
			lock (_devices) return _devices.TryGetValue(deviceNumber, out var device) ? device : null;
		}
	}

	public class AnalogChannel
	{
		private readonly SimulatedDevice _device;
		private readonly int _channel;

		internal AnalogChannel(SimulatedDevice device, int channel)
		{
			_device = device;
			_channel = channel;
		}

		public ValueRange ValueRange
		{
			get { return _device.ValueRanges[_channel]; }
			set { _device.ValueRanges[_channel] = value; }
		}
	}

	/// <summary>What the instant analog input and output controls share: the selected card.</summary>
	public abstract class InstantCtrlBase : IDisposable
	{
		private DeviceInformation _selectedDevice;
		private SimulatedDevice _device;

		public DeviceInformation SelectedDevice
		{
			get { return _selectedDevice; }
			set
			{
				var device = SimulatedDevices.Find(value.DeviceNumber);
				if (device == null)
					throw new DaqException(ErrorCode.ErrorDeviceNotExist);
				_selectedDevice = value;
				_device = device;
			}
		}

		public bool Initialized { get { return _device != null; } }

		public int ChannelCount { get { return _device == null ? 0 : _device.Volts.Length; } }

		public AnalogChannel[] Channels
		{
			get { return Enumerable.Range(0, ChannelCount).Select(ch => new AnalogChannel(_device, ch)).ToArray(); }
		}

		/// <summary>Checks that the card is still there and the channel exists.</summary>
		protected ErrorCode Access(int channel, out SimulatedDevice device)
		{
			device = _device;
			if (device == null || SimulatedDevices.Find(_selectedDevice.DeviceNumber) != device)
				return ErrorCode.ErrorDeviceNotExist;
			return channel < 0 || channel >= device.Volts.Length ? ErrorCode.ErrorParamOutOfRange : ErrorCode.Success;
		}

		public void Cleanup()
		{
			_device = null;
		}

		public void Dispose()
		{
			Cleanup();
		}
	}

	public class InstantAiCtrl : InstantCtrlBase
	{
		public ErrorCode Read(int channel, out double value)
		{
			SimulatedDevice device;
			var result = Access(channel, out device);
			value = result == ErrorCode.Success ? device.Volts[channel] : 0;
			return result;
		}
	}

	public class InstantAoCtrl : InstantCtrlBase
	{
		public ErrorCode Write(int channel, double value)
		{
			SimulatedDevice device;
			var result = Access(channel, out device);
			if (result == ErrorCode.Success)
				device.Volts[channel] = value;
			return result;
		}
	}
}
