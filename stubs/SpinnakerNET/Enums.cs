// Stand-in for the FLIR Spinnaker .NET SDK (SpinnakerNET), which no registry serves: the feature
// enumerations whose member names the callers write into enumeration nodes (as ToString()), only
// the members they name. TriggerSourceEnums numbers the lines from 1, so that a GPIO pin number
// cast to it gives the line of that pin (pin 1 is Line0, as the callers' output-line mapping has it).
namespace SpinnakerNET
{
	public enum AcquisitionModeEnums { Continuous }

	public enum ExposureAutoEnums { Off, Continuous }

	public enum ExposureModeEnums { Timed }

	public enum GainAutoEnums { Off }

	public enum ChunkSelectorEnums { Timestamp }

	public enum LineSelectorEnums { Line0, Line1, Line2, Line3 }

	public enum LineModeEnums { Output }

	public enum LineSourceEnums { ExposureActive }

	public enum TriggerSelectorEnums { FrameStart }

	public enum TriggerModeEnums { Off, On }

	public enum TriggerSourceEnums { Line0 = 1, Line1 = 2, Line2 = 3, Line3 = 4 }

	public enum TriggerActivationEnums { RisingEdge, FallingEdge }

	public enum TriggerOverlapEnums { ReadOut }
}
