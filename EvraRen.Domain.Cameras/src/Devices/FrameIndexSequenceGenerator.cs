/*
 * Raises NextFrame from a high-resolution timer at a requested rate, with the owning camera as
 * sender. Each event carries a running frame id and that id wrapped into a fixed count of frame
 * file indexes. ChangeFrequency only stores the interval used by the next Start, and Release
 * disposes the generator only when given its owning camera.
 */
using System;
using EvraRen.Utilities;

namespace EvraRen.Domain.Cameras.Devices
{
    public class FrameIndexSequenceGeneratorEventArgs : EventArgs
    {
        public FrameIndexSequenceGeneratorEventArgs(int frameId, int frameFileIndex)
        {
            this.FrameId = frameId;
            this.FrameFileIndex = frameFileIndex;
        }

        public int FrameId { get; private set; }
        public int FrameFileIndex { get; private set; }
    }

    public sealed class FrameIndexSequenceGenerator : IDisposable
    {
        private readonly IPhysicalCamera _cameraOwner;

        private readonly HighResolutionTimer _timer;
        private readonly int _totalFrameCount;

        private bool _disposed;
        private int _frameId;
        private uint _timerIntervalMs;

        internal FrameIndexSequenceGenerator(double requiredFps, IPhysicalCamera cameraOwner, int totalFrameCount)
        {
            if (cameraOwner == null)
                throw new ArgumentNullException("cameraOwner");
            if (totalFrameCount < 2)
                throw new ArgumentException("At least 2 frames are required.", "totalFrameCount");

            this._timer = new HighResolutionTimer();

            this._cameraOwner = cameraOwner;
            this._totalFrameCount = totalFrameCount;
            this.ChangeFrequency(requiredFps);

            this._timer.Tick += this.Timer_Tick;
        }

        internal int TotalFrameCount { get { return this._totalFrameCount; } }

        /// <summary>
        /// Wraps the running id into 0 to total−1: with 5 frames, id 7 gives index 2.
        /// </summary>
        private int FrameFileIndex { get { return this._frameId % this._totalFrameCount; } }

        /// <summary>
        /// Calls after the first do nothing; the handler is detached before the timer is disposed.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (!this._disposed)
            {
                this._timer.Tick -= this.Timer_Tick;
                this._timer.Dispose();
                this._disposed = true;
            }
        }

        internal void Start()
        {
            // Uses the interval stored by the latest ChangeFrequency call.
            this._timer.Start(this._timerIntervalMs, true);
        }

        internal void Stop()
        {
            this._timer.Stop();
        }

        internal void ChangeFrequency(double freqHz)
        {
            if (freqHz <= 0 || freqHz > 1000)
                throw new ArgumentOutOfRangeException("freqHz", "freqHz must be in the range of (0;1000>.");

            // Truncated to whole milliseconds: 30 Hz gives 33 ms (about 30.3 Hz), 0.5 Hz gives
            // 2000 ms and 1000 Hz gives 1 ms. A running timer keeps its old interval until Start
            // is called again.
            this._timerIntervalMs = (uint)(1000 / freqHz);
        }

        internal event EventHandler<FrameIndexSequenceGeneratorEventArgs> NextFrame;

        private void Timer_Tick(object sender, EventArgs e)
        {
            this.NextFrame.SafeInvoke(this._cameraOwner, new FrameIndexSequenceGeneratorEventArgs(this._frameId, this.FrameFileIndex));
            // The id is incremented after the event, so the first tick reports frame 0 and index
            // 0.
            this._frameId++;
        }

        internal void Release(IPhysicalCamera currentCamera)
        {
            // Disposes only when the given camera is the same object as the owner; otherwise
            // nothing happens.
            if (this._cameraOwner == currentCamera)
                ((IDisposable)this).Dispose();
        }
    }
}
