using System;
using System.Drawing;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.LicenseManager;
using EvraRen.UI.Properties;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.UI.Windows
{
    /// <summary>
    /// Asks for the password set in the system settings before the program starts. OK with the
    /// right password sets <see cref="PasswordValid"/>; a wrong one is reported and closes the form,
    /// as Cancel does.
    /// </summary>
    public class LoginForm : Form
    {
        private readonly TextBox _password;

        public LoginForm()
        {
            var label = new Label { Text = UiStrings.enterPinStr + ":", AutoSize = true, Anchor = AnchorStyles.Left };
            _password = new TextBox { UseSystemPasswordChar = true, Dock = DockStyle.Fill };
            var ok = new Button { Text = "OK", Anchor = AnchorStyles.Right };
            // Cancel closes the form through its DialogResult. OK has none, so its handler decides
            // the result.
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Right };

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 2, Padding = new Padding(8) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.Controls.Add(label, 0, 0);
            table.Controls.Add(_password, 1, 0);
            table.SetColumnSpan(_password, 2);
            table.Controls.Add(ok, 1, 1);
            table.Controls.Add(cancel, 2, 1);
            Controls.Add(table);

            // Return in the password box runs the OK check, and Escape acts as Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
            Text = RegistrationManager.Instance.CurrentMapper.ProductName;
            Icon = RegistrationManager.Instance.CurrentMapper.MainWindowIcon;
            ClientSize = new Size(320, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            ok.Click += (s, e) =>
            {
                // The hash is read on each click, so the current settings are always used.
                string hash = SettingsLocator.Instance.GetSettings<SystemSettings>().ApplicationParameters.HashedPassword;
                // Set on every attempt, so after a wrong password it reads false.
                PasswordValid = PasswordHash.ValidatePassword(_password.Text, hash);
                if (PasswordValid)
                {
                    DialogResult = DialogResult.OK;
                    return;
                }

                MessageBox.Show(this, UiStrings.invalidPassword, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A wrong password ends the form with Cancel; the user gets no second try here.
                DialogResult = DialogResult.Cancel;
            };
        }

        /// <summary>
        /// True once the entered password matched the stored hash.
        /// </summary>
        public bool PasswordValid { get; private set; }
    }
}
