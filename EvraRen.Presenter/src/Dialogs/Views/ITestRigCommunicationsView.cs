using EvraRen.Domain.Computation;
using EvraRen.Presenter.Base;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Settings;

namespace EvraRen.Presenter.Dialogs.Views
{
  /// <summary>
  /// View of 'Test rig communications' window.
  /// </summary>
  public interface ITestRigCommunicationsView : IWindowView
  {
    /// <summary>
    /// Shown as a window, not as a modal dialog.
    /// </summary>
    void Show();
    void LogInput(string msg);
    /// <summary>
    /// The presenter enables this only for a connected rig controllable over a COM port.
    /// </summary>
    void EnableSendingCommands(bool enabled);
  }
}
