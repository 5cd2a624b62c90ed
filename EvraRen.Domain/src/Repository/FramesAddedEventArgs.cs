/*
 * Carries the index of the added frames, whether the batch is finished and whether they came from
 * a live source.
 */
using System;

namespace EvraRen.Domain.Repository
{
    public class FramesAddedEventArgs : EventArgs
    {
        public FramesAddedEventArgs(int index, bool batchFinished, bool isLive)
        {
            Index = index;
            BatchFinished = batchFinished;
            IsLive = isLive;
        }

        public int Index { get; private set; }

        public bool BatchFinished { get; private set; }

        public bool IsLive { get; private set; }
    }
}
