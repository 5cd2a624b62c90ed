using System;
using System.ComponentModel;
using System.Windows.Forms;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs;
using EvraRen.Presenter.Dialogs.Views;

namespace EvraRen.UI.Dialogs
{
    /// <summary>
    /// Shows what the test rig reports and, for a connected rig controlled over a COM port, sends
    /// the commands typed in (Ctrl+Shift+T in the main window).
    /// </summary>
    public class TestRigCommunicationsDialog : Form, ITestRigCommunicationsView
    {
        private readonly TextBox _log;
        private readonly TextBox _command;
        private readonly Button _send;
        private Lazy<TestRigCommunicationsPresenter> Presenter;

        public TestRigCommunicationsDialog()
        {
            var resources = new ComponentResourceManager(typeof(TestRigCommunicationsDialog));
            _log = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            resources.ApplyResources(_log, "_log");
            _command = new TextBox();
            resources.ApplyResources(_command, "_command");
            // The button stays off until the presenter calls EnableSendingCommands.
            _send = new Button { Enabled = false };
            resources.ApplyResources(_send, "_send");

            var table = new TableLayoutPanel { ColumnCount = 2, RowCount = 2 };
            resources.ApplyResources(table, "tableLayoutPanel1");
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.Controls.Add(_log, 0, 0);
            table.SetColumnSpan(_log, 2);
            table.Controls.Add(_command, 0, 1);
            table.Controls.Add(_send, 1, 1);
            Controls.Add(table);

            // Enter in the command box sends. While the button is disabled, Enter does nothing.
            AcceptButton = _send;
            resources.ApplyResources(this, "$this");

            // Presenter is created in Reinitialize, which has to run before the first send.
            _send.Click += (s, e) => Link.RunEventHandler(() =>
            {
                Presenter.Value.SendCmd(_command.Text);
                // The box is cleared only after SendCmd returns, so a command that throws stays in
                // the box.
                _command.Clear();
            });
        }

        public void LogInput(string msg)
        {
            // Each message gets its own line, and AppendText keeps the newest text in view.
            Link.RunBlocking(() => _log.AppendText(msg + Environment.NewLine));
        }

        public void EnableSendingCommands(bool enabled)
        {
            // Box and button switch together, so no command can be typed while sending is off.
            Link.RunBlocking(() => _send.Enabled = _command.Enabled = enabled);
        }

        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<TestRigCommunicationsPresenter>();
        }

        public void ReleaseResources()
        {
        }

        void IWindowView.Close()
        {
            Close();
        }

        void IWindowView.Hide()
        {
            Hide();
        }

        void IWindowView.Activate()
        {
            Activate();
        }
    }
}
