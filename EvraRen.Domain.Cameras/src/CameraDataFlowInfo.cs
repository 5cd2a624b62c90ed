/*
 * Describes a camera's data rate as a frame size in bytes plus an optional FPS, and converts it to
 * megabytes per second for live streaming or for frames saved in timed batches. Aggregate merges
 * several cameras into one equivalent info at a shared requested rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvraRen.Domain.Cameras
{
    public class CameraDataFlowInfo
    {
        public CameraDataFlowInfo() : this(0, null) { }

        public CameraDataFlowInfo(int frameSizeBytes, decimal? currentFPS)
        {
            if (frameSizeBytes < 0) throw new ArgumentException("frameSizeBytes");
            // A null FPS passes this check, because comparing null with 0 yields false; null
            // stands for an unknown rate.
            if (currentFPS < 0) throw new ArgumentException("currentFPS");

            FrameSizeBytes = frameSizeBytes;
            CurrentFPS = currentFPS;
        }

        private int FrameSizeBytes { get; set; }
        public double FrameSizeMBytes { get { return FrameSizeBytes / 1024.0 / 1024.0; } }
        public decimal? CurrentFPS { get; private set; }

        public double? GetDataFlowMBperS()
        {
            if (!CurrentFPS.HasValue) return null;

            // Example: 307200 bytes is 0.29296875 MB, which at 5 FPS gives about 1.46 MB/s.
            return (double) CurrentFPS.Value*FrameSizeMBytes;
        }

        public double GetDataFlowMBperSForBatches(double timerIntervalMin, int batchSizeFrames)
        {
            if (timerIntervalMin <= 0) throw new ArgumentException("timerIntervalMin");
            if (batchSizeFrames < 1) throw new ArgumentException("batchSizeFrames");

            // Batch size times frame size, spread over the interval in seconds: 1 MB frames, 600
            // per batch every 10 minutes, give 600/600 = 1 MB/s.
            return FrameSizeBytes/1024.0/1024.0*batchSizeFrames/timerIntervalMin/60.0;
        }

        public static CameraDataFlowInfo Aggregate(decimal requestedFPS, IEnumerable<CameraDataFlowInfo> infos)
        {
            if (requestedFPS <= 0m)
            {
                return new CameraDataFlowInfo();
            }

            // LINQ Sum skips null entries, so cameras with an unknown FPS contribute nothing.
            double? totalDataFlowMBperS = infos.Sum(info => info.GetDataFlowMBperS());
            if (!totalDataFlowMBperS.HasValue)
            {
                return new CameraDataFlowInfo(0, requestedFPS);
            }
            else
            {
                // Total flow is turned back into a per-frame byte size at the requested rate: two
                // cameras at 1 MB/s with 4 FPS requested give 2*1048576/4 = 524288 bytes.
                return new CameraDataFlowInfo((int)Math.Round(totalDataFlowMBperS.Value*1024*1024/(double)requestedFPS), requestedFPS);
            }
        }
    }
}
