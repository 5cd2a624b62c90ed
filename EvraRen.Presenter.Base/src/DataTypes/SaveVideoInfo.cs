using System;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Base.DataTypes
{
    /// <summary>
    /// Represents selected video parameters.
    /// </summary>
    public struct SaveVideoInfo
    {
        // =============== Fields ============================  

        /// <summary>
        /// Selected video file path.
        /// </summary>
        public readonly string VideoFilePath;

        /// <summary>
        /// Range from what <see cref="ProjectStorage.ReferenceFrameIndexOrNegative"/> frames are rendered.
        /// </summary>
        public readonly int RangeStart;

        /// <summary>
        /// Range to what <see cref="ProjectStorage.EndFrameIndexOrNegative"/> frames are rendered.
        /// </summary>
        public readonly int RangeEnd;

        /// <summary>
        /// Frame step per one movie frame.
        /// </summary>
        public readonly int FrameStep;

        /// <summary>
        ///FPS in which will render selected video.
        /// </summary>
        public readonly double FPS;

        /// <summary>
        /// Is selected only data computed overlay.
        /// </summary>
        public readonly bool OnlyComputedFrames;

        // =============== Construction ============================  

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SaveVideoInfo(string videoFilePath, ProjectStorage projectStorage)
        {
            // A closed project gives no range to read, so construction fails instead of producing
            // a default range.
            if (projectStorage == null)
                throw new InvalidOperationException("Cannot save video files when the project is closed.");

            RecordedDataPlaybackParameters playbackParameters = SettingsLocator.Instance.GetSettings<PresentationSettings>().RecordedDataPlaybackParameters;
            
            VideoFilePath = videoFilePath;
            // Range keeps the stored reference and end order, so RangeStart may exceed RangeEnd
            // for a backwards range.
            RangeStart = projectStorage.ReferenceFrameIndexOrNegative;
            RangeEnd = projectStorage.EndFrameIndexOrNegative;
            FPS = playbackParameters.Fps;
            // The step sign follows the direction: 1 when reference < end, else -1, including when
            // they are equal.
            FrameStep = projectStorage.ReferenceFrameIndexOrNegative < projectStorage.EndFrameIndexOrNegative ? 1 : -1;
            OnlyComputedFrames = playbackParameters.PlayOnlyComputedFrames;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SaveVideoInfo(string videoFilePath, int rangeStart, int rangeEnd, double fps, int frameStep, bool onlyComputedFrames, bool recordBackwards)
        {
            VideoFilePath = videoFilePath;

            FPS = fps;
            OnlyComputedFrames = onlyComputedFrames;

            // Recording backwards swaps the bounds and negates the step, e.g. 10..50 step 2
            // becomes 50..10 step -2, so callers pass an ascending range and a positive step.
            if (recordBackwards)
            {
                RangeStart = rangeEnd;
                RangeEnd = rangeStart;
                FrameStep = -frameStep;
            }
            else
            {
                RangeStart = rangeStart;
                RangeEnd = rangeEnd;
                FrameStep = frameStep;
            }
        }
    }
}
