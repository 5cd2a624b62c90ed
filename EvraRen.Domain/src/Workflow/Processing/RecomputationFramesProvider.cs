/*
 * Replays stored frames as FramesAdded events on a background runner, so subscribed computers and
 * post-processors can recompute offline. The range runs from the reference frame index to the end
 * frame index. It is replayed in descending order when the reference comes after the end. Each
 * event carries a batch-finished flag recovered from the stored batch ids, and progress is
 * reported after every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.Repository;
using EvraRen.Utilities;

namespace EvraRen.Domain.Workflow.Processing
{
    internal class RecomputationFramesProvider : BackgroundRunner, IFramesProvider
    {
        private readonly ProjectStorage _projectStorage;

        public RecomputationFramesProvider(ProjectStorage projectStorage) : base("RecomputationFramesProvider", true)
        {
            _projectStorage = projectStorage;
        }

        public event EventHandler<FramesAddedEventArgs> FramesAdded;

        public void RequestStart()
        {
            StartAsync();
        }

        public void RequestStop()
        {
            InterruptJob();
        }

        protected override void DoRunnerJob()
        {
            bool reversed;
            int[] frameIndices = GetFrameIndices(out reversed);

            // The interrupt flag is checked before each frame. RequestStop therefore ends the
            // replay at the next frame, not in the middle of one.
            for (int i = 0; i < frameIndices.Length && !_interruptRequested; i++)
            {
                bool isBatchFinished = GetBatchFinishedFlag(frameIndices[i], reversed);

                FramesAdded.SafeInvoke(this, new FramesAddedEventArgs(frameIndices[i], isBatchFinished, false));
                // Percentage of frames sent so far. For example, with 4 frames the reports are 25,
                // 50, 75 and 100.
                double progress = ((i + 1) * 100.0)/frameIndices.Length;
                ReportIdentifiedProgress(progress);
            }
        }

        private int[] GetFrameIndices(out bool reversed)
        {
            int startIndex = _projectStorage.ReferenceFrameIndexOrNegative;
            int endIndex = _projectStorage.EndFrameIndexOrNegative;

            // For example, reference 7 and end 4 gives reversed = true, the range 4..7, and the
            // order 7, 6, 5, 4.
            reversed = startIndex > endIndex;
            if (reversed)
            {
                int swap = startIndex;
                startIndex = endIndex;
                endIndex = swap;
            }

            IEnumerable<int> indices = Enumerable.Range(startIndex, endIndex - startIndex + 1);
            if (reversed)
                indices = indices.Reverse();

            return indices.ToArray();
        }

        private bool GetBatchFinishedFlag(int frameIndex, bool reversed)
        {
            IFrameStorage frameStorage = _projectStorage.FrameStorage;

            MeasuredData measuredData = frameStorage.GetMeasuredData(frameIndex);

            // The neighbour is the next frame in replay order: frame 6 after frame 5 going
            // forward, frame 4 going backward. A frame ends a batch when that neighbour is outside
            // the storage or has a different batch id.
            int oppositeSiblingIndex = reversed ? frameIndex - 1 : frameIndex + 1;
            MeasuredData oppositeSiblingMeasuredData = oppositeSiblingIndex >= 0 &&
                                                       oppositeSiblingIndex < frameStorage.Count
                ? frameStorage.GetMeasuredData(oppositeSiblingIndex)
                : null;
            return oppositeSiblingMeasuredData == null || oppositeSiblingMeasuredData.BatchId != measuredData.BatchId;
        }
    }
}
