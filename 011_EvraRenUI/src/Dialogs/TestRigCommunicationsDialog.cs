using System;
using System.Drawing;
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
            _log = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            _command = new TextBox { Dock = DockStyle.Fill };
            _send = new Button { Text = "Send", Anchor = AnchorStyles.Right, Enabled = false };

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 2, Padding = new Padding(6) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.Controls.Add(_log, 0, 0);
            table.SetColumnSpan(_log, 2);
            table.Controls.Add(_command, 0, 1);
            table.Controls.Add(_send, 1, 1);
            Controls.Add(table);

            AcceptButton = _send;
            Text = "Test rig communication";
            ClientSize = new Size(480, 320);
            StartPosition = FormStartPosition.CenterParent;

            _send.Click += (s, e) => Link.RunEventHandler(() =>
            {
                Presenter.Value.SendCmd(_command.Text);
                _command.Clear();
            });
        }

        public void LogInput(string msg)
        {
            Link.RunBlocking(() => _log.AppendText(msg + Environment.NewLine));
        }

        public void EnableSendingCommands(bool enabled)
        {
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
