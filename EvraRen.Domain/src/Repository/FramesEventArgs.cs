/*
 * Carries a frame index and the list of counted frame references, stored exactly as given without
 * copying.
 */
using System;
using System.Collections.Generic;
using EvraRen.Domain.Cameras;
using EvraRen.Utilities;

namespace EvraRen.Domain.Repository
{
    public class FramesEventArgs : EventArgs
    {
        public FramesEventArgs(int index, IReadOnlyList<CountedRef<CameraFrameData>> frames)
        {
            Index = index;
            Frames = frames;
        }

        public int Index { get; private set; }

        public IReadOnlyList<CountedRef<CameraFrameData>> Frames { get; private set; }
    }
}
