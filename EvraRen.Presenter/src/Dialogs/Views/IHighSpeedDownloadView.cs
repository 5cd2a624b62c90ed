using System.Collections.Generic;

namespace EvraRen.Presenter.Dialogs.Views
{
  using EvraRen.Presenter.Base;
  using EvraRen.Utilities;

  /// <summary>
  /// View of 'Download high-speed sequence' modal dialog.
  /// </summary>
  public interface IHighSpeedDownloadView : IModalDialog
  {
    /// <summary>
    /// Shows default frame ranges to download.
    /// </summary>
    /// <param name="frameNumbers">Default frame indexes.</param>
    void InitParameters(IReadOnlyList<RangeI> frameNumbers);

    /// <summary>
    /// Displays information about how many cameras are recording and how much space will be downloaded.
    /// </summary>
    /// <param name="cameraCount">Number of high-speed cameras.</param>
    /// <param name="frameCount">Number of frames.</param>
    /// <param name="totalMbToDownload">Total space to download in MB.</param>
    void ShowInfo(int cameraCount, int frameCount, double totalMbToDownload);

    /// <summary>
    /// Refreshes the progress bar.
    /// </summary>
    /// <param name="progressPercentage">Percentage of progress.</param>
    /// <param name="remainingTimeSeconds">Estimated remaining time for the transfer.</param>
    void UpdateProgress(int progressPercentage, int remainingTimeSeconds);
    /// <summary>
    /// Called once progress reaches 100 percent.
    /// </summary>
    void NotifyDownloadFinished();
  }
}
