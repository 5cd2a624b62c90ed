/*
 * Correlates one frame per call as its base does, then rebuilds the correlator on that same frame,
 * so the next call tracks the original reference point coordinates against the most recent frame
 * instead of the first.
 */
using System;
using System.Collections.Generic;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.Computation.Computers
{
    internal class PivPointSequenceCorrelator : PointSequenceCorrelator
    {
        public PivPointSequenceCorrelator(CountedRef<CameraFrameData> refFrameData, DoublePoint[] refPoints)
            : base(refFrameData, refPoints)
        {
        }

        public override void Correlate(IList<CountedRef<CameraFrameData>> frames)
        {
            base.Correlate(frames);
            // The order matters: switching first would correlate the frame against itself.
            ChangeReferenceFrame(frames);
        }

        public void ChangeReferenceFrame(IList<CountedRef<CameraFrameData>> frames)
        {
            if (frames == null)
                throw new ArgumentNullException("frames");
            LegacyContract.Requires<ArgumentException>(frames.Count == 1);
            // With no reference points the base built no correlator and read no options, so there
            // is nothing to move.
            if (ComputedImagePoints[0].Length == 0)
                return;

            ReInitCorrelator(frames[0]);
        }
    }
}
