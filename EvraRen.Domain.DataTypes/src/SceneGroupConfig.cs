using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.Cameras;

namespace EvraRen.Domain.DataTypes
{
    /// <summary>
    /// Contains camera configurations for a single camera group.
    /// </summary>
    public class SceneGroupConfig
    {
        #region Private members

        /// <summary>
        /// Both lists are exposed only read-only, so the Add methods are the only way in and
        /// nothing can be removed.
        /// </summary>
        private readonly List<DeviceCameraInfo> _cameraInfos = new List<DeviceCameraInfo>();

        private readonly List<string> _importedImagesOrVideo = new List<string>();

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="configType"></param>
        public SceneGroupConfig(SceneGroupConfigType configType)
        {
            Type = configType;
        }

        #endregion

        #region Instance Properties

        /// <summary>
        /// Gets the <see cref="SceneGroupConfigType"/>.
        /// </summary>
        public SceneGroupConfigType Type { get; private set; }

        /// <summary>
        /// Gets the total number of cameras.
        /// </summary>
        public int CameraCount => CameraInfos.Count + ImportedImagesOrVideo.Count;

        /// <summary>
        /// Gets the read-only collection of <see cref="DeviceCameraInfo"/>.
        /// </summary>
        public IReadOnlyList<DeviceCameraInfo> CameraInfos => _cameraInfos;

        /// <summary>
        /// Gets the read-only collection of file names containing sequence of images or a video.
        /// </summary>
        public IReadOnlyList<string> ImportedImagesOrVideo => _importedImagesOrVideo;

        /// <summary>
        /// Gets the import source directories.
        /// </summary>
        public string[] ImportSourceDirectories
            => _importedImagesOrVideo.Select(files =>
                System.IO.Path.GetDirectoryName(files.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
                    .First())).ToArray();
        #endregion

        #region Methods

        /// <summary>
        /// Adds a live camera to the configuration.
        /// </summary>
        public void AddLiveCamera(DeviceCameraInfo cameraInfo)
        {
            _cameraInfos.Add(cameraInfo);
        }

        /// <summary>
        /// Adds an imported camera to the configuration.
        /// </summary>
        public void AddImportedCamera(string imagesOrVideoFilePath)
        {
            _importedImagesOrVideo.Add(imagesOrVideoFilePath);
        }

        #endregion
    }
}
