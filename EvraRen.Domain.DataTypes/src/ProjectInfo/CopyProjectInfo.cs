using System;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.DataTypes.ProjectInfo
{
   /// <summary>
   /// Interface of settings used for copying project.
   /// </summary>
   public interface ICopyProjectInfo
   {
      /// <summary>
      /// Gets the project file path.
      /// </summary>
      string ProjectFilePath { get; }

      /// <summary>
      /// Gets the copy notes option.
      /// </summary>
      bool CopyNotes { get; }

      /// <summary>
      /// Gets the frame indices.
      /// </summary>
      System.Collections.Generic.IList<int> FrameIndices{ get; }

      /// <summary>
      /// Gets the copy calibration project option.
      /// </summary>
      bool IsCalibrationProject { get; }

      /// <summary>
      /// Gets a value indicating whether to preserve batch identifiers
      /// </summary>
      bool PreserveBatchIds { get; }

      /// <summary>
      /// Gets a value indicating whether the images should be copied
      /// </summary>
      bool CopyImages { get; }
   }
   
   /// <summary>
   /// Base of the project copy settings, holding the project file path and the copy notes option.
   /// </summary>
   public abstract class CopyProjectInfo
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="CopyProjectInfo" /> class.
      /// </summary>
      /// <param name="filePath">The project file path.</param>
      /// <param name="copyNotes">The copy notes option.</param>
      /// <exception cref="System.ArgumentException">filePath is null or empty</exception>
      protected CopyProjectInfo(string filePath, bool copyNotes)
      {
         // Only null or empty is rejected; whitespace and invalid paths are accepted. The
         // exception names no parameter.
         if (string.IsNullOrEmpty(filePath))
         {
            throw new ArgumentException("name cannot be empty");
         }

         ProjectFilePath = filePath;
         CopyNotes = copyNotes;
      }

      /// <summary>
      /// Gets the project file path.
      /// </summary>
      public string ProjectFilePath { get; private set; }

      /// <summary>
      /// Gets the copy notes option.
      /// </summary>
      public bool CopyNotes { get; private set; }
   }
}
