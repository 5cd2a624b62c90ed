// Stand-in for the system and interface types of the FLIR Spinnaker .NET SDK (SpinnakerNET), which
// no registry serves: only the members the callers use. It is a device SDK with no transport layer
// here: a ManagedSystem lists no interface, hence no camera.
using System;
using System.Collections.Generic;
using SpinnakerNET.GenApi;

namespace SpinnakerNET
{
	public interface IManagedInterface : IDisposable
	{
		List<IManagedCamera> GetCameras();
		INodeMap GetTLNodeMap();
		void RegisterEvent(ManagedInterfaceEvent interfaceEvent);
		void UnregisterEvent(ManagedInterfaceEvent interfaceEvent);
	}

	/// <summary>The base of a device arrival and removal listener on an interface.</summary>
	public abstract class ManagedInterfaceEvent
	{
		protected internal virtual void OnDeviceArrival(ulong serialNumber)
		{
		}

		protected internal virtual void OnDeviceRemoval(ulong serialNumber)
		{
		}
	}

	public interface IManagedSystem : IDisposable
	{
		List<IManagedInterface> GetInterfaces();
	}

	public class ManagedSystem : IManagedSystem
	{
		/// <summary>The network adapters and USB hosts the SDK finds cameras on: none here.</summary>
		public List<IManagedInterface> GetInterfaces()
		{
			return new List<IManagedInterface>();
		}

		public void Dispose()
		{
		}
	}
}
