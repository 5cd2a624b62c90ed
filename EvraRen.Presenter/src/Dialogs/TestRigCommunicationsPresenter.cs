/*
 * Links the test rig communications window to the application's test rig manager. While the window
 * is open, log messages from the rig are appended to the view. Commands are forwarded only when
 * the rig supports COM-port control. The project hooks do nothing.
 */
using EvraRen.Presenter.Base;
using EvraRen.Domain.Testers;
using EvraRen.Presenter.UiServices;
using EvraRen.Presenter.Dialogs.Views;

namespace EvraRen.Presenter.Dialogs
{
  /// <summary>
  /// Presenter of 'Test rig communications' modal dialog.
  /// </summary>
  public class TestRigCommunicationsPresenter : MasterViewProjectLifetimeAwarePresenter<ITestRigCommunicationsView>
  {
    private readonly TestRigManager _testRigManager;

    protected TestRigCommunicationsPresenter(ApplicationUiServices appServices, ITestRigCommunicationsView view)
      : base(appServices, view)
    {
      // Taken from the application services once and kept for the presenter's lifetime.
      _testRigManager = appServices.TestRigManager;
    }

    protected override void OnProjectOpened()
    {
      
    }

    protected override void OnProjectClosing()
    { }

    protected override void OnWindowOpen()
    {
      base.OnWindowOpen();
      // Evaluated only on window open: sending is enabled when the rig reports a connection and
      // implements IComPortControllableTestRig.
      _masterView.EnableSendingCommands(_testRigManager.TestRig.GetIsConnected() && _testRigManager.TestRig is IComPortControllableTestRig);

      // Subscribing on open and unsubscribing on close limits log output to the time the window is
      // open.
      _testRigManager.TestRigLogMessageReceived += WM_TestRigLogMessageReceived;
    }

    protected override void OnWindowClose()
    {
      _testRigManager.TestRigLogMessageReceived -= WM_TestRigLogMessageReceived;
      base.OnWindowClose();
    }

    public void SendCmd(string cmd)
    {
      // Rigs without COM-port control ignore the command silently, and no connection check is made
      // here.
      if (_testRigManager.TestRig is IComPortControllableTestRig testRig){testRig.SendCommand(cmd);}
    }

    private void WM_TestRigLogMessageReceived(object sender, MessageEventArgs e)
    {
      _masterView.LogInput(e.Message);
    }
  }
}
