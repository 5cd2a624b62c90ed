/*
 * Copy options: project file path, frame indices, calibration flag, batch-id preservation, and
 * image and note copying.
 */
using System.Collections.Generic;

namespace EvraRen.Domain.DataTypes.ProjectInfo
{
    public interface ICopyProjectInfo
    {
        string ProjectFilePath { get; }

        IList<int> FrameIndices { get; }
        bool IsCalibrationProject { get; }
        bool PreserveBatchIds { get; }

        bool CopyImages { get; }
        bool CopyNotes { get; }
    }
}
