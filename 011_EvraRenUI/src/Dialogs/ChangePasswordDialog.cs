using System.Drawing;
using System.Windows.Forms;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.UI.Properties;
using EvraRen.Utilities;

namespace EvraRen.UI.Dialogs
{
    /// <summary>
    /// Asks for the new password twice. OK with two equal, non-empty entries closes it; its modal
    /// data is then the new password, hashed.
    /// </summary>
    public class ChangePasswordDialog : Form, IChangePasswordView
    {
        private readonly TextBox _password;
        private readonly TextBox _repeated;
        private readonly Label _error;

        public ChangePasswordDialog()
        {
            _password = new TextBox { UseSystemPasswordChar = true, Dock = DockStyle.Fill };
            _repeated = new TextBox { UseSystemPasswordChar = true, Dock = DockStyle.Fill };
            _error = new Label { AutoSize = true, ForeColor = Color.Red };
            var ok = new Button { Text = "OK", Anchor = AnchorStyles.Right };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right };

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 4, Padding = new Padding(8) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.Controls.Add(new Label { Text = "New password", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            table.Controls.Add(_password, 1, 0);
            table.SetColumnSpan(_password, 2);
            table.Controls.Add(new Label { Text = "Repeat", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            table.Controls.Add(_repeated, 1, 1);
            table.SetColumnSpan(_repeated, 2);
            table.Controls.Add(_error, 0, 2);
            table.SetColumnSpan(_error, 3);
            table.Controls.Add(ok, 1, 3);
            table.Controls.Add(cancel, 2, 3);
            Controls.Add(table);

            AcceptButton = ok;
            CancelButton = cancel;
            Text = "Change password";
            ClientSize = new Size(340, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            ok.Click += (s, e) =>
            {
                if (_password.Text.Length == 0)
                {
                    _error.Text = UiStrings.passwordEmpty;
                    return;
                }
                if (_password.Text != _repeated.Text)
                {
                    _error.Text = UiStrings.passwordDoesNotMatch;
                    return;
                }
                ModalData = PasswordHash.CreateHash(_password.Text);
                DialogResult = DialogResult.OK;
            };
        }

        public string ModalData { get; set; }

        public EnhancedDialogResult ShowModal()
        {
            return (EnhancedDialogResult)ShowDialog();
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
