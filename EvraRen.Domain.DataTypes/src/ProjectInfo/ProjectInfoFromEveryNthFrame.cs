/*
 * Selects every nth frame, starting at frame 0, for a copied project that keeps no batch ids and
 * is not a calibration project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.Session;

namespace EvraRen.Domain.DataTypes.ProjectInfo
{
    public class ProjectInfoFromEveryNthFrame : CopyProjectInfo, ICopyProjectInfo
    {
        public ProjectInfoFromEveryNthFrame(string filePath, int nValue, int totalCount, bool copyImages, bool copyNotes)
            : base(filePath, copyNotes)
        {
            CopyImages = copyImages;
            // The count is totalCount / nValue rounded up. For example, n = 3 and total = 10 give
            // (10 + 2) / 3 = 4 indices: 0, 3, 6 and 9.
            FrameIndices = Enumerable.Range(0, (totalCount + nValue - 1) / nValue).Select(id => id * nValue).ToArray();
        }

        public IList<int> FrameIndices { get; private set; }
        public bool IsCalibrationProject
        {
            get { return false; }
        }

        public bool PreserveBatchIds
        {
            get { return false; }
        }

        public bool CopyImages { get; private set; }
    }
}
