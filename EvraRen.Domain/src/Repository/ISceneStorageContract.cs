/*
 * Declares an abstract class that implements ISceneStorage with placeholder members: every
 * property and method throws NotImplementedException, and the two events are declared but never
 * raised here. Its constructor is protected, so it is only reached through a subclass. An instance
 * supplies no scene data, calibration or frames, and any call on one fails at runtime.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Utilities;

namespace EvraRen.Domain.Repository
{
	/// <summary>
	/// This is the contract that a part of repository returned by MainRepository.CurrentScene will follow.
	/// Functions that are included should be only those that required by visualization (e.g. LiveMeasureRunWorkspace, GrabRunWorkspace).
	/// </summary>
    internal abstract class ISceneStorageContract : ISceneStorage
    {
        /// <summary>
        /// Every property and method below throws NotImplementedException on read or call, whatever
        /// the arguments, including null arrays or out-of-range indexes.
        /// </summary>
        public List<double?> CalibrationDisplacements => throw new NotImplementedException();
        public MeasurementCalibration ExtensometerCalibration => throw new NotImplementedException();
        public SceneFilePaths FilePaths => throw new NotImplementedException();
        public IReadOnlyList<ICameraStorage> CameraStorages => throw new NotImplementedException();
        public RealTrackedData ReferenceComputedData => throw new NotImplementedException();
        public IReadOnlyList<RealTrackedData> ComputedData => throw new NotImplementedException();
        public bool ReferenceEmpty => throw new NotImplementedException();
        public bool ComputationSucceeded => throw new NotImplementedException();
        public GraphFrameData GetGraphData(int index) => throw new NotImplementedException();
        public GraphFrameData GetReferenceGraphData() => throw new NotImplementedException();
        public int GetNumberOfSkippedFrames() => throw new NotImplementedException();
        public bool IsCoordinateSystemInAoi(Rectangle[] AOIs) => throw new NotImplementedException();
        public void SetAoi(Rectangle[] aois) => throw new NotImplementedException();
        public void UpdateLastShownFrames(IReadOnlyList<CountedRef<CameraFrameData>> sceneFrames) => throw new NotImplementedException();
        public string SaveCameraCalibrationIfAny(int cameraIndex) => throw new NotImplementedException();
        public void UpdateExtensometerCalibration(double?[] measuredDisplacements, MeasurementCalibrationAxis calibrationAxis) => throw new NotImplementedException();
        public void LoadExtensometerCalibration(string filePath) => throw new NotImplementedException();
        public void ClearExtensometerCalibration() => throw new NotImplementedException();

        /// <summary>
        /// Nothing in this class raises these events, so a handler subscribed here is never invoked
        /// by this code.
        /// </summary>
        public event EventHandler<ReferenceTrackedDataChangedEventArgs> ReferenceDataChanged;
        public event EventHandler ExtensometerCalibrationChanged;

        /// <summary>
        /// Protected and empty: the class is already abstract, and this keeps construction limited
        /// to subclasses without adding any setup.
        /// </summary>
        protected ISceneStorageContract()
        {
        }
    }
}
