/*
 * Carries the details of one capture request to event handlers: the image-or-video flag, the scene
 * and camera ids and the target file path. Only code in this assembly can create it, and its
 * values are read-only afterwards.
 */
using System;

namespace EvraRen.Presenter.Base.Services
{
    public class CaptureRequestedEventArgs : EventArgs
    {
        internal CaptureRequestedEventArgs(bool imageOrVideo, int sceneId, int cameraId, string filePath)
        {
            ImageOrVideo = imageOrVideo;
            SceneId = sceneId;
            CameraId = cameraId;
            FilePath = filePath;
        }

        public bool ImageOrVideo { get; private set; }

        public int SceneId { get; private set; }

        public int CameraId { get; private set; }

        public string FilePath { get; private set; }

    }
}
