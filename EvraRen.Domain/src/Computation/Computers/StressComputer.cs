/*
 * Computes stress values for stress-computable primitives from the available forces: an optional
 * test-rig force plus one force per force gauge, derived from the gauge's change in length. Each
 * force goes through MeasuredData.ComputeStress with a line's cross-section area, and the named
 * results are written to the primitives. UpdateReference instead writes a zero stress for each
 * reference gauge name.
 */
using System;
using JetBrains.Annotations;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;

namespace EvraRen.Domain.Computation.Computers
{
	internal static class StressComputer
	{
		internal static void Compute(
			[NotNull] ReferenceTrackedData referenceInfo,
			[NotNull] RealTrackedData data,
			[NotNull] MeasuredData measuredData)
		{
			if (referenceInfo == null)
				throw new ArgumentNullException("referenceInfo");

			if (data == null)
				throw new ArgumentNullException("data");

			if (measuredData == null)
				throw new ArgumentNullException("measuredData");

			// Force order is the test-rig force first when sensor data exists, then the gauges in
			// order; each primitive's stress list follows this order.
			List<ValueNamePair> forces = new List<ValueNamePair>();
			if (measuredData.TestRigSensorData != null)
				forces.Add(GetTestRigForce(measuredData));

			forces.AddRange(GetForceGaugeForces(referenceInfo, data));

			IStressComputable[] stressComputables = data.GetPrimitivesOfType<IStressComputable>();

			var stressableLines = referenceInfo.GetPrimitivesOfType<IStressableLine>().ToArray();
			// The i-th stressable line of the reference supplies the area for the i-th
			// stress-computable primitive of the current data, so both lists must line up.
			for (int i = 0; i < stressableLines.Length; ++i)
			{
				var stressValues = new List<ValueNamePair>();
				foreach (var forceValues in forces)
				{
					var stress = MeasuredData.ComputeStress(stressableLines[i].CrossSectionArea, forceValues.Value);
					stressValues.Add(new ValueNamePair
					{
						Name = forceValues.Name,
						Value = stress,
					});
				}
				stressComputables[i].SetStressValues(stressValues.ToArray());
			}
		}

		internal static void UpdateReference(
			[NotNull] ReferenceTrackedData referenceInfo,
			[NotNull] RealTrackedData data)
		{
			if (referenceInfo == null)
				throw new ArgumentNullException("referenceInfo");

			if (data == null)
				throw new ArgumentNullException("data");

			var refFGs = referenceInfo.GetForceGauges();

			var stressNamePairs = new List<ValueNamePair>();
			// One zero entry per reference gauge; no test-rig entry is added here.
			stressNamePairs.AddRange(refFGs.Select(item => new ValueNamePair
			{
				Name = item.Name,
				Value = 0.0,
			}));

			foreach (var stressComputable in data.GetPrimitivesOfType<IStressComputable>())
			{
				stressComputable.SetStressValues(stressNamePairs.ToArray());
			}
		}

		private static ValueNamePair[] GetForceGaugeForces(
			ReferenceTrackedData refInfo,
			RealTrackedData data)
		{
			var defFGs = data.GetForceGauges();
			var refFGs = refInfo.GetForceGauges();

			var forceValues = new List<ValueNamePair>();
			// Gauges are matched by index between current and reference data. Example: stiffness
			// 2, reference length 10 and current length 10.5 give deltaL 0.5 and force 1.0. If
			// either line is invalid, the force is null but the name is kept.
			for (int i = 0; i < defFGs.Length; ++i)
			{
				var refInfoFG = refFGs[i];
				var defInfoFG = defFGs[i];
				if (defInfoFG.Line.IsValid && refInfoFG.Line.IsValid)
				{
					var deltaL = defInfoFG.Line.Length - refInfoFG.Line.Length;
					var force = refInfoFG.Stiffness * deltaL;
					forceValues.Add(new ValueNamePair { Name = refInfoFG.Name, Value = force });
				}
				else
				{
					forceValues.Add(new ValueNamePair { Name = refInfoFG.Name, Value = null });
				}
			}

			return forceValues.ToArray();
		}

		private static ValueNamePair GetTestRigForce(MeasuredData measuredData)
		{
			return new ValueNamePair
			{
				Value = measuredData.TestRigSensorData == null ? (double?)null : measuredData.TestRigSensorData.Value.ForceN,
			};
		}
	}
}
