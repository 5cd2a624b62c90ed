/*
 * Selects a contiguous, inclusive range of frame indices for a copied project that keeps batch
 * ids.
 */
using System;
using System.Linq;
using EvraRen.Domain.DataTypes.Session;

namespace EvraRen.Domain.DataTypes.ProjectInfo
{
    public class ProjectInfoFromSelectedRange : CopyProjectInfo, ICopyProjectInfo
    {
        public ProjectInfoFromSelectedRange(string filePath, int rangeStart, int rangeEnd, bool copyImages, bool copyNotes)
            : base(filePath, copyNotes)
        {
            // Equal bounds pass this check and give one frame.
            if (rangeStart > rangeEnd) throw new ArgumentException("rangeStart must be smaller than rangeEnd");

            CopyImages = copyImages;
            // Both bounds are inclusive, so 2..10 gives 9 indices.
            FrameIndices = Enumerable.Range(rangeStart, rangeEnd - rangeStart + 1).ToArray();
        }

        public System.Collections.Generic.IList<int> FrameIndices { get; private set; }
        public bool IsCalibrationProject
        {
            get { return false; }
        }

        public bool PreserveBatchIds
        {
            get { return true; }
        }

        public bool CopyImages { get; private set; }
    }
}
