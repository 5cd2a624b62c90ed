/*
 * Saves and loads computed scene data in one of two layouts: a single file holding every frame, or
 * a scene data directory holding one file per frame index. Each layout also has one binary area
 * file per reference area, written and read through ComputedData. Saving in either layout deletes
 * the other layout's files first, so at most one exists on disk. Each load method returns null
 * when its layout is absent, which leaves the choice of layout to the caller.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Utilities;

namespace EvraRen.Domain.Repository
{
    internal class ComputedDataSerializer
    {
        private readonly SceneFilePaths _filePaths;

        public ComputedDataSerializer(SceneFilePaths filePaths)
        {
            _filePaths = filePaths;
        }

        /// <summary>
        /// Returns null when there is no single file. Otherwise the area data of each reference
        /// area is added from that area's own file after the main data has been read.
        /// </summary>
        public ComputedData LoadComputedDataFileIfAble(ReferencePolygonalArea[] referenceAreas)
        {
            string filePath = _filePaths.GetComputedDataSingleFilePath();
            if (!File.Exists(filePath))
            {
                return null;
            }
            ComputedData computedData = ObjectSerializer<ComputedData>.DeserializeFromFile(filePath, true);
            foreach (ReferencePolygonalArea refArea in referenceAreas)
            {
                string filePathArea = _filePaths.GetComputedAreaSingleFilePath(refArea.Name);
                computedData.LoadAreaData(filePathArea, refArea.Type, refArea.LoadedFromLegacyProject);
            }
            return computedData;
        }

        /// <summary>
        /// Starts from all-null lists sized by dataLength and cameraCount and fills only the frames
        /// whose split file exists. For example, with dataLength 3 and files for frames 0 and 2,
        /// index 1 stays null.
        /// </summary>
        public ComputedData LoadComputedDataSubdirectoryIfAble(int dataLength, int cameraCount, ReferencePolygonalArea[] referenceAreas)
        {
            var sceneDirPath = _filePaths.GetSceneDataDirPath();
            if (!Directory.Exists(sceneDirPath))
            {
                return null;
            }
            ComputedData result = new ComputedData(dataLength, cameraCount);
            for (int i = 0; i < dataLength; i++)
            {
                // The loop stops at dataLength, so split files for higher indexes are ignored.
                string filePath = _filePaths.GetComputedDataSplitFilePath(i);
                if (!File.Exists(filePath))
                {
                    continue;
                }
                ComputedData splitData = ObjectSerializer<ComputedData>.DeserializeFromFile(filePath, true);
                foreach (ReferencePolygonalArea refArea in referenceAreas)
                {
                    string filePathArea = _filePaths.GetComputedAreaSplitFilePath(i, refArea.Name);
                    splitData.LoadAreaData(filePathArea, refArea.Type, refArea.LoadedFromLegacyProject);
                }
                // split data substitutes only part of the original list
                result.SceneComputedData[i] = splitData.SceneComputedData[0];
                // The number of cameras comes from cameraCount, not from the file, so each split
                // file needs at least that many camera lists.
                for (int j = 0; j < result.CameraComputedData.Length; j++)
                {
                    result.CameraComputedData[j][i] = splitData.CameraComputedData[j][0];
                }
            }
            return result;
        }

        /// <summary>
        /// Removes both the old single file and the whole scene directory before writing.
        /// </summary>
        public void SaveComputedDataFile(List<RealTrackedData> sceneComputedData, List<ImageTrackedData>[] cameraComputedData, ReferencePolygonalArea[] referenceAreas)
        {
            string filePath = _filePaths.GetComputedDataSingleFilePath();
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            // If data subdirectory exists but even single file should be saved, delete the entire folder.
            string sceneDirPath = _filePaths.GetSceneDataDirPath();
            if (Directory.Exists(sceneDirPath))
            {
                Directory.Delete(sceneDirPath, true);
            }

            // Save file only if there is at least one scene computed data.
            if (sceneComputedData.All(item => item == null))
            {
                return;
            }
            ComputedData computedData = new ComputedData(sceneComputedData, cameraComputedData);
            ObjectSerializer<ComputedData>.Serialize(filePath, computedData, true);
            foreach (ReferencePolygonalArea refArea in referenceAreas)
            {
                string filePathArea = _filePaths.GetComputedAreaSingleFilePath(refArea.Name);
                computedData.SaveAreaData(filePathArea, refArea.Type);
            }
        }

        /// <summary>
        /// Leaves the directory existing but empty, and removes the single file, before writing the
        /// new files.
        /// </summary>
        public void SaveComputedDataSubdirectory(List<RealTrackedData> sceneComputedData, List<ImageTrackedData>[] cameraComputedData, ReferencePolygonalArea[] referenceAreas)
        {
            string subDirPath = _filePaths.GetSceneDataDirPath();
            FileManager.CreateFolderIfNotExists(subDirPath);
            FileManager.DeleteFolderContent(subDirPath);

            string filePath = _filePaths.GetComputedDataSingleFilePath();
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            // Elements are saved one by one here because the missing items should not be saved.
            for (int i = 0; i < sceneComputedData.Count; i++)
            {
                // Frames without scene data get no file, and the loader leaves those indexes null.
                RealTrackedData sceneComputedItem = sceneComputedData[i];
                if (sceneComputedItem == null)
                {
                    continue;
                }
                filePath = _filePaths.GetComputedDataSplitFilePath(i);
                // Each file holds one-element lists: the scene item and every camera's item at the
                // same index, which may be null. Each camera list therefore needs at least
                // sceneComputedData.Count entries.
                ComputedData computedData = new ComputedData(new List<RealTrackedData>{ sceneComputedItem }, cameraComputedData.Select(item => new List<ImageTrackedData>{ item[i] }).ToArray());
                ObjectSerializer<ComputedData>.Serialize(filePath, computedData, true);
                foreach (ReferencePolygonalArea refArea in referenceAreas)
                {
                    string filePathArea = _filePaths.GetComputedAreaSplitFilePath(i, refArea.Name);
                    computedData.SaveAreaData(filePathArea, refArea.Type);
                }
            }
        }
    }
}
