// Stand-in for the system and interface types of the FLIR Spinnaker .NET SDK (SpinnakerNET), which
// no registry serves: only the members the callers use. There is no transport layer here: a
// ManagedSystem lists no interface, hence no camera, unless a test's own call gives it one
// (SimulatedInterfaces.Add, with the simulated cameras on that interface).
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

	/// <summary>
	/// A simulated interface (a network adapter or a USB host) with its transport-layer node map
	/// and its cameras.
	/// </summary>
	public class ManagedInterface : IManagedInterface
	{
		private readonly List<IManagedCamera> _cameras;
		private readonly INodeMap _tlNodeMap;
		private readonly List<ManagedInterfaceEvent> _events = new List<ManagedInterfaceEvent>();

		public ManagedInterface(INodeMap tlNodeMap, params IManagedCamera[] cameras)
		{
			_tlNodeMap = tlNodeMap;
			_cameras = new List<IManagedCamera>(cameras);
		}

		public List<IManagedCamera> GetCameras()
		{
			lock (_cameras) return new List<IManagedCamera>(_cameras);
		}

		public INodeMap GetTLNodeMap()
		{
			return _tlNodeMap;
		}

		public void RegisterEvent(ManagedInterfaceEvent interfaceEvent)
		{
			lock (_events) _events.Add(interfaceEvent);
		}

		public void UnregisterEvent(ManagedInterfaceEvent interfaceEvent)
		{
			lock (_events) _events.Remove(interfaceEvent);
		}

		public void Dispose()
		{
		}
	}

	/// <summary>The interfaces a test has connected; none otherwise.</summary>
	public static class SimulatedInterfaces
	{
		private static readonly List<IManagedInterface> _interfaces = new List<IManagedInterface>();

		public static void Add(IManagedInterface managedInterface) { lock (_interfaces) _interfaces.Add(managedInterface); }

		public static void Clear() { lock (_interfaces) _interfaces.Clear(); }

		internal static List<IManagedInterface> List() { lock (_interfaces) return new List<IManagedInterface>(_interfaces); }
	}

	public interface IManagedSystem : IDisposable
	{
		List<IManagedInterface> GetInterfaces();
	}

	public class ManagedSystem : IManagedSystem
	{
		public List<IManagedInterface> GetInterfaces()
		{
			return SimulatedInterfaces.List();
		}

		public void Dispose()
		{
		}
	}
}
