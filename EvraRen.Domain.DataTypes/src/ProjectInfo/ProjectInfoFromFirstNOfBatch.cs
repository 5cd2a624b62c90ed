/*
 * Selects the first n frames of each batch for a copied project that keeps batch ids; the batch id
 * list must not be null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.Session;

namespace EvraRen.Domain.DataTypes.ProjectInfo
{
    public class ProjectInfoFromFirstNOfBatch : CopyProjectInfo, ICopyProjectInfo
    {
        public ProjectInfoFromFirstNOfBatch(string filePath, int nValue, IReadOnlyList<int> batchIndices, bool copyImages,
            bool copyNotes) : base(filePath, copyNotes)
        {
            if (batchIndices == null) throw new ArgumentNullException("batchIndices");

            CopyImages = copyImages;
            // A frame is kept when fewer than n frames precede it, or when the frame n places back
            // is in another batch, which assumes each batch's frames are contiguous. For example,
            // batches 0,0,0,1,1 with n = 2 keep frames 0, 1, 3 and 4. The short-circuit avoids a
            // negative index.
            FrameIndices = Enumerable.
                Range(0,batchIndices.Count).
                Where(id => id - nValue < 0 || (batchIndices[id] != batchIndices[id - nValue])).
                ToArray();
        }

        public IList<int> FrameIndices { get; private set; }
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
