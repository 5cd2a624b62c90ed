// Stand-in for the camera types of the FLIR Spinnaker .NET SDK (SpinnakerNET), which no registry
// serves: the camera interfaces with the members the callers use. There is no camera here
// (ManagedSystem lists none), so nothing implements them and no ManagedCamera is made.
using System;
using SpinnakerNET.GenApi;

namespace SpinnakerNET
{
	/// <summary>The transport-layer device features of a camera.</summary>
	public class TransportLayerDevice
	{
		public StringNode DeviceModelName { get; private set; }
		public StringNode DeviceSerialNumber { get; private set; }
	}

	public interface IManagedCameraBase : IDisposable
	{
		INodeMap GetNodeMap();
		string GetGuiXml();
	}

	public interface IManagedCamera : IManagedCameraBase
	{
		INodeMap GetTLDeviceNodeMap();
		INodeMap GetTLStreamNodeMap();
		IManagedImage GetNextImage();
		IManagedImage GetNextImage(ulong timeoutMs);
		void Init();
		void DeInit();
		bool IsInitialized();
		bool IsStreaming();
		void BeginAcquisition();
		void EndAcquisition();
		void RegisterEvent(ManagedImageEvent imageEvent);
		void UnregisterEvent(ManagedImageEvent imageEvent);
		TransportLayerDevice TLDevice { get; }

		IInteger Width { get; }
		IInteger Height { get; }
		IInteger WidthMax { get; }
		IInteger HeightMax { get; }
		IInteger OffsetX { get; }
		IInteger OffsetY { get; }
		IFloat ExposureTime { get; }
		IFloat Gain { get; }
		IFloat AcquisitionFrameRate { get; }
		BoolNode AcquisitionFrameRateEnable { get; }
		Enumeration AcquisitionMode { get; }
		Enumeration ExposureAuto { get; }
		Enumeration ExposureMode { get; }
		Enumeration GainAuto { get; }
		Enumeration PixelFormat { get; }
		BoolNode ChunkModeActive { get; }
		Enumeration ChunkSelector { get; }
		BoolNode ChunkEnable { get; }
		Enumeration TriggerSelector { get; }
		Enumeration TriggerMode { get; }
		Enumeration TriggerSource { get; }
		Enumeration TriggerActivation { get; }
		Enumeration TriggerOverlap { get; }
		Enumeration LineSelector { get; }
		Enumeration LineMode { get; }
		Enumeration LineSource { get; }
		BoolNode LineInverter { get; }
		BoolNode V3_3Enable { get; }
	}

	/// <summary>
	/// The SDK's camera class, which the callers cast the listed cameras to. No camera is listed
	/// here, so nothing derives from it.
	/// </summary>
	public abstract class ManagedCamera : IManagedCamera
	{
		public abstract INodeMap GetNodeMap();
		public abstract string GetGuiXml();
		public abstract INodeMap GetTLDeviceNodeMap();
		public abstract INodeMap GetTLStreamNodeMap();
		public abstract IManagedImage GetNextImage();
		public abstract IManagedImage GetNextImage(ulong timeoutMs);
		public abstract void Init();
		public abstract void DeInit();
		public abstract bool IsInitialized();
		public abstract bool IsStreaming();
		public abstract void BeginAcquisition();
		public abstract void EndAcquisition();
		public abstract void RegisterEvent(ManagedImageEvent imageEvent);
		public abstract void UnregisterEvent(ManagedImageEvent imageEvent);
		public abstract TransportLayerDevice TLDevice { get; }

		public abstract IInteger Width { get; }
		public abstract IInteger Height { get; }
		public abstract IInteger WidthMax { get; }
		public abstract IInteger HeightMax { get; }
		public abstract IInteger OffsetX { get; }
		public abstract IInteger OffsetY { get; }
		public abstract IFloat ExposureTime { get; }
		public abstract IFloat Gain { get; }
		public abstract IFloat AcquisitionFrameRate { get; }
		public abstract BoolNode AcquisitionFrameRateEnable { get; }
		public abstract Enumeration AcquisitionMode { get; }
		public abstract Enumeration ExposureAuto { get; }
		public abstract Enumeration ExposureMode { get; }
		public abstract Enumeration GainAuto { get; }
		public abstract Enumeration PixelFormat { get; }
		public abstract BoolNode ChunkModeActive { get; }
		public abstract Enumeration ChunkSelector { get; }
		public abstract BoolNode ChunkEnable { get; }
		public abstract Enumeration TriggerSelector { get; }
		public abstract Enumeration TriggerMode { get; }
		public abstract Enumeration TriggerSource { get; }
		public abstract Enumeration TriggerActivation { get; }
		public abstract Enumeration TriggerOverlap { get; }
		public abstract Enumeration LineSelector { get; }
		public abstract Enumeration LineMode { get; }
		public abstract Enumeration LineSource { get; }
		public abstract BoolNode LineInverter { get; }
		public abstract BoolNode V3_3Enable { get; }
		public abstract void Dispose();
		public abstract AccessMode GetAccessMode();
	}
}
