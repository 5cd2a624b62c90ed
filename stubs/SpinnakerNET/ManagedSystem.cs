// Stand-in for the system and interface types of the FLIR Spinnaker .NET SDK (SpinnakerNET), which
// no registry serves: only the members the callers use. There is no transport layer here: a
// ManagedSystem lists no interface, hence no camera, unless a test's own call gives it one
// (SimulatedInterfaces.Add, with the simulated cameras on that interface).
using System;
using System.Collections.Generic;

namespace SpinnakerNET
{
	public interface IManagedInterface
	{
		List<IManagedCamera> GetCameras();
	}

	/// <summary>A simulated interface (a network adapter or a USB host) with its cameras.</summary>
	public class ManagedInterface : IManagedInterface
	{
		private readonly List<IManagedCamera> _cameras;

		public ManagedInterface(params IManagedCamera[] cameras)
		{
			_cameras = new List<IManagedCamera>(cameras);
		}

		public List<IManagedCamera> GetCameras()
		{
			return new List<IManagedCamera>(_cameras);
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

	public class ManagedSystem : IDisposable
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
