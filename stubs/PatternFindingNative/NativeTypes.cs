// Stand-in for the native pattern finder of the DIC/vision engine that 021's CircleMarkerFinder
// points at (DigitalImageCorrelation_native.PatternFinder). It is opaque and holds no data: the
// finder's work is done by the managed half of the class. Compiled into PatternFinding.Interop
// as an internal type.

namespace DigitalImageCorrelation_native
{
	internal struct PatternFinder { }
}
