/*
 * Groups the tracked results of a scene by frame index: one list of RealTrackedData for the scene
 * and one list of ImageTrackedData per camera. Both are data contract members with short names.
 * The area data of each item is kept out of the contract and goes to a separate binary file
 * through SaveAreaData and LoadAreaData. Both methods visit the scene items first and then each
 * camera list in order, skipping nulls, so a file can only be read back into data that has the
 * same non-null pattern it was written from. The foreach loops cast every non-null element to
 * DeformedTrackedData, so any other element type throws InvalidCastException.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;

namespace EvraRen.Domain.Repository
{
    [DataContract(Name = "CD")]
    internal class ComputedData
    {
        [DataMember(Name = "CCD")]
        private readonly List<ImageTrackedData>[] _cameraComputedData;

        [DataMember(Name = "SCD")]
        private readonly List<RealTrackedData> _sceneComputedData;

        /// <summary>
        /// Creates all lists with dataLength null entries. For example, cameraCount 2 and
        /// dataLength 3 give one scene list and two camera lists, each holding three nulls.
        /// </summary>
        public ComputedData(int dataLength, int cameraCount)
        {
            _sceneComputedData = new RealTrackedData[dataLength].ToList();
            // Repeat only drives the count; each Select call makes its own list, so the cameras
            // never share storage.
            _cameraComputedData = Enumerable.Repeat(0, cameraCount).Select(item => new ImageTrackedData[dataLength].ToList()).ToArray();
        }

        /// <summary>
        /// Keeps the given references without copying them, so the serializer writes the caller's
        /// lists as they are at that moment.
        /// </summary>
        public ComputedData(List<RealTrackedData> sceneComputedData, List<ImageTrackedData>[] cameraComputeData)
        {
            _sceneComputedData = sceneComputedData;
            _cameraComputedData = cameraComputeData;
        }

        public List<RealTrackedData> SceneComputedData
        {
            get { return _sceneComputedData; }
        }

        public List<ImageTrackedData>[] CameraComputedData
        {
            get { return _cameraComputedData; }
        }

        public void LoadAreaData(string filePath, PrimitiveType type, bool loadedFromLegacyProject)
        {
            // A missing area file is not an error; the items keep whatever area data they already
            // had.
            if (!File.Exists(filePath))
            {
                return;
            }
            using (var reader = new BinaryReader(new FileStream(filePath, FileMode.Open, FileAccess.Read)))
            {
                foreach (DeformedTrackedData trackedData in SceneComputedData.Where(item => item != null))
                {
                    trackedData.LoadAreaData(type, reader, loadedFromLegacyProject);
                }
                foreach (List<ImageTrackedData> imageDataList in CameraComputedData)
                {
                    foreach (DeformedTrackedData trackedData in imageDataList.Where(item => item != null))
                    {
                        trackedData.LoadAreaData(type, reader, loadedFromLegacyProject);
                    }
                }
            }
        }

        public void SaveAreaData(string filePath, PrimitiveType type)
        {
            // FileMode.Create overwrites any existing file, so only the current items end up in
            // it.
            using (var writer = new BinaryWriter(new FileStream(filePath, FileMode.Create, FileAccess.Write)))
            {
                foreach (DeformedTrackedData trackedData in SceneComputedData.Where(item => item != null))
                {
                    trackedData.SaveAreaData(type, writer);
                }
                foreach (List<ImageTrackedData> imageDataList in CameraComputedData)
                {
                    foreach (DeformedTrackedData trackedData in imageDataList.Where(item => item != null))
                    {
                        trackedData.SaveAreaData(type, writer);
                    }
                }
            }
        }
    }
}
