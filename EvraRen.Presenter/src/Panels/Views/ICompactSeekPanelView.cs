namespace EvraRen.Presenter.Panels.Views
{
  using EvraRen.Presenter.Base;

  /// <summary>
  /// View of 'CompactSeek' panel.
  /// </summary>
  public interface ICompactSeekPanelView : IPanelView
  {
    /// <summary>
    /// Sets the seeker length.
    /// </summary>
    void SetFrameSeekerLength(int length);
    /// <summary>
    /// The position is a global frame index.
    /// </summary>
    void SetFrameSeekerPosition(int globalFrameIndex);
  }
}
