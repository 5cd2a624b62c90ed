namespace EvraRen.Presenter.Dialogs.Views
{
  using EvraRen.Presenter.Base;
  using EvraRen.Domain.DataTypes.ProjectInfo;

  /// <summary>
  /// Represents what project data should be copied to a new project.
  /// </summary>
  public enum CopyProjectFrames
  {
    /// <summary>
    /// None copies no frames; the other values pick all frames or a subset.
    /// </summary>
    None,
    All,
    EveryNth,
    FirstNOfEachBatch
  }

  /// <summary>
  /// View of 'Copy Project' modal dialog.
  /// </summary>
  public interface ICopyProjectDialogView : IModalDialog<ICopyProjectInfo>
  {
    /// <summary>
    /// Shows the target path of the project copy.
    /// </summary>
    void SetFileNameAndDir(string fullFilePath);

    void DisableReuseNone();

    void DisableCalibration();

    void DisableReuseFrames();

    void DisableCopyNotes();

    /// <summary>
    /// When true, images are copied together with the project.
    /// </summary>
    bool ForceCopyImages { get; set; }
  }
}
