/*
 * Runs a background job that pulls frames from the high-speed cameras and saves them into project
 * storage. StartDownload takes one frame range per camera, all of equal size, and expands each
 * range into explicit frame indices. It then reinitializes the storage and starts the job. The job
 * walks the index lists in step, so each saved frame combines the n-th index of every camera and
 * is timestamped from the first camera's index at the group FPS. AbortDownload requests
 * interruption, which the loop checks after each frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Cameras.Devices.HighSpeed;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Import;
using EvraRen.Utilities;
using log4net;

namespace EvraRen.Domain.Workflow
{
    /// <summary>
    /// Downloads one frame of data (equal number for all cameras) after the end of the high-speed live capture and saves it for review.
    /// </summary>
    public class HighSpeedDownloader : BackgroundRunner
    {
        private readonly IHighSpeedCameraGroup _cameras;
        private readonly ProjectStorage _projectStorage;
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// One inner list per camera, each holding absolute frame indices; written by StartDownload
        /// before the job starts and read only by the job.
        /// </summary>
        private IReadOnlyList<IReadOnlyList<int>> _frameRanges;

        public HighSpeedDownloader(ProjectStorage projectStorage, IHighSpeedCameraGroup cameraGroup)
            : base("HighSpeedDownloader")
        {
            if (projectStorage == null)
                throw new ArgumentNullException("projectStorage");
            if (cameraGroup == null)
                throw new ArgumentNullException("cameraGroup");

            _projectStorage = projectStorage;
            _cameras = cameraGroup;
        }

        public void StartDownload(IReadOnlyList<RangeI> frameRanges)
        {
            if (frameRanges == null)
                throw new ArgumentNullException();
            if (frameRanges.Count != _cameras.CameraCount)
                throw new ArgumentException("Number of ranges does not correspond with number of cameras.");
            if (frameRanges.Any(item => item.RangeSize != frameRanges[0].RangeSize))
                throw new ArgumentException("All range sizes must be the same.");

            // Each range becomes RangeSize + 1 consecutive indices starting at Min, so a range
            // with Min 10 and RangeSize 4 yields 10 to 14.
            _frameRanges =
                frameRanges.Select(range => Enumerable.Range(range.Min, range.RangeSize + 1).ToArray()).ToArray();

            _projectStorage.ReInitialize();
            StartAsync();
        }

        /// <summary>
        /// Instructs the downloader process to stop, but fires no progress event.
        /// </summary>
        public void AbortDownload()
        {
            InterruptJob();
        }

        protected override void DoRunnerJob()
        {
            var timestampProvider = new FpsTimestampProvider((double) _cameras.FPS.Value);

            // The equal-size check in StartDownload makes every list the same length, so the first
            // list's count gives the number of iterations.
            int nrFrames = _frameRanges[0].Count;
            for (int frameId = 0; frameId < nrFrames; frameId++)
            {
                // Timestamps are derived from the first camera's frame index only, even when the
                // other cameras use different indices.
                var camerasData = timestampProvider.GetCameraFrameInfo(_frameRanges[0][frameId]);

                var frameIndices = _frameRanges.Select(range => range[frameId]).ToArray();
                using (DisposableIList<CountedRef<CameraFrameData>> frames = _cameras.RetrieveHSFrames(frameIndices))
                {
                    // A frame is saved only when every camera returned data; otherwise it is
                    // skipped with a warning, so fewer frames than nrFrames can end up stored.
                    if (frames.All(a => a != null))
                    {
                        var data = new MeasuredData(camerasData, batchId: 0, testRigSensorData: null, syncBoxData: null);

                        // True only on the final loop pass, and passed to storage only if that
                        // frame is saved.
                        bool isLastFrame = frameId == nrFrames - 1;
                        _projectStorage.TryAddFrameStorageData(data, frames.ToArray(), isLastFrame, false);
                    }
                    else
                    {
                        _log.Warn("Saving of high-speed frame skipped. One or more images are null.");
                    }
                }

                // Progress is reported even for skipped frames, as a percentage of loop passes:
                // the 3rd of 4 frames reports (2 + 1) * 100 / 4 = 75.
                ReportIdentifiedProgress(((double) (frameId + 1)*100)/nrFrames);

                // The interruption flag is checked only after the current frame is finished and
                // reported, so an abort never leaves a frame half-saved.
                if (_interruptRequested)
                    break;
            }
        }
    }
}
