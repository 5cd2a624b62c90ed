/*
 * Carries a flag that tells handlers whether frames are cleared as well as the data.
 */
using System;

namespace EvraRen.Domain.Repository
{
    public class DataClearingEventArgs : EventArgs
    {
        public DataClearingEventArgs(bool framesClearingToo)
        {
            FramesClearingToo = framesClearingToo;
        }

        public bool FramesClearingToo { get; private set; }
    }
}
