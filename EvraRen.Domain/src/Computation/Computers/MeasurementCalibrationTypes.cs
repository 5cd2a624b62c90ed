/*
 * Measurement calibration types: a calibration that corrects a millimetre point along one axis,
 * the axis enum, and a measured/actual position pair.
 */
using System;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.Computation.Computers
{
	/// <summary>
	/// Represents a set of calibrations per each independent axis.
	/// </summary>
	public interface IMeasurementCalibration
	{
		MeasurementCalibrationAxis CalibratedAxis { get; }

		DoublePoint CorrectPoint(DoublePoint pointMm);
	}

	[DataContract]
	public enum MeasurementCalibrationAxis
	{
		[EnumMember]
		X,
		[EnumMember]
		Y,
		[EnumMember]
		Z,
		/// <summary>
		/// None has no EnumMember attribute, so unlike X, Y and Z it is not part of the data
		/// contract.
		/// </summary>
		None,
	}

	[DataContract]
	public struct MeasurementCalibrationUnit
	{
		/// <summary>
		/// Both positions are required when the pair is deserialized.
		/// </summary>
		[DataMember(IsRequired = true)]
		public Double MeasuredPosition;
		[DataMember(IsRequired = true)]
		public Double ActualPosition;
	}
}
