using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.LicenseManager;
using EvraRen.UI.Controls;

namespace EvraRen.UI.Base.Dialogs {
    /// <summary>
    /// Asks which camera vendor libraries the program loads. It lists the libraries the licence
    /// allows (regular cameras with live cameras, high-speed ones with high-speed cameras), each
    /// checked as ActiveCameraDevices has it; OK writes the choice back and switches off every
    /// library the licence does not allow.
    /// </summary>
    public class CameraLibrarySelectionDialog : Form {
        private readonly SystemSettings _systemSettings;
        private readonly CheckedListBox _libraries = new CheckedListBox { CheckOnClick = true, Dock = DockStyle.Fill, IntegralHeight = false };
        /// <summary>
        /// Same order as the checked list's items; ApplySelection matches them by index.
        /// </summary>
        private readonly List<PropertyDescriptor> _listed = new List<PropertyDescriptor>();
        /// <summary>
        /// Libraries the licence does not allow; OK switches them off.
        /// </summary>
        private readonly List<PropertyDescriptor> _notAllowed = new List<PropertyDescriptor>();

        public CameraLibrarySelectionDialog(RegistrationManager registrationManager, SystemSettings systemSettings) {
            _systemSettings = systemSettings;
            Text = registrationManager.CurrentMapper.ProductName;
            Icon = registrationManager.CurrentMapper.MainWindowIcon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 330);

            var prompt = new Label { Text = "Select the camera libraries to load:", Dock = DockStyle.Top, Height = 28, TextAlign = ContentAlignment.MiddleLeft };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(_libraries);
            Controls.Add(prompt);
            Controls.Add(buttons);

            // The high-speed libraries are those whose flags the high-speed group switch turns on.
            HashSet<string> highSpeed = LibrariesOfGroup(devices => devices.EnableHighspeedCameras(true));
            ActiveCameraDevices active = systemSettings.ActiveCameraDevices;
            // Every bool property of ActiveCameraDevices counts as one library.
            foreach (PropertyDescriptor library in TypeDescriptor.GetProperties(active).Cast<PropertyDescriptor>().Where(item => item.PropertyType == typeof(bool))) {
                bool allowed = highSpeed.Contains(library.Name)
                                   ? registrationManager.AreHighSpeedCamerasEnabled
                                   : registrationManager.AreLiveCamerasAvailable;
                if (!allowed) {
                    _notAllowed.Add(library);
                    continue;
                }
                _listed.Add(library);
                // Each item starts checked as the library is set now.
                _libraries.Items.Add(library.DisplayName, (bool)library.GetValue(active));
            }

            // OK closes through its DialogResult after this handler has written the choice; Cancel
            // writes nothing.
            ok.Click += (s, e) => ApplySelection();
            WindowLayoutEngine.PlaceWindowToCenter(this);
        }

        /// <summary>
        /// The libraries a group switch of ActiveCameraDevices turns on, by property name.
        /// </summary>
        private static HashSet<string> LibrariesOfGroup(Action<ActiveCameraDevices> enableGroup) {
            // A fresh instance with no cameras. Any flag that is already true in it also counts as
            // part of the group.
            var devices = new ActiveCameraDevices(new DeviceCameraIdAndType[0]);
            enableGroup(devices);
            return new HashSet<string>(TypeDescriptor.GetProperties(devices).Cast<PropertyDescriptor>()
                .Where(item => item.PropertyType == typeof(bool) && (bool)item.GetValue(devices))
                .Select(item => item.Name));
        }

        private void ApplySelection() {
            ActiveCameraDevices active = _systemSettings.ActiveCameraDevices;
            // Index i of the list box is the library at _listed[i].
            for (int i = 0; i < _listed.Count; i++)
                _listed[i].SetValue(active, _libraries.GetItemChecked(i));
            foreach (PropertyDescriptor library in _notAllowed)
                library.SetValue(active, false);
        }
    }
}
