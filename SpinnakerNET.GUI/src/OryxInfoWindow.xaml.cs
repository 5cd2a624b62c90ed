/*
 * A window that exposes DoNotShowOryxInfo as a dependency property, with itself as the data
 * context for bindings. The property is the inverse of the persisted ShowOryxInfo setting.
 * ApplySettings copies the stored value in and FetchSettings copies it back. The close command
 * saves the settings before closing the window.
 */
using SpinnakerNET.GUI.WPFControls;
using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Navigation;

namespace SpinnakerNET.GUI
{
    /// <summary>
    /// Interaction logic for OryxInfoWindow.xaml
    /// </summary>
    internal partial class OryxInfoWindow : Window
    {
        PersistentSettings _settings = null;
        /// <summary>
        /// While either of these flags is set, SaveSettings does nothing: _applyingSettings while
        /// stored values are pushed in, _intializing while InitializeComponent runs.
        /// </summary>
        bool _applyingSettings = false;
        bool _intializing = false;
        public static readonly DependencyProperty DoNotShowOryxInfoProperty = DependencyProperty.Register("DoNotShowOryxInfo", typeof(bool), typeof(OryxInfoWindow), new PropertyMetadata(false));
        public bool DoNotShowOryxInfo { get { return (bool)GetValue(DoNotShowOryxInfoProperty); } set { SetValue(DoNotShowOryxInfoProperty, value); } } // Do Not Show; This confusing name is required for proper binding

        public OryxInfoWindow()
        {
            _intializing = true;
            this.InitializeComponent();

            this.DataContext = this;

            _settings = PersistentSettings.Instance;

            _intializing = false;
        }

        private void CloseCommandHandler(object sender, System.Windows.RoutedEventArgs e)
        {
            SaveSettings();
            this.Close();
        }
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Starts a process for the link's absolute URI and marks the event handled.
            System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        public void ApplySettings(PersistentSettings settings)
        {
            try
            {
                _applyingSettings = true;
                // Inverted mapping: a stored ShowOryxInfo of true clears DoNotShowOryxInfo. Errors
                // appear in a warning box, and the flag is reset in finally either way.
                DoNotShowOryxInfo = !settings.CameraSelectionControlPersistentSettings.ShowOryxInfo;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Problem Applying Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                _applyingSettings = false;
            }
        }

        public void FetchSettings(PersistentSettings settings)
        {
            try
            {
                settings.CameraSelectionControlPersistentSettings.ShowOryxInfo = !DoNotShowOryxInfo;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Problem Fetching Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        //save settings when window is closing; but not initializing the window
        public void SaveSettings()
        {
            if (_intializing || _applyingSettings)
            {
                return;
            }
            //save settings
            _settings.LoadPersistentSettings();
            FetchSettings(_settings);
            _settings.SavePersistentSettings();
        }
    }
}
