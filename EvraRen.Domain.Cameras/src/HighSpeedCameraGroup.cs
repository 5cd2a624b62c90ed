/*
 * Groups several high speed cameras behind one interface. Setters and recording commands go to
 * every camera in list order, while getters reduce across them, giving the lowest FPS and the
 * shortest sequence length. A private aggregator subscribes to each camera's exposure event and
 * keeps one flag per camera. It raises a single group event once every flag is set, then clears
 * the flags; disposing the group removes those subscriptions. A separate timestamp corrector
 * smooths arrival times by stepping along the average frame interval since the first frame, and
 * must be reset before a new stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.Cameras.Devices.HighSpeed;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras
{
    /// <summary>
    /// Controls and provides access to a set of high speed cameras.
    /// </summary>
    /// <remarks>
    /// Estimates FPS from the smallest value from among the cameras.
    /// MaxSequenceLength returns the shortest one from among the cameras.
    /// </remarks>
    public class HighSpeedCameraGroup: IHighSpeedCameraGroup
    {
        /// <summary>
        /// The list is stored as given and indexed throughout, so camera i here is camera i in
        /// every per-camera argument, such as the frame numbers in RetrieveHSFrames.
        /// </summary>
        public HighSpeedCameraGroup(IReadOnlyList<IHighSpeedCamera> cameras)
        {
            if (cameras == null)
            {
                throw new ArgumentNullException();
            }
            if (cameras.Count == 0)
            {
                throw new ArgumentException("At least one high speed camera must be used.");
            }

            _cameras = cameras;
            // The aggregator subscribes to every camera right away, so exposures are counted from
            // construction until Dispose.
            _framesExposedAggregator = new FramesExposedAggregator(cameras);
            _framesExposedAggregator.AllFramesExposed += FramesExposedAggregator_AllFramesExposed;
        }

        /// <summary>
        /// An event fired when ALL these high speed cameras are already exposed.
        /// There's no guarantee on the sequence in which the cameras fire the events,
        /// so we need to wait until all the cameras are exposed before firing the event.
        /// </summary>
        public event EventHandler<FramesExposedEventArgs> FramesExposed;


        public DecimalValueAndRange FPS
        {
            get
            {
                // The seed is decimal.MaxValue, so any real camera value replaces it. Strict
                // less-than keeps the earlier camera on ties. With cameras at 500 and 300, the
                // second camera's whole DecimalValueAndRange is returned, including its range.
                var leastFPS = new DecimalValueAndRange {Value = decimal.MaxValue};
                foreach (var camera in _cameras)
                {
                    if (camera.FPS.Value < leastFPS.Value)
                    {
                        leastFPS = camera.FPS;
                    }
                }
                return leastFPS;
            }
            set
            {
                foreach (var camera in _cameras)
                {
                    // Every camera gets the same value; the getter still reports the lowest value
                    // any camera returns afterwards.
                    camera.FPS = value;
                }
            }
        }

        public int CameraCount
        {
            get { return _cameras.Count; }
        }

        public int MaxSequenceLength
        {
            // Taking the minimum keeps any frame number valid for the group valid on every camera.
            get { return _cameras.Min(cam => cam.MaxSequenceLength); }
        }

        public void ReadyCameraRecording(int sequenceLength, int preTriggerLength)
        {
            foreach (var camera in _cameras)
            {
                camera.ReadyCameraRecording(sequenceLength, preTriggerLength);
            }
        }

        public void TriggerCameraRecording()
        {
            foreach (var camera in _cameras)
            {
                camera.TriggerCameraRecording();
            }
        }

        public void CancelCameraRecording()
        {
            foreach (var camera in _cameras)
            {
                camera.CancelCameraRecording();
            }
        }

        /// <summary>
        /// Element i is the frame number for camera i. For example, [10, 12] on two cameras reads
        /// frame 10 from camera 0 and frame 12 from camera 1.
        /// </summary>
        public DisposableIList<CountedRef<CameraFrameData>> RetrieveHSFrames(IReadOnlyList<int> frameNumbers)
        {
            if (frameNumbers.Count != _cameras.Count)
            {
                throw new ArgumentException("frameNumbers does not equal to camera count");
            }

            var frames = new List<CountedRef<CameraFrameData>>();

            for (int ii = 0; ii < frameNumbers.Count; ii++)
            {
                frames.Add(RetrieveHSFrame(frameNumbers[ii], ii));
            }

            return new DisposableIList<CountedRef<CameraFrameData>>(frames);
        }

        public CountedRef<CameraFrameData> RetrieveHSFrame(int frameNumber, int cameraIndex)
        {
            // The bound is the group's shortest sequence, not this camera's own length, so a
            // longer camera still rejects frames past the shortest camera's length.
            if (frameNumber < 0 || frameNumber >= this.MaxSequenceLength)
            {
                throw new ArgumentOutOfRangeException("frameNumber");
            }

            if (cameraIndex < 0 || cameraIndex >= _cameras.Count)
            {
                throw new ArgumentOutOfRangeException("cameraIndex");
            }

            return _cameras[cameraIndex].RetrieveHSFrame(frameNumber);
        }

        public CameraDataFlowInfo GetEstimatedDataFlowInfo()
        {
            // Select is deferred, so the cast to IDataFlowProvider runs when Aggregate enumerates;
            // a camera without that interface throws InvalidCastException there.
            var cameraInfoList = _cameras.Select(cam => ((IDataFlowProvider)cam).GetEstimatedDataFlowInfo());
            // Rates are aggregated at the group FPS, which is the lowest camera FPS.
            return CameraDataFlowInfo.Aggregate(FPS.Value, cameraInfoList);
        }

        public void Dispose()
        {
            // Setting the field to null makes repeated Dispose calls do nothing after the first.
            if (_framesExposedAggregator != null)
            {
                _framesExposedAggregator.Dispose();
                _framesExposedAggregator = null;
            }
        }

        private readonly IReadOnlyList<IHighSpeedCamera> _cameras;
        private FramesExposedAggregator _framesExposedAggregator;

        /// <summary>
        /// Re-raises the event with the group as sender and the arguments of the camera that
        /// completed the set.
        /// </summary>
        private void FramesExposedAggregator_AllFramesExposed(object sender, FramesExposedEventArgs e)
        {
            FramesExposed.SafeInvoke(this, e);
        }

        /// <summary>
        /// Notifies when all the cameras are already exposed.
        /// </summary>
        private class FramesExposedAggregator: IDisposable
        {
            public FramesExposedAggregator(IReadOnlyList<IHighSpeedCamera> cameras)
            {
                if (cameras == null)
                {
                    throw new ArgumentNullException();
                }
                if (cameras.Count == 0)
                {
                    throw new ArgumentException("At least one high speed camera must be used.");
                }

                _cameras = cameras;
                // There is one flag per camera, at the same index as in the camera list.
                _framesExposedFlags = new bool[cameras.Count];

                foreach (var camera in _cameras)
                {
                    camera.FramesExposed += Camera_FramesExposed;
                }
            }

            public void Dispose()
            {
                foreach (var camera in _cameras)
                {
                    camera.FramesExposed -= Camera_FramesExposed;
                }
            }

            public event EventHandler<FramesExposedEventArgs> AllFramesExposed;

            private void Camera_FramesExposed(object sender, FramesExposedEventArgs e)
            {
                // Cameras are matched by reference; an event from a camera not in the list throws.
                int cameraIndex = ObjectToCameraIndex((IHighSpeedCamera)sender);
                // A repeated event from one camera before the others report only sets its flag
                // again, so it is not counted twice.
                _framesExposedFlags[cameraIndex] = true;

                if (AllFramesAlreadyExposed())
                {
                    // The flags are cleared only after the handlers run, so each complete round
                    // raises exactly one group event.
                    AllFramesExposed.SafeInvoke(this, e);
                    this.Reset();
                }
            }

            private bool AllFramesAlreadyExposed()
            {
                foreach (bool exposed in _framesExposedFlags)
                {
                    if (!exposed)
                    {
                        return false;
                    }
                }
                return true;
            }

            private void Reset()
            {
                for (int ii = 0; ii < _cameras.Count; ii++)
                {
                    _framesExposedFlags[ii] = false;
                }
            }

            private int ObjectToCameraIndex(IHighSpeedCamera highSpeedCamera)
            {
                for (int ii = 0; ii < _cameras.Count; ii++)
                {
                    if (_cameras[ii] == highSpeedCamera)
                    {
                        return ii;
                    }
                }
                throw new ArgumentException("Specified high speed camera is not present in collection.");
            }

            private readonly IReadOnlyList<IHighSpeedCamera> _cameras;
            private readonly bool[] _framesExposedFlags;
        }
    }


    /// <summary>
    /// Keeps per-stream anchor and last-output state; call ResetForFirstFrame before feeding a new
    /// stream so the next frame becomes the anchor.
    /// </summary>
    internal class CameraTimestampCorrector
    {
        public CameraTimestampCorrector()
        {
            this.ResetForFirstFrame();
        }

        public void ResetForFirstFrame()
        {
            _firstFrame = true;
        }

        /// <summary>
        /// Increased accuracy of arrival timestamps is needed for camera synchronization in some cases.
        /// The problem is that if the exposure is too short the arrival timestamps don't follow any pattern.
        /// This algorithm corrects the timestamp assuming that the time-stamp freqency is constant.
        /// </summary>
        public double GetNextCorrectedTimestamp(int currentFrameId, double currentTimestamp)
        {
            // The first frame has no interval to measure, so it is returned unchanged and becomes
            // both the anchor and the last point.
            if (_firstFrame)
            {
                // Can't correct the first frame.

                _firstFrame = false;

                _firstFrameId = _lastFrameId = currentFrameId;
                _firstTimestamp = _lastTimestamp = currentTimestamp;

                return currentTimestamp;
            }
            else
            {
                // Ids are checked only against the first id, which prevents a zero or negative
                // divisor. An id between the first and the last still passes.
                if (currentFrameId <= _firstFrameId) // Ensure division below is OK.
                {
                    throw new InvalidOperationException("FrameId must be ever increasing.");
                }

                // Calculate freqency based on the whole history from the first frame.
                var freq = (currentTimestamp - _firstTimestamp)/(currentFrameId - _firstFrameId);
                // Interpolate the timestamp.
                var correctedTimestamp = _lastTimestamp + (currentFrameId - _lastFrameId)*freq;

                // The corrected value is chained from the last output, not the raw time. Example:
                // first id 10 at 100.0. Id 12 at 104.2 gives freq 2.1 and a result of 104.2. Id 13
                // at 105.0 gives freq 5/3 and a result of 104.2 + 1.667 ≈ 105.867.
                _lastFrameId = currentFrameId;
                _lastTimestamp = correctedTimestamp;

                return correctedTimestamp;
            }
        }

        /// <summary>
        /// While true, the next call anchors a new stream instead of correcting.
        /// </summary>
        private bool _firstFrame;
        private int _firstFrameId;
        private double _firstTimestamp;
        private int _lastFrameId;
        private double _lastTimestamp;
    }
}
