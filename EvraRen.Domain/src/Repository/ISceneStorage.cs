using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using log4net;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.GraphData.Factories;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Reports;
using EvraRen.Utilities;
using EvraRen.Utilities.Geometry;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Export;
using EvraRen.Domain.Repository.Import;
using EvraRen.Utilities.DataAcquisition;
using EvraRen.Utilities.DataAcquisition.Analog;
using EvraRen.Utilities.FuzzyDataSeries;
using EvraRen.Utilities.IO;
using CalibDataList = System.Collections.Generic.List<System.Nullable<System.Double>>;

using ImageTrackedDataList = System.Collections.Generic.IReadOnlyList<EvraRen.Domain.DataTypes.TrackedData.ImageTrackedData>;

namespace EvraRen.Domain.Repository
{
	/// <summary>
	/// Represents the interface by which any new analysis is created from frames and their data.
	/// </summary>
	/// <remarks>
	/// Reasons to add new methods here:
	/// 1 - New analysis ie. new tracked items and their tracking or new filter to be used
	/// 2 - New reference frame type, ie. how to to choose or compute reference frame from the acquired ones (from acquired, from average, predefined one).
	/// </remarks>
	public interface ISceneStorage
	{
		/// <summary>
		/// One entry per calibration step; null marks a step without a measured displacement.
		/// </summary>
		CalibDataList CalibrationDisplacements { get; }

		MeasurementCalibration ExtensometerCalibration { get; }

		SceneFilePaths FilePaths { get; }

		IReadOnlyList<ICameraStorage> CameraStorages { get; }

		RealTrackedData ReferenceComputedData { get; }

		IReadOnlyList<RealTrackedData> ComputedData { get; }

		Boolean ReferenceEmpty { get; }

		Boolean ComputationSucceeded { get; }

		event EventHandler<ReferenceTrackedDataChangedEventArgs> ReferenceDataChanged;

		event EventHandler ExtensometerCalibrationChanged;

		GraphFrameData GetGraphData(Int32 index);

		GraphFrameData GetReferenceGraphData();

		Int32 GetNumberOfSkippedFrames();

		/// <summary>
		/// Takes one AOI per camera.
		/// </summary>
		Boolean IsCoordinateSystemInAoi(Rectangle[] AOIs);

		void SetAoi(Rectangle[] aois);

		void UpdateLastShownFrames(IReadOnlyList<CountedRef<CameraFrameData>> sceneFrames);

		/// <summary>
		/// Returns the path of the saved calibration, if any.
		/// </summary>
		String SaveCameraCalibrationIfAny(Int32 cameraIndex);

		/// <summary>
		/// measuredDisplacements line up with the calibration steps, and null entries are allowed;
		/// a change raises ExtensometerCalibrationChanged.
		/// </summary>
		void UpdateExtensometerCalibration(Double?[] measuredDisplacements, MeasurementCalibrationAxis calibrationAxis);

		void LoadExtensometerCalibration(String filePath);

		void ClearExtensometerCalibration();
	}
}
