/*
 * Derives every file and folder path of one project from its project file path. The data folder is
 * Data_<name> beside the project file, with calibration, camN and sceneN subfolders inside. Names
 * use zero-padded ids and fixed extensions. Calibration image names also embed grid information
 * read from the global ComputationSettings at call time. The class also rebuilds the folder
 * layout, lists image files per camera, including the RC1 layout, and renames a project together
 * with its data folder. ProjectFilePath is the only state; everything else is recomputed from it
 * on each access.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using FileManager = EvraRen.Utilities.FileManager;

namespace EvraRen.Domain.DataTypes
{
    public class ProjectFilePaths
    {
        private const string SavedImageExtension = "bmp";
        private const string BinaryDataExtension = "mbd";

        public const string ProjectFileExtension = "mpr";
        public const string NotesRtfFileName = "notes.rtf";

        public ProjectFilePaths(string projectFilePath)
        {            
            ChangeProjectFilePath(projectFilePath);
        }

        public string ProjectFilePath { get; private set; }
        public string ProjectFileName { get { return Path.GetFileNameWithoutExtension(ProjectFilePath); } }
        public string ProjectDirPath { get { return Path.GetDirectoryName(ProjectFilePath); } }
        /// <summary>
        /// For example, C:\p\test.mpr gives the name test, the data folder name Data_test and the
        /// data folder path C:\p\Data_test.
        /// </summary>
        public string ProjectDataDirName { get { return GetProjectDataDirName(ProjectFileName); } }
        public static string GetProjectDataDirName(string projectFileName)
        {
            return string.Format("Data_{0}", projectFileName);
        }

        public string ProjectDataDirPath { get { return Path.Combine(ProjectDirPath, ProjectDataDirName); } }
        public string ProjectDataCalibrationDirPath { get { return ProjectDataDirPath + "\\calibration"; } }

        public string NotesRtfFilePath { get { return Path.Combine(ProjectDataDirPath, NotesRtfFileName); } }

        /// <summary>
        /// Reads the settings singleton on every access, so a changed grid setting yields different
        /// file names for the same ids. With an enhanced circle grid and distance 5 this gives
        /// (5mm); a 10 by 8 grid of another type gives (10x8;5mm).
        /// </summary>
        private static string CalibrationGridInfo
        {
            get
            {
                var calibrationParameters = SettingsLocator.Instance.GetSettings<ComputationSettings>().CalibrationParameters;
                return calibrationParameters.GridType == CalibrationGridType.EnhancedCircleGrid ? 
                    string.Format("({0}mm)", calibrationParameters.GridNullableUnitDistanceMm) 
                    : string.Format("({0}x{1};{2}mm)", calibrationParameters.GridWidth, calibrationParameters.GridHeight,calibrationParameters.GridNullableUnitDistanceMm);
            }
        }

        internal string GetCoordinateSystemFrameFilePath(int sceneId, int coordSystemFileId)
        {
            // For scene 1 and id 7 the file name is CoordinateSystem_1_007(5mm).bmp in the data
            // folder.
            return string.Format(ProjectDataDirPath + "\\CoordinateSystem_{0:0}_{1:000}" + CalibrationGridInfo + ".{2}", sceneId, coordSystemFileId, SavedImageExtension);
        }

        internal string GetCoordinateDataCsvFilePath(int sceneId, int coordSystemFileId)
        {
            // No grid information is added, unlike the frame image name; scene 1, id 7 gives
            // CoordinateData_1_007.csv.
            return string.Format(ProjectDataDirPath + "\\CoordinateData_{0:0}_{1:000}" + ".csv", sceneId, coordSystemFileId);
        }

        internal string GetCameraCalibrationXmlFilePath(int sceneId, int calibrationId)
        {
            return string.Format(ProjectDataDirPath + "\\CameraCalibration_{0:0}_{1:000}.xml", sceneId, calibrationId);
        }

        internal string GetCameraCalibrationXmlFilePath(int sceneId, int cameraId, int calibrationId)
        {
            return string.Format(ProjectDataDirPath + "\\CameraCalibration_{0:0}_{1:0}_{2:000}.xml", sceneId, cameraId, calibrationId);
        }

        internal string GetExtensometerCalibrationXmlFilePath(int sceneId)
        {
            return string.Format(ProjectDataDirPath + "\\ExtensometerCalibration_{0:0}.xml", sceneId);
        }

        internal string GetMonoCalibrationFrameFilePath(int sceneId, int frameId)
        {
            // For scene 0 and frame 42 the file name is CalibrationGrid_0-000042 plus grid
            // information and .bmp, inside the calibration subfolder.
            return string.Format(ProjectDataCalibrationDirPath + "\\CalibrationGrid_{0:0}-{1:000000}" + CalibrationGridInfo + ".{2}", sceneId, frameId, SavedImageExtension);
        }

        internal string GetMonoCalibrationFrameFilePath(int sceneId, int cameraId, int frameId)
        {
            return string.Format(ProjectDataCalibrationDirPath + "\\CalibrationGrid_{0:0}-{1:0}-{2:000000}" + CalibrationGridInfo + ".{3}", sceneId, cameraId, frameId, SavedImageExtension);
        }

        internal string GetStereoCalibrationFrameFilePath(int sceneId, int framePairId, char cameraSymbol)
        {
            // The camera symbol follows the six-digit pair id, so scene 0, pair 3, symbol L gives
            // CalibrationGrid_0-000003-L plus grid information.
            return string.Format(ProjectDataCalibrationDirPath + "\\CalibrationGrid_{0:0}-{1:000000}-{2}" + CalibrationGridInfo + ".{3}", sceneId, framePairId, cameraSymbol, SavedImageExtension);
        }

        /// <summary>
        /// Creates project data dir path, deletes all subfolders and files and recreates them according to parameters.
        /// </summary>
        
        public void RecreateDirectoryStructure(int cameraCount, int sceneCount)
        {
            // With an empty protected list, the data folder is always deleted if it exists.
            RecreateDirectoryStructure(cameraCount, sceneCount, new string[0]);
        }

        public void RecreateDirectoryStructure(int cameraCount, int sceneCount, string[] protectedFolders)
        {
            // If any protected path starts with the data folder path, which is a plain string
            // prefix test, nothing is deleted and only missing folders are created.
            if (protectedFolders.All(path => !path.StartsWith(ProjectDataDirPath)))
                FileManager.DeleteFolderIfExists(ProjectDataDirPath);

            FileManager.CreateFolderIfNotExists(ProjectDataDirPath);

            FileManager.CreateFolderIfNotExists(ProjectDataCalibrationDirPath);
            // Creates one folder per camera, cam0 to cam(cameraCount - 1); scene folders are not
            // created here.
            for (var i = 0; i < cameraCount; i++)
                FileManager.CreateFolderIfNotExists(GetCameraDataDirPath(i));
        }

        public string[][] GetAllImageFilePaths()
        {            
            // Camera folders are recognised by cam appearing in their name and sorted by full path
            // string, and the outer index of the result follows that order. Returns null when
            // there is no such folder.
            var camDirs = Directory.GetDirectories(ProjectDataDirPath)
                .Where(folder => new DirectoryInfo(folder).Name.Contains("cam"))
                .OrderBy(path => path).ToArray();
            if (camDirs.Length == 0)
                return null;

            var frameFileLists = new string[camDirs.Length][];

            for (var camIndex = 0; camIndex < camDirs.Length; camIndex++)
            {
                // A file is kept if its path contains any supported image extension as a substring
                // anywhere, not only at the end.
                var camFileList = Directory.GetFiles(camDirs[camIndex]).Where(item => CameraFrameData.SupportedImageExtensions.Any(item.Contains)).ToArray();
                frameFileLists[camIndex] = camFileList;
            }

            return frameFileLists;
        }

        public static string[][] GetAllImageFilePathsRC1(string projectRC1FilePath)
        {
            // In the RC1 layout, each subfolder of Data beside the project file can hold images
            // for one or more cameras.
            var allDataFolderPaths = Directory.GetDirectories(Path.GetDirectoryName(projectRC1FilePath) + "\\Data\\");

            var imageList = new List<List<string>>();
            var cameraOffset = 0;

            foreach (var dataFolderPath in allDataFolderPaths)
            {
                var folderImagePaths = Directory.GetFiles(dataFolderPath).Where(item => CameraFrameData.SupportedImageExtensions.Any(item.Contains)).ToArray();
                // Folders without images are skipped and do not move the camera offset.
                if (folderImagePaths.Length == 0) continue;

                foreach (var frame in folderImagePaths)
                {
                    // Takes the single character after Frame_ as the camera id; Frame_1_000.bmp
                    // gives camId 1.
                    const string frameIdFromFrameFilePath = "Frame_(?<camId>[\\d{1}])";
                    var match = Regex.Match(frame, frameIdFromFrameFilePath);
                    if (match.Success)
                    {
                        var camId = StringConversions.ConvertTo<int>(match.Groups["camId"].Value);
                        // Grows the list until the shifted index exists. For example, if the first
                        // folder holds cameras 0 and 1, the offset becomes 2 and the second
                        // folder's camera 0 lands at index 2.
                        while (camId + cameraOffset >= imageList.Count)
                            imageList.Add(new List<string>());
                        imageList[camId + cameraOffset].Add(frame);
                    }
                }

                // A folder whose images never match the pattern leaves the offset unchanged.
                cameraOffset = imageList.Count;
            }

            // Unlike GetAllImageFilePaths, this returns an empty array, not null, when nothing
            // matches.
            return imageList.Select(item => item.ToArray()).ToArray();
        }

        public string GetCameraDataDirPath(int cameraId)
        {
            return string.Format(ProjectDataDirPath + "\\cam{0:0}", cameraId);
        }

        public string GetSceneDataDirPath(int sceneId)
        {
            return string.Format(ProjectDataDirPath + "\\scene{0:0}", sceneId);
        }

        /// <summary>
        /// Returns frame file path
        /// </summary>
        public string GetFrameFilePath(int cameraId, int frameId)
        {
            // Camera 0, frame 42 gives cam0\Frame_000042.bmp under the data folder.
            return string.Format(GetCameraDataDirPath(cameraId) + "\\Frame_{0:000000}." + SavedImageExtension, frameId);
        }

        /// <summary>
        /// Returns file path to computed data file in single file mode
        /// </summary>
        public string GetComputedDataSingleFilePath(int sceneId)
        {
            return string.Format(ProjectDataDirPath + "\\ComputedData_{0:0}." + BinaryDataExtension, sceneId);
        }

        /// <summary>
        /// Returns computed area data file path in single file mode
        /// </summary>        
        public string GetComputedAreaSingleFilePath(string areaName)
        {
            // The area name is inserted as given and no scene id is included, so every scene
            // shares one file per area name.
            return string.Format(ProjectDataDirPath + "\\ComputedArea_{0}." + BinaryDataExtension, areaName);
        }

        /// <summary>
        /// Returns file path of computed data file in split mode.
        /// </summary>
        public string GetComputedDataSplitFilePath(int sceneId, int frameId)
        {
            return string.Format(GetSceneDataDirPath(sceneId) + "\\ComputedData_{0:000000}." + BinaryDataExtension, frameId);
        }

        /// <summary>
        /// Returns area data file path for one frame in split file mode.
        /// </summary> 
        public string GetComputedAreaSplitFilePath(int sceneId, int frameId, string areaName)
        {
            // Scene 2, frame 5, area A1 gives scene2\ComputedArea_000005-A1.mbd.
            return string.Format(GetSceneDataDirPath(sceneId) + "\\ComputedArea_{0:000000}-{1}." + BinaryDataExtension, frameId, areaName);
        }

        private void ChangeProjectFilePath(string projectFilePath)
        {
            ProjectFilePath = projectFilePath;
        }

        private string GetNewProjectFilePath(string newProjectName)
        {
            // The renamed project stays in the same directory and keeps the mpr extension.
            return ProjectDirPath + "\\" + newProjectName + "." + ProjectFileExtension;
        }

        public void RenameProjectIncludingData(string newProjectName)
        {
            // The old paths are captured first because ProjectDataDirPath is derived from
            // ProjectFilePath and changes as soon as it is reassigned. If either move throws,
            // ProjectFilePath already points at the new name.
            var oldProjectFilePath = ProjectFilePath;
            var oldProjectDataDirPath = ProjectDataDirPath;
            ProjectFilePath = GetNewProjectFilePath(newProjectName);
            FileManager.MoveFile(oldProjectFilePath, ProjectFilePath);
            FileManager.MoveDirectory(oldProjectDataDirPath, ProjectDataDirPath);
        }
    }
}
