using System.ComponentModel;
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
            var resources = new ComponentResourceManager(typeof(ChangePasswordDialog));
            _password = new TextBox { UseSystemPasswordChar = true };
            resources.ApplyResources(_password, "_password");
            _repeated = new TextBox { UseSystemPasswordChar = true };
            resources.ApplyResources(_repeated, "_repeated");
            _error = new Label { ForeColor = Color.Red };
            resources.ApplyResources(_error, "_error");
            var passwordLbl = new Label();
            resources.ApplyResources(passwordLbl, "_passwordLbl");
            var repeatedLbl = new Label();
            resources.ApplyResources(repeatedLbl, "_repeatedLbl");
            var ok = new Button();
            resources.ApplyResources(ok, "_okBtn");
            var cancel = new Button { DialogResult = DialogResult.Cancel };
            resources.ApplyResources(cancel, "_cancelBtn");

            var table = new TableLayoutPanel { ColumnCount = 3, RowCount = 4 };
            resources.ApplyResources(table, "tableLayoutPanel1");
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.Controls.Add(passwordLbl, 0, 0);
            table.Controls.Add(_password, 1, 0);
            table.SetColumnSpan(_password, 2);
            table.Controls.Add(repeatedLbl, 0, 1);
            table.Controls.Add(_repeated, 1, 1);
            table.SetColumnSpan(_repeated, 2);
            // The error label spans all three columns of its row.
            table.Controls.Add(_error, 0, 2);
            table.SetColumnSpan(_error, 3);
            table.Controls.Add(ok, 1, 3);
            table.Controls.Add(cancel, 2, 3);
            Controls.Add(table);

            AcceptButton = ok;
            CancelButton = cancel;
            resources.ApplyResources(this, "$this");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;

            ok.Click += (s, e) =>
            {
                // Checked first, so two empty entries report emptiness, not a mismatch.
                if (_password.Text.Length == 0)
                {
                    _error.Text = UiStrings.passwordEmpty;
                    return;
                }
                // Compares with case sensitivity, character by character.
                if (_password.Text != _repeated.Text)
                {
                    _error.Text = UiStrings.passwordDoesNotMatch;
                    return;
                }
                // Only the hash becomes the modal data.
                ModalData = PasswordHash.CreateHash(_password.Text);
                // The OK button has no DialogResult, so the dialog stays open until both checks
                // pass.
                DialogResult = DialogResult.OK;
            };
        }

        /// <summary>
        /// Null until OK has succeeded; Cancel leaves it unchanged.
        /// </summary>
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
