// Stand-in for the camera types of the FLIR Spinnaker .NET SDK (SpinnakerNET), which no registry
// serves: only the members the callers use. There is no camera here: ManagedSystem lists only the
// interfaces and cameras a test gives it (SimulatedInterfaces.Add). A simulated ManagedCamera holds
// the node map a test fills (its features) and its transport-layer device node map (model name,
// serial number); the typed feature properties look their node up by its feature name once the
// camera is initialised. While the camera acquires, an image a test hands to DeliverImage goes to
// every registered image listener (a copy each), or, with none, to GetNextImage; a stopped camera
// sends none.
using System;
using System.Collections.Generic;
using SpinnakerNET.GenApi;

namespace SpinnakerNET
{
	/// <summary>The transport-layer device features of a camera.</summary>
	public class TransportLayerDevice
	{
		private readonly INodeMap _nodeMap;

		internal TransportLayerDevice(INodeMap nodeMap)
		{
			_nodeMap = nodeMap;
		}

		public StringNode DeviceModelName { get { return _nodeMap.GetNode<StringNode>("DeviceModelName"); } }
		public StringNode DeviceSerialNumber { get { return _nodeMap.GetNode<StringNode>("DeviceSerialNumber"); } }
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

	public class ManagedCamera : IManagedCamera
	{
		private readonly NodeMap _nodeMap;
		private readonly NodeMap _tlDeviceNodeMap;
		private readonly NodeMap _tlStreamNodeMap;
		private readonly List<ManagedImageEvent> _imageEvents = new List<ManagedImageEvent>();
		private readonly Queue<ManagedImage> _images = new Queue<ManagedImage>();
		private bool _initialized;
		private bool _acquiring;

		/// <summary>
		/// A simulated camera with the given features and transport-layer device (and stream)
		/// features.
		/// </summary>
		public ManagedCamera(NodeMap nodeMap, NodeMap tlDeviceNodeMap, NodeMap tlStreamNodeMap = null)
		{
			_nodeMap = nodeMap;
			_tlDeviceNodeMap = tlDeviceNodeMap;
			_tlStreamNodeMap = tlStreamNodeMap ?? new NodeMap();
			AccessMode = AccessMode.RW;
		}

		/// <summary>How this application may open the device (RW when no one else holds it).</summary>
		public AccessMode AccessMode { get; set; }

		public AccessMode GetAccessMode()
		{
			return AccessMode;
		}

		public INodeMap GetTLDeviceNodeMap()
		{
			return _tlDeviceNodeMap;
		}

		public INodeMap GetTLStreamNodeMap()
		{
			return _tlStreamNodeMap;
		}

		public IManagedImage GetNextImage()
		{
			return GetNextImage(ulong.MaxValue);
		}

		/// <summary>The next image the camera sent, waiting at most timeoutMs for one.</summary>
		public IManagedImage GetNextImage(ulong timeoutMs)
		{
			if (!_acquiring)
				throw new SpinnakerException("Camera is not acquiring.");
			lock (_images)
			{
				if (_images.Count == 0)
					System.Threading.Monitor.Wait(_images, timeoutMs > int.MaxValue ? System.Threading.Timeout.Infinite : (int)timeoutMs);
				if (_images.Count == 0)
					throw new SpinnakerException("No image within " + timeoutMs + " ms.", Error.SPINNAKER_ERR_TIMEOUT);
				return _images.Dequeue();
			}
		}

		public void Init()
		{
			_initialized = true;
		}

		public void DeInit()
		{
			_acquiring = false;
			_initialized = false;
		}

		public bool IsInitialized()
		{
			return _initialized;
		}

		public bool IsStreaming()
		{
			return _acquiring;
		}

		public void BeginAcquisition()
		{
			if (!_initialized)
				throw new SpinnakerException("Camera is not initialized.");
			if (_acquiring)
				throw new SpinnakerException("Camera is already acquiring.");
			_acquiring = true;
		}

		public void EndAcquisition()
		{
			if (!_acquiring)
				throw new SpinnakerException("Camera is not acquiring.");
			_acquiring = false;
		}

		public void RegisterEvent(ManagedImageEvent imageEvent)
		{
			lock (_imageEvents) _imageEvents.Add(imageEvent);
		}

		public void UnregisterEvent(ManagedImageEvent imageEvent)
		{
			lock (_imageEvents)
			{
				if (!_imageEvents.Remove(imageEvent))
					throw new SpinnakerException("The event is not registered.");
			}
		}

		public INodeMap GetNodeMap()
		{
			if (!_initialized)
				throw new SpinnakerException("Camera is not initialized.");
			return _nodeMap;
		}

		/// <summary>The GUI layout the camera carries; a simulated camera carries none.</summary>
		public string GetGuiXml()
		{
			return string.Empty;
		}

		public TransportLayerDevice TLDevice { get { return new TransportLayerDevice(_tlDeviceNodeMap); } }

		/// <summary>
		/// The camera sends an image: while acquiring, each registered listener gets its own copy
		/// (which it releases) and the image itself is released; with no listener, the image waits
		/// for GetNextImage.
		/// </summary>
		public void DeliverImage(ManagedImage image)
		{
			ManagedImageEvent[] listeners;
			lock (_imageEvents) listeners = _imageEvents.ToArray();
			if (_acquiring && listeners.Length == 0)
			{
				lock (_images)
				{
					_images.Enqueue(image);
					System.Threading.Monitor.PulseAll(_images);
				}
				return;
			}
			if (_acquiring)
			{
				foreach (ManagedImageEvent listener in listeners)
				{
					listener.OnImageEvent(image.Copy());
				}
			}
			image.Release();
		}

		public void Dispose()
		{
			DeInit();
		}

		private T Feature<T>(string name) where T : class, INode
		{
			return _initialized ? _nodeMap.GetNode<T>(name) : null;
		}

		public IInteger Width { get { return Feature<IInteger>("Width"); } }
		public IInteger Height { get { return Feature<IInteger>("Height"); } }
		public IInteger WidthMax { get { return Feature<IInteger>("WidthMax"); } }
		public IInteger HeightMax { get { return Feature<IInteger>("HeightMax"); } }
		public IInteger OffsetX { get { return Feature<IInteger>("OffsetX"); } }
		public IInteger OffsetY { get { return Feature<IInteger>("OffsetY"); } }
		public IFloat ExposureTime { get { return Feature<IFloat>("ExposureTime"); } }
		public IFloat Gain { get { return Feature<IFloat>("Gain"); } }
		public IFloat AcquisitionFrameRate { get { return Feature<IFloat>("AcquisitionFrameRate"); } }
		public BoolNode AcquisitionFrameRateEnable { get { return Feature<BoolNode>("AcquisitionFrameRateEnable"); } }
		public Enumeration AcquisitionMode { get { return Feature<Enumeration>("AcquisitionMode"); } }
		public Enumeration ExposureAuto { get { return Feature<Enumeration>("ExposureAuto"); } }
		public Enumeration ExposureMode { get { return Feature<Enumeration>("ExposureMode"); } }
		public Enumeration GainAuto { get { return Feature<Enumeration>("GainAuto"); } }
		public Enumeration PixelFormat { get { return Feature<Enumeration>("PixelFormat"); } }
		public BoolNode ChunkModeActive { get { return Feature<BoolNode>("ChunkModeActive"); } }
		public Enumeration ChunkSelector { get { return Feature<Enumeration>("ChunkSelector"); } }
		public BoolNode ChunkEnable { get { return Feature<BoolNode>("ChunkEnable"); } }
		public Enumeration TriggerSelector { get { return Feature<Enumeration>("TriggerSelector"); } }
		public Enumeration TriggerMode { get { return Feature<Enumeration>("TriggerMode"); } }
		public Enumeration TriggerSource { get { return Feature<Enumeration>("TriggerSource"); } }
		public Enumeration TriggerActivation { get { return Feature<Enumeration>("TriggerActivation"); } }
		public Enumeration TriggerOverlap { get { return Feature<Enumeration>("TriggerOverlap"); } }
		public Enumeration LineSelector { get { return Feature<Enumeration>("LineSelector"); } }
		public Enumeration LineMode { get { return Feature<Enumeration>("LineMode"); } }
		public Enumeration LineSource { get { return Feature<Enumeration>("LineSource"); } }
		public BoolNode LineInverter { get { return Feature<BoolNode>("LineInverter"); } }
		public BoolNode V3_3Enable { get { return Feature<BoolNode>("V3_3Enable"); } }
	}
}
