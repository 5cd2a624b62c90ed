// Stand-in for SpinSwitchLibrary, the camera maker's Windows library that switches a camera
// between USB or GigE drivers, which no registry serves: only what the callers name, the kind of
// interface a driver switch is for. The switching itself goes through Windows' device manager and
// has no stand-in.
namespace SpinSwitchLibrary
{
	public enum InterfaceType
	{
		USB
	}
}
