/*
 * Validates a set of camera group configurations and maps each group's cameras to indexes in one
 * deduplicated list, so a camera shared by several groups gets one index. The groups must use
 * either live cameras or imported images or videos, and must use at least one of them but not
 * both. The mapping is keyed on camera ids for live cameras and on the exact import file strings
 * otherwise, and is computed once in the constructor.
 */
using System;
using System.Linq;
using EvraRen.Domain.Cameras;


namespace EvraRen.Domain.DataTypes
{
	public class SceneSetup
	{
	    public SceneSetup(SceneGroupConfig[] cameraConfigs)
	    {
	        if (cameraConfigs == null)
	        {
	            throw new ArgumentNullException();
	        }
            if (cameraConfigs.Length == 0)
            {
                throw new ArgumentException();
            }

            bool hasLiveCameras = cameraConfigs.Any(config => config.CameraInfos.Count > 0);
            bool hasImportedCameras = cameraConfigs.Any(config => config.ImportedImagesOrVideo.Count > 0);

            if(!hasLiveCameras && !hasImportedCameras)
            {
                throw new InvalidOperationException("No camera selected.");
            }

            if (hasLiveCameras && hasImportedCameras)
            {
                throw new InvalidOperationException("Live and imported cameras can not be used together");
            }

            // Must be assigned before CreateGroupIdMapping runs, because the helpers it calls read
            // GroupConfigs.
            GroupConfigs = cameraConfigs;
	        GroupIdMapping = CreateGroupIdMapping(hasLiveCameras);
	    }

	    public SceneGroupConfig[] GroupConfigs
	    {
	        get;
	        private set;
	    }

	    public int[][] GroupIdMapping
	    {
	        get;
	        private set;
	    }

	    public int CameraCount
	    {
	        get
	        {
                // Counts distinct indexes, so a camera shared by several groups counts once; see
                // the example at GetMapping.
                return GroupIdMapping.SelectMany(item => item).Distinct().Count();
            }
	    }

	    public DeviceCameraInfo[][] ExtractCameraInfos()
	    {
            return GroupConfigs.Select(group => group.CameraInfos.ToArray()).ToArray();
        }

	    public string[] ExtractUniqueImportedFiles()
	    {
	        return GroupConfigs.SelectMany(item => item.ImportedImagesOrVideo).Distinct().ToArray();
	    }

	    private int[][] CreateGroupIdMapping(bool hasLiveCameras)
	    {
            //Live cameras
            if (hasLiveCameras)
            {
                return GetMapping(ExtractAllCameraIds(), ExtractUniqueCameraIds());
            }
            //Imported images or videos
            else
            {
                return GetMapping(ExtractAllImportedFiles(), ExtractUniqueImportedFiles());
            }
	    }

	    /// <summary>
	    /// For each group, gives the position of each of its ids in uniqueIds. For example, groups
	    /// [A, B] and [B, C] with uniqueIds [A, B, C] give [[0, 1], [1, 2]], and CameraCount is
	    /// then 3. The ids come from the same groups as uniqueIds, so IndexOf finds each one.
	    /// </summary>
	    private int[][] GetMapping(string[][] allIdsInGroups, string[] uniqueIds)
	    {
	        int[][] idMapping = new int[GroupConfigs.Length][];
	        for (int i = 0; i < GroupConfigs.Length; i++)
	        {
	            idMapping[i] =
	                allIdsInGroups[i].Select(id => Array.IndexOf(uniqueIds, id)).ToArray();
	        }
	        return idMapping;
	    }

	    private string[][] ExtractAllCameraIds()
	    {
	        return GroupConfigs.Select(item => item.CameraInfos.Select(info => ((DeviceCameraIdAndType)info).CameraId).ToArray())
                .ToArray();
	    }

	    private string[] ExtractUniqueCameraIds()
	    {
	        return
	            GroupConfigs.SelectMany(item => item.CameraInfos.Select(info => ((DeviceCameraIdAndType)info).CameraId))
                     .Distinct().ToArray();
	    }

        private string[][] ExtractAllImportedFiles()
        {
         return GroupConfigs.Select(item => item.ImportedImagesOrVideo.ToArray()).ToArray();   
        }
    }
}
