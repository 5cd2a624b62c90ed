using System.Collections.Generic;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.DataTypes.ProjectInfo
{
   /// <summary>
   /// Representation of an empty project, with extensions to define FrameIndices and whether it's a calibration project.
   /// </summary>
   public class EmptyProjectInfo : CopyProjectInfo, ICopyProjectInfo
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="EmptyProjectInfo" /> class.
      /// </summary>
      /// <param name="filePath">The project file path.</param>
      /// <param name="isCalibrationProject">Indicates whether this is a calibration project.</param>
      /// <param name="copyNotes">the copy notes option.</param>
      public EmptyProjectInfo(string filePath, bool isCalibrationProject, bool copyNotes) : base(filePath, copyNotes)
      {
         IsCalibrationProject = isCalibrationProject;
      }

      /// <summary>
      /// Gets the frame indices.
      /// </summary>
      public IList<int> FrameIndices
      {
         // An empty project has no frames to select, so this is always null and never an empty
         // list.
         get { return null; }
      }

      /// <summary>
      /// Gets the calibration project indicator.
      /// </summary>
      public bool IsCalibrationProject { get; private set; }

      /// <summary>
      /// Gets a value indicating whether to preserve batch identifiers
      /// </summary>
      public bool PreserveBatchIds
      {
         // An empty project always gets new batch identifiers and no images; only the notes option
         // comes from the caller.
         get { return false; }
      }

      /// <summary>
      /// Gets a value indicating whether the images should be copied
      /// </summary>
      public bool CopyImages
      {
         get { return false; }
      }
   
   }
}
