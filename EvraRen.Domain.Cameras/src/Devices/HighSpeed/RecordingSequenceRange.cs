/*
 * Maps 0-based positions in a recorded sequence onto the camera's 1-based frame numbers, treating
 * camera memory as a ring of the original length. It starts at frame 1 with the full length.
 * AdjustStartEnd later sets the real start and, when the recording did not wrap, a shorter length.
 */
using System;

namespace EvraRen.Domain.Cameras.Devices.HighSpeed
{
    internal class RecordingSequenceRange
    {
        private int _start;
        private readonly int _frameCount;

        internal RecordingSequenceRange(int length)
        {
            if (length <= 0)
            {
                throw new ArgumentException("length must be positive.");
            }

            _start = 1;
            TotalLength = length;
            _frameCount = length;
        }

        internal int TotalLength { get; private set; }

        internal void AdjustStartEnd(int start, int end)
        {
            if (start <= 0 || end <= 0)
            {
                throw new ArgumentException("start and end must be positive.");
            }

            if (Math.Max(start, end) - Math.Min(start, end) > TotalLength)
            {
                throw new ArgumentException("difference between start and end must be smaller than length.");
            }

            _start = start;
            // When the recording wraps, end is at or below start and the length is kept; otherwise
            // the length becomes the number of frames from start to end.
            if (end > start)
            {
                TotalLength = end - start + 1;
            }
        }

        internal int VirtualFrameToReal(int virtualFrameIndex)
        {
            if (virtualFrameIndex < 0 || virtualFrameIndex >= TotalLength)
            {
                throw new ArgumentOutOfRangeException(nameof(virtualFrameIndex));
            }
            // With 1000 frames and a start of 900, index 150 gives (150+899) % 1000 + 1 = 50,
            // wrapping past the end.
            return ((virtualFrameIndex + _start - 1) % _frameCount) + 1;
        }
    }
}
