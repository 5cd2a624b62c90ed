/*
 * Computes finite-difference velocities and accelerations for a list of nullable values, and adds
 * each list and its average to the values and averages tables under the configured graph types.
 * The constructor seeds the previous values, an all-null previous velocity list and the previous
 * time. Each RecomputeDerivatives call divides differences by the elapsed time, then advances the
 * stored time and velocities; previous values advance only when they are not pinned to the
 * reference.
 */
using System.Collections.Generic;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using System.Linq;

namespace EvraRen.Domain.Computation.Computers
{
	internal struct ValueTimePair
	{
		private readonly double _time;
		private readonly double _value;

		public ValueTimePair(double time, double value)
		{
			_time = time;
			_value = value;
		}

		public double Time
		{
			get { return _time; }
		}

		public double Value
		{
			get { return _value; }
		}
	}

	internal class SimpleDerivativesComputer
	{
		private readonly GraphDataValueType _accelerationGraphType;
		private readonly bool _keepReferenceValueAsPrevious;
		private readonly GraphDataValueType _velocityGraphType;
		private double _previousTime;
		private IReadOnlyList<double?> _previousValues;
		private IReadOnlyList<double?> _previousVelocities;

		public SimpleDerivativesComputer(IReadOnlyList<double?> referenceValues, GraphDataValueType velocityGraphType, GraphDataValueType accelerationGraphType, double referenceTime, bool keepReferenceValuesAsPrevious)
		{
			_previousValues = referenceValues;
			// Starts as nulls, so the first call's accelerations are all null, because lifted
			// arithmetic with a null operand gives null.
			_previousVelocities = new double?[referenceValues.Count];
			_previousTime = referenceTime;

			_velocityGraphType = velocityGraphType;
			_accelerationGraphType = accelerationGraphType;
			
			_keepReferenceValueAsPrevious = keepReferenceValuesAsPrevious;
		}

		public void RecomputeDerivatives(IReadOnlyList<double?> currentValues, double currentTime, TableOfValues valuesTable, TableOfAverages averagesTable)
		{
			double timeDiff = currentTime - _previousTime;

			// Zip pairs by index and stops at the shorter list; e.g. current 5, previous 3 and
			// timeDiff 0.5 give 4.
			double?[] velocities = currentValues.Zip(_previousValues, (curr, prev) => (curr - prev)/timeDiff).ToArray();
			valuesTable.Add(_velocityGraphType, velocities);
			// Average over double? skips nulls, and gives null when every element is null.
			averagesTable.Add(_velocityGraphType, velocities.Average());

			double?[] accelerations = velocities.Zip(_previousVelocities, (curr, prev) => (curr - prev) / timeDiff).ToArray();
			valuesTable.Add(_accelerationGraphType, accelerations);
			averagesTable.Add(_accelerationGraphType, accelerations.Average());

			_previousTime = currentTime;
			_previousVelocities = velocities;
			// When pinned, every velocity is measured against the reference values rather than the
			// last call's values.
			if (!_keepReferenceValueAsPrevious)
				_previousValues = currentValues;
		}
	}
}
