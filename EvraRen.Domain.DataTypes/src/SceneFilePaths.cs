namespace EvraRen.Domain.DataTypes
{
    /// <summary>
    /// Binds one scene id to a ProjectFilePaths so callers can ask for scene paths without passing
    /// the id.
    /// </summary>
    public class SceneFilePaths
    {
        private readonly ProjectFilePaths _filePaths;
        private readonly int _sceneId;

        public SceneFilePaths(int sceneId, ProjectFilePaths filePaths)
        {
            _sceneId = sceneId;
            _filePaths = filePaths;
        }

        public string ProjectDirPath { get { return _filePaths.ProjectDirPath; } }

        public string GetCoordinateSystemFrameFilePath(int coordSystemFileId)
        {
            return _filePaths.GetCoordinateSystemFrameFilePath(_sceneId, coordSystemFileId);
        }

        public string GetCoordinateDataCsvFilePath(int coordinateDataFileId)
        {
            return _filePaths.GetCoordinateDataCsvFilePath(_sceneId, coordinateDataFileId);
        }

        public string GetCameraCalibrationXmlFilePath(int calibrationId)
        {
            return _filePaths.GetCameraCalibrationXmlFilePath(_sceneId, calibrationId);
        }

        /// <summary>
        /// Returns calibration data file path for one camera
        /// </summary>
        public string GetCameraCalibrationXmlFilePath(int cameraId, int calibrationId)
        {
            return _filePaths.GetCameraCalibrationXmlFilePath(_sceneId, cameraId, calibrationId);
        }

        public string GetExtensometerCalibrationXmlFilePath()
        {
            return _filePaths.GetExtensometerCalibrationXmlFilePath(_sceneId);
        }

        /// <summary>
        /// Returns calibration frame file path for mono cameras
        /// </summary>
        public string GetMonoCalibrationFrameFilePath(int frameId)
        {
            return _filePaths.GetMonoCalibrationFrameFilePath(_sceneId, frameId);
        }

        /// <summary>
        /// Returns calibration frame file path for defined camera
        /// </summary>
        public string GetMonoCalibrationFrameFilePath(int cameraId, int frameId)
        {
            return _filePaths.GetMonoCalibrationFrameFilePath(_sceneId, cameraId, frameId);
        }
        
        /// <summary>
        /// Returns file path for calibration frame file for defined camera pair
        /// </summary>
        public string GetStereoCalibrationFrameFilePath(int framePairId, char cameraSymbol)
        {
            return _filePaths.GetStereoCalibrationFrameFilePath(_sceneId, framePairId, cameraSymbol);
        }

        /// <summary>
        /// Stereo calibration points are stored one file per scene in the calibration folder, as
        /// "calibPoints_0.xml" for scene 0.
        /// </summary>
        public string GetStereoCalibraionPointsFilePath()
        {
            return _filePaths.ProjectDataCalibrationDirPath + string.Format("\\calibPoints_{0:0}.xml", _sceneId);
        }

        public string GetSceneDataDirPath()
        {
            return _filePaths.GetSceneDataDirPath(_sceneId);
        }

        /// <summary>
        /// Returns file path to computed data file in single file mode
        /// </summary>
        public string GetComputedDataSingleFilePath()
        {
            return _filePaths.GetComputedDataSingleFilePath(_sceneId);
        }

        /// <summary>
        /// Returns computed area data file path in single file mode
        /// </summary>       
        public string GetComputedAreaSingleFilePath(string areaName)
        {
            // Area files in single file mode carry no scene id, so all scenes with the same area
            // name share one file.
            return _filePaths.GetComputedAreaSingleFilePath(areaName);
        }

        /// <summary>
        /// Returns file path of computed data file in split mode.
        /// </summary>
        public string GetComputedDataSplitFilePath(int frameId)
        {
            return _filePaths.GetComputedDataSplitFilePath(_sceneId, frameId);
        }

        /// <summary>
        /// Returns area data file path for one frame in split file mode.
        /// </summary> 
        public string GetComputedAreaSplitFilePath(int frameId, string areaName)
        {
            return _filePaths.GetComputedAreaSplitFilePath(_sceneId, frameId, areaName);
        }
    }
}
