using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Testers;
using System;

namespace EvraRen.Domain.Repository.Import
{
	/// <summary>
	/// Defines an interface that provides information from the legacy project.
	/// </summary>
	public interface ILegacyProjectDataProvider : ITimestampProvider
	{
		Int32 TimestampCount { get; }

		Int32 SensorDataCount { get; }

		void SetPreferredSourceCameraIndex(Int32 value);

		/// <summary>
		/// Returns null when no sensor data exists for the frame.
		/// </summary>
		SensorData? GetTestRigSensorData(Int32 frameIndex);

		/// <summary>
		/// Returns null when no sync box data exists for the frame.
		/// </summary>
		SyncBoxData? GetSyncBoxData(Int32 frameIndex);
	}
}
