/*
 * Bit flags that can be combined; AllObjects sets all three bits, which gives the value 7.
 */
using System;

namespace EvraRen.Domain.Repository
{
	[Flags]
	internal enum CameraStorageComputationObjects
	{
		None = 0,
		MarkerDetector = 1 << 0,
		NeckTrackerInitializer = 1 << 1,
		PatternQualityEvaluator = 1 << 2,
		AllObjects = MarkerDetector | NeckTrackerInitializer | PatternQualityEvaluator
	}
}
