using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Controls;
using Microsoft.Win32;
using SpinnakerNET;
using SpinnakerNET.GUI;



namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Interaction logic for CameraSelectionControl.xaml.
    /// </summary>
    /// 
    public partial class CameraSelectionControl : System.Windows.Controls.UserControl, IDisposable, ISettings
    {
        private bool m_isDisposed = false;
        private bool _applyingSettings = false;
        private bool _intializing = false;

        //Control that displays all the cameras.
        private CameraSelectionInternal _camSelCtrl;
        
        //Application's persistent settings object.
        private PersistentSettings _settings;

        #region Public Interface

        public event CameraSelectionWindow.DeviceDoubleClickedEventHandler OnDeviceDoubleClicked;
        public event CameraSelectionWindow.DeviceClickedEventHandler OnDeivceClicked;

        public bool DisplayAllAdapters
        {
            get { return _camSelCtrl.DisplayAllAdapters; }
            set
            {
                // Every assignment, including the one from ApplySettings, reaches the inner
                // control; only the save that follows depends on the guard flags.
                _camSelCtrl.DisplayAllAdapters = value;
                SaveSettings();
            }
        }

        #endregion
        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls are no-ops after the first.
            if (m_isDisposed)
                return;

            if (disposing)
            {
                // The inner control is created in the constructor and owned by this control, so it
                // is released here.
                _camSelCtrl.Dispose();
            }

            m_isDisposed = true;
        }

        #endregion
        /// <summary>
        /// Constructor of the WPF CameraSelection Control User Control.
        /// </summary>
        public CameraSelectionControl()
        {
            // Marks construction as in progress so any settings-changed callback raised by the
            // inner control while it is set up does not trigger a save.
            _intializing = true;

            //Load resources on first creation.
            this.InitializeComponent();

            this._camSelCtrl = new CameraSelectionInternal();
            this._camSelCtrl.OnDeviceDoubleClicked += new CameraSelectionWindow.DeviceDoubleClickedEventHandler(DeviceDoubleClicked);
            this._camSelCtrl.OnDeivceClicked += new CameraSelectionWindow.DeviceClickedEventHandler(DeivceClicked);
            // Changes made inside the inner control, such as toggling adapters from its toolbar,
            // are persisted through SaveSettings.
            this._camSelCtrl.OnSettingsChanged += new Action(CamSelCtrl_OnSettingsChanged);

            this.dock.Children.Add(this._camSelCtrl);
            // Assigned only after the inner control is created and its handlers attached;
            // SaveSettings depends on this field, which is why it is guarded by _intializing.
            this._settings = PersistentSettings.Instance;

            _intializing = false;
        }

        /// <summary>
        /// Registers an event handler that is triggered when a user clicks on the Start/Stop context menu item.
        /// </summary>
        /// <param name="handler">The user generated event handler.</param>
        public void RegisterStartStopContextMenuEvent(CameraSelectionWindow.DeviceStartStopEventHandler handler)
        {
            _camSelCtrl.RegisterStartStopContextMenuEvent(handler);
        }

        /// <summary>
        /// Registers an event handler that is triggered when a user clicks on the Configure context menu item.
        /// </summary>
        /// <param name="handler">The user generated event handler.</param>
        public void RegisterConfigureDeviceContextMenuEvent(CameraSelectionWindow.DeviceSelectedToConfigHandler handler)
        {
            _camSelCtrl.RegisterConfigureDeviceContextMenuEvent(handler);
        }

        /// <summary>
        /// Registers an event handler that is triggered when a user clicks on the Disconnect context menu item.
        /// </summary>
        /// <param name="handler">The user generated event handler.</param>
        public void RegisterDisconnectDeviceMenuEvent(CameraSelectionWindow.DeviceDisconnectEventHandler handler)
        {
            // The public Register name maps to the inner control's
            // OnDeviceDisconnectCommandExecuted registration.
            _camSelCtrl.RegisterOnDeviceDisconnectCommandExecutedEvent(handler);
        }

        public void UnregisterStartStopContextMenuEvent(CameraSelectionWindow.DeviceStartStopEventHandler handler)
        {
            _camSelCtrl.UnregisterStartStopContextMenuEvent(handler);
        }

        public void UnregisterConfigureDeviceContextMenuEvent(CameraSelectionWindow.DeviceSelectedToConfigHandler handler)
        {
            _camSelCtrl.UnregisterConfigureDeviceContextMenuEvent(handler);
        }

        public void UnregisterDisconnectDeviceMenuEvent(CameraSelectionWindow.DeviceDisconnectEventHandler handler)
        {
            // Matches the registration method above, so a handler added through it can be removed
            // here.
            _camSelCtrl.UnregisterOnDeviceDisconnectCommandExecutedEvent(handler);
        }

        /// <summary>
        /// Adds a handler that's triggered when a firmware update is starting.
        /// </summary>
        /// <param name="handler">The user generated event handler.</param>
        public void RegisterFirmwareUpdateStartingEvent(CameraSelectionWindow.DeviceFirmwareUpdateEventHandler handler)
        {
            _camSelCtrl.RegisterFirmwareUpdateStartingEvent(handler);
        }

        /// <summary>
        /// Adds a handler that's triggered when a firmware update is completed.
        /// </summary>
        /// <param name="handler">The user generated event handler.</param>
        public void RegisterFirmwareUpdateFinishedEvent(CameraSelectionWindow.DeviceFirmwareUpdateEventHandler handler)
        {
            _camSelCtrl.RegisterFirmwareUpdateFinishedEvent(handler);
        }

        /// <summary>
        /// Removes the event that occurs when a firmware update is starting.
        /// </summary>
        /// <param name="handler">The user generated event handler.</param>
        public void UnregisterFirmwareUpdateStartingEvent(CameraSelectionWindow.DeviceFirmwareUpdateEventHandler handler)
        {
            _camSelCtrl.UnregisterFirmwareUpdateStartingEvent(handler);
        }

        /// <summary>
        /// Removes the event that occurs when a firmware update is finishing.
        /// </summary>
        /// <param name="handler">The user generated event handler.</param>
        public void UnregisterFirmwareUpdateFinishedEvent(CameraSelectionWindow.DeviceFirmwareUpdateEventHandler handler)
        {
            _camSelCtrl.UnregisterFirmwareUpdateFinishedEvent(handler);
        }

        /// <summary>
        /// Adds the event to the Driver Switching Start Event.
        /// </summary>
        /// <param name="handler">The user generated event handler.</param>
        public void RegisterDriverSwitchStartingEvent(CameraSelectionWindow.DeviceDriverSwitchEventHandler handler)
        {
            _camSelCtrl.RegisterDriverSwitchStartingEvent(handler);
        }

        /// <summary>
        /// Adds the event to the Driver Switching Finished Event.
        /// </summary>
        /// <param name="handler">The user generated event handler.</param>
        public void RegisterDriverSwitchFinishedEvent(CameraSelectionWindow.DeviceDriverSwitchEventHandler handler)
        {
            _camSelCtrl.RegisterDriverSwitchFinishedEvent(handler);
        }

        /// <summary>
        /// Remove the event that occurs when the driver switch is starting.
        /// </summary>
        /// <param name="handler">The user generated event handler.</param>
        public void UnregisterDriverSwitchStartingEvent(CameraSelectionWindow.DeviceDriverSwitchEventHandler handler)
        {
            _camSelCtrl.UnregisterDriverSwitchStartingEvent(handler);
        }

        /// <summary>
        /// Remove the event that occurs when the driver switch finishes.
        /// </summary>
        /// <param name="handler">The user generated event handler.</param>
        public void UnregisterDriverSwitchFinishedEvent(CameraSelectionWindow.DeviceDriverSwitchEventHandler handler)
        {
            _camSelCtrl.UnregisterDriverSwitchFinishedEvent(handler);
        }

        /// <summary>
        /// A handler that gets triggered when a device gets clicked.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="args">The event arguments.</param>
        private void DeivceClicked(object sender, CameraSelectionWindow.DeviceEventArgs args)
        {
            //If the event has listeners.
            if (OnDeivceClicked != null)
            {
                // A new args object is raised with this control as sender, so listeners see the
                // public control rather than the inner one; only Camera, Interface and IsCamera
                // are carried over.
                CameraSelectionWindow.DeviceEventArgs e = new CameraSelectionWindow.DeviceEventArgs();
                e.Camera = args.Camera;
                e.Interface = args.Interface;
                e.IsCamera = args.IsCamera;
                OnDeivceClicked(this, e);
            }

        }

        /// <summary>
        /// A handler that gets triggered when a device gets double-clicked.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="args">The event arguments.</param>
        private void DeviceDoubleClicked(object sender, CameraSelectionWindow.DeviceEventArgs args)
        {
            //If the event has listeners.
            if (OnDeviceDoubleClicked != null)
            {
                // Same forwarding as the single-click handler: a new args object holding the three
                // device fields, raised with this control as sender.
                CameraSelectionWindow.DeviceEventArgs e = new CameraSelectionWindow.DeviceEventArgs();
                e.Camera = args.Camera;
                e.Interface = args.Interface;
                e.IsCamera = args.IsCamera;
                OnDeviceDoubleClicked(this, e);
            }
        }

        /// <summary>
        /// Refreshes the Camera List.
        /// </summary>
        public void Refresh()
        {
            // Checks the inner control for null here, unlike the other members, which call it
            // without a check.
            if(_camSelCtrl != null)
            {
                // Passes false to RefreshCameraList.
                _camSelCtrl.RefreshCameraList(false);
            }
        }

        /// <summary>
        /// Ability to hide the Toolbar of the control.
        /// </summary>
        public void HideToolbar()
        {
            _camSelCtrl.SetToolBarVisibility(false);
        }

        /// <summary>
        /// Ability to show the Toolbar of the control.
        /// </summary>
        public void ShowToolbar()
        {
            _camSelCtrl.SetToolBarVisibility(true);
        }

        /// <summary>
        /// Checks whether update firmware is in progress.
        /// </summary>
        /// <returns></returns>
        public bool IsFirmwareUpdateInProgress()
        {
            return _camSelCtrl.IsFirmwareUpdateInProgress;
        }

        internal string GetDebugTimingInformation()
        {
            return _camSelCtrl.GetDebugTimingInformation();
        }

        #region ISettings Implementation

        /// <summary>
        /// Tells the control to apply the settings found in the shared persistent
        /// settings object.
        /// </summary>
        public void ApplySettings(PersistentSettings settings)
        {
            try
            {
                // Set before assigning DisplayAllAdapters, because its setter calls SaveSettings;
                // the flag turns that save into a no-op while values are being applied.
                _applyingSettings = true;
                DisplayAllAdapters = settings.CameraSelectionControlPersistentSettings.ShowAllAdapters;
            } 
            catch(Exception e)
            {
                // A failure is reported to the user and swallowed, so the host's call to
                // ApplySettings never throws from here.
                System.Windows.Forms.MessageBox.Show(e.Message, "Problem Applying Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                // Cleared in finally so a failure while applying does not leave SaveSettings
                // disabled for the rest of the control's life.
                _applyingSettings = false;
            }
        }

        /// <summary>
        /// Tells the control to fetch the settings it maintains and store them in the shared
        /// persistent settings object.
        /// </summary>
        public void FetchSettings(PersistentSettings settings)
        {
            try
            {
                settings.CameraSelectionControlPersistentSettings.ShowAllAdapters = DisplayAllAdapters;
            }
            catch(Exception e)
            {
                // Fetch failures are shown and swallowed as well, so SaveSettings still goes on to
                // save whatever the settings object holds.
                System.Windows.Forms.MessageBox.Show(e.Message, "Problem Fetching Settings", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Reloads, updates and rewrites the persistent settings; does nothing while initializing
        /// or applying settings.
        /// </summary>
        public void SaveSettings()
        {
            // Skips saving while the constructor runs or while ApplySettings is pushing stored
            // values in; otherwise applying a setting would write it straight back, and during
            // construction _settings is still unassigned.
            if (_intializing || _applyingSettings)
                return;

            // Reloads the stored settings before fetching and saving, so only this control's value
            // is overwritten and values other code saved in the meantime are kept.
            _settings.LoadPersistentSettings();

            FetchSettings(_settings);

            _settings.SavePersistentSettings();
        }

        #endregion
        
        /// <summary>
        /// Forwards the inner control's settings change to SaveSettings, which applies the same
        /// initializing and applying guards.
        /// </summary>
        private void CamSelCtrl_OnSettingsChanged()
        {
            SaveSettings();
        }
    }
}
