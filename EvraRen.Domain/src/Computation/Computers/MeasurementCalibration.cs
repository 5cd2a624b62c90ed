/*
 * Corrects one coordinate of a point by piecewise linear interpolation between calibration pairs
 * of measured and actual positions. The constructor sorts the pairs by measured position into two
 * parallel arrays. CorrectPoint binary-searches the measured array for the enclosing segment, maps
 * the coordinate onto the actual values and writes it back through the axis helpers. The other two
 * coordinates are left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.Computation.Computers
{
    /// <summary>
    /// A linear measurement correction
    /// </summary>
    [DataContract]
    public class MeasurementCalibration : IMeasurementCalibration
    {
        /// <summary>
        /// These are the serialized names. The arrays are parallel and sorted ascending by measured
        /// position, which Array.BinarySearch in CorrectPoint depends on.
        /// </summary>
        [DataMember(IsRequired = true, Name = "Actual")]
        private readonly double[] _actualPositions;

        [DataMember(IsRequired = true, Name = "Axis")] 
        private readonly MeasurementCalibrationAxis _axis;

        [DataMember(IsRequired = true, Name = "Measured")]
        private readonly double[] _measuredPositions;
        

        /// <summary>
        /// Creates a measurement calibration from a collection of units
        /// </summary>
        public MeasurementCalibration(ICollection<MeasurementCalibrationUnit> units, MeasurementCalibrationAxis axis)
        {
            if (units == null) throw new ArgumentNullException("units");
            // At least two units are needed so every lookup has a segment of two points.
            LegacyContract.Requires<ArgumentException>(units.Count > 1);

            var orderedUnits = units.OrderBy(u => u.MeasuredPosition).ToArray();

            _measuredPositions = orderedUnits.Select(u => u.MeasuredPosition).ToArray();
            _actualPositions = orderedUnits.Select(u => u.ActualPosition).ToArray();
            _axis = axis;
        }


        /// <summary>
        /// Corrects a given point according to calibration.
        /// </summary>
        public DoublePoint CorrectPoint(DoublePoint pointMm)
        {
            // Invalid points pass through as DoublePoint.Invalid without any lookup.
            if (!pointMm.IsValid) return DoublePoint.Invalid;

            double coord = GetPosition(pointMm);

            int index = Array.BinarySearch(_measuredPositions, coord);
            if (index < 0) index = ~index;
            // Clamping keeps index within 1..Length-1, so coordinates outside the calibrated range
            // extrapolate along the first or last segment. Example with measured [0,10,20] and
            // actual [0,11,22]: 5 gives insertion point 1, fraction 0.5, result 5.5. 25 gives 3,
            // clamped to 2, fraction 1.5, result 27.5.
            if (index == 0) index = 1;
            if (index == _measuredPositions.Length) index--;

            int prev = index - 1;

            double fraction = (coord - _measuredPositions[prev]) / (_measuredPositions[index] - _measuredPositions[prev]);

            // Repeated measured positions make the segment zero-length, so the fraction is then
            // forced to 1 and the actual value at index is used.
            if (Math.Abs(_measuredPositions[index] - _measuredPositions[prev]) < double.Epsilon)
            {
                fraction = 1;
            }

            var newCoord = (1 - fraction) * _actualPositions[prev] + fraction * _actualPositions[index];
            
            return SetPosition(pointMm, newCoord);
        }

        /// <summary>
        /// Contains measured positions.
        /// </summary>
        internal double[] MeasuredPositions => _measuredPositions;

        /// <summary>
        /// Actual position.
        /// </summary>
        internal double[] ActualPositions => _actualPositions;

        #region Axis related helpers

        /// <summary>
        /// Calibrated axis.
        /// </summary>
        public MeasurementCalibrationAxis CalibratedAxis => _axis;

        /// <summary>
        /// Unknown axis values throw InvalidOperationException here and in SetPosition.
        /// </summary>
        private double GetPosition(DoublePoint point)
        {
            switch (_axis)
            {
                case MeasurementCalibrationAxis.X:
                    return point.X;
                    
                case MeasurementCalibrationAxis.Y:
                    return point.Y;

                case MeasurementCalibrationAxis.Z:
                    return point.Z;

                default:
                    throw new InvalidOperationException();
                    
            }
        }

        private DoublePoint SetPosition(DoublePoint point, double position)
        {
            double x = point.X;
            double y = point.Y;
            double z = point.Z;

            switch (_axis)
            {
                case MeasurementCalibrationAxis.X:
                    x = position;
                    break;

                case MeasurementCalibrationAxis.Y:
                    y = position;
                    break;

                case MeasurementCalibrationAxis.Z:
                    z = position;
                    break;

                default:
                    throw new InvalidOperationException();

            }

            return new DoublePoint(x, y, z);
        }

        #endregion
    }
}
