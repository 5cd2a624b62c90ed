/*
 * Hosts a camera selection control in a window and relays the control's single-click and
 * double-click notifications to this window's own events, with the window as sender. Context-menu,
 * firmware-update and driver-switch handlers are not stored here: the register and unregister
 * methods hand them straight to the control. ShowModal is the main entry point. It clears the last
 * selection, shows the window as a dialog, and returns the device that DeviceDoubleClicked stored.
 * DeviceDoubleClicked may also hide the window, which ends the dialog. Disposing the window
 * disposes the control once.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SpinnakerNET.GUI
{
    public partial class CameraSelectionWindow : Window, IDisposable
    {
        /// <summary>
        /// Carries one selected device. The click handlers below copy all three properties into a
        /// new instance rather than passing on the control's own object.
        /// </summary>
        public class DeviceEventArgs : EventArgs
        {
            public bool IsCamera { get; set; }
            public IManagedCamera Camera { get; set; }
            public IManagedInterface Interface { get; set; }
        }

        /// <summary>
        /// Only declared in this file. Instances reach handlers that are registered on the control
        /// through this window.
        /// </summary>
        public class FirmwareUpdateEventArgs : EventArgs
        {
            public bool IsStarting { get; set; }
            public bool IsFinished { get; set; }
            public IManagedCamera Camera { get; set; }
            public bool IsSuccessful { get; set; }
            public string ErrorMessage { get; set; }
        }

        /// <summary>
        /// Also only declared here. It is filled by the control for handlers registered through the
        /// driver-switch methods below.
        /// </summary>
        public class DriverSwitchEventArgs : EventArgs
        {
            public bool IsStarting { get; set; }
            public bool IsFinished { get; set; }
            public IManagedCamera Camera { get; set; }
            public string DriverName { get; set; }
            public string DriverProvider { get; set; }
            public DateTime DriverDate { get; set; }
            public string DriverVersion { get; set; }
            public string ErrorMessage { get; set; }
        }

        /// <summary>
        /// Every delegate here has the (sender, args) shape. The firmware and driver delegates take
        /// the richer argument types.
        /// </summary>
        public delegate void DeviceSelectedToConfigHandler(object sender, DeviceEventArgs args);
        public delegate void DeviceDoubleClickedEventHandler(object sender, DeviceEventArgs args);
        public delegate void DeviceStartStopEventHandler(object sender, DeviceEventArgs args);
        public delegate void DeviceFirmwareUpdateEventHandler(object sender, FirmwareUpdateEventArgs args);
        public delegate void DeviceDisconnectEventHandler(object sender, DeviceEventArgs args);
        public delegate void DeviceDriverSwitchEventHandler(object sender, DriverSwitchEventArgs args);
        public delegate void DeviceClickedEventHandler(object sender, DeviceEventArgs args);

        private GUI.WPFControls.CameraSelectionControl _camSelCtrl;
        /// <summary>
        /// Holds the last double-clicked device. ShowModal resets it to null, so a null result
        /// after the dialog means the window was closed without a double-click.
        /// </summary>
        private DeviceEventArgs _clickedEventArgs = null;
        public event DeviceDoubleClickedEventHandler OnDeviceDoubleClicked;
        public event DeviceClickedEventHandler OnDeivceClicked;
        /// <summary>
        /// When false, a double-click hides the window and so ends ShowModal. Each call to
        /// ShowModal sets it.
        /// </summary>
        private bool _keepWindowOpenAfterDoubleClickEvent = false;
        /// <summary>
        /// Guards Dispose so the control is disposed at most once.
        /// </summary>
        private bool m_isDisposed = false;

        public CameraSelectionWindow()
        {
            InitializeComponent();
            _camSelCtrl = new GUI.WPFControls.CameraSelectionControl();
            // These subscriptions route the control's clicks through the private handlers, which
            // rewrap the data with this window as sender.
            _camSelCtrl.OnDeviceDoubleClicked += this.DeviceDoubleClicked;
            _camSelCtrl.OnDeivceClicked += this.DeivceClicked;
            DockPanel dpanel = new DockPanel();
            // LastChildFill makes the single control take the whole client area of the panel.
            dpanel.LastChildFill = true;
            dpanel.Children.Add(_camSelCtrl);
            // A Window holds one content object, so the panel becomes that content.
            AddChild(dpanel);
            Title = "Camera Selection Window";
        }

        ~CameraSelectionWindow()
        {
            // Passing false skips the control, which is itself a managed object the collector may
            // already have finalized.
            Dispose(false);
            _camSelCtrl = null;
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running again after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls return here, so Dispose may be called more than once.
            if (m_isDisposed)
                return;

            if (disposing)
            {
                _camSelCtrl.Dispose();
            }
            m_isDisposed = true;
        }

        /// <summary>
        /// This register method and those below keep no state of their own. Each forwards the
        /// handler to the control.
        /// </summary>
        public void RegisterStartStopContextMenuEvent(DeviceStartStopEventHandler handler)
        {
            _camSelCtrl.RegisterStartStopContextMenuEvent(handler);
        }

        public void RegisterConfigureDeviceContextMenuEvent(DeviceSelectedToConfigHandler handler)
        {
            _camSelCtrl.RegisterConfigureDeviceContextMenuEvent(handler);
        }

        public void RegisterDisconnectDeviceMenuEvent(DeviceDisconnectEventHandler handler)
        {
            _camSelCtrl.RegisterDisconnectDeviceMenuEvent(handler);
        }

        public void UnregisterStartStopContextMenuEvent(DeviceStartStopEventHandler handler)
        {
            _camSelCtrl.UnregisterStartStopContextMenuEvent(handler);
        }

        public void UnregisterConfigureDeviceContextMenuEvent(DeviceSelectedToConfigHandler handler)
        {
            _camSelCtrl.UnregisterConfigureDeviceContextMenuEvent(handler);
        }

        public void RegisterFirmwareUpdateStartingEvent(DeviceFirmwareUpdateEventHandler handler)
        {
            _camSelCtrl.RegisterFirmwareUpdateStartingEvent(handler);
        }

        public void RegisterFirmwareUpdateFinishedEvent(DeviceFirmwareUpdateEventHandler handler)
        {
            _camSelCtrl.RegisterFirmwareUpdateFinishedEvent(handler);
        }

        public void RegisterDriverSwitchStartingEvent(DeviceDriverSwitchEventHandler handler)
        {
            _camSelCtrl.RegisterDriverSwitchStartingEvent(handler);
        }

        public void RegisterDriverSwitchFinishedEvent(DeviceDriverSwitchEventHandler handler)
        {
            _camSelCtrl.RegisterDriverSwitchFinishedEvent(handler);
        }

        public void UnregisterFirmwareUpdateStartingEvent(DeviceFirmwareUpdateEventHandler handler)
        {
            _camSelCtrl.UnregisterFirmwareUpdateStartingEvent(handler);
        }

        public void UnregisterFirmwareUpdateFinishedEvent(DeviceFirmwareUpdateEventHandler handler)
        {
            _camSelCtrl.UnregisterFirmwareUpdateFinishedEvent(handler);
        }

        public void UnregisterDriverSwitchStartingEvent(DeviceDriverSwitchEventHandler handler)
        {
            _camSelCtrl.UnregisterDriverSwitchStartingEvent(handler);
        }

        public void UnregisterDriverSwitchFinishedEvent(DeviceDriverSwitchEventHandler handler)
        {
            _camSelCtrl.UnregisterDriverSwitchFinishedEvent(handler);
        }

        public void UnregisterDisconnectDeviceMenuEvent(DeviceDisconnectEventHandler handler)
        {
            _camSelCtrl.UnregisterDisconnectDeviceMenuEvent(handler);
        }

        public void SetTitle(string title)
        {
            this.Title = title;
        }

        public string GetTitle()
        {
            return this.Title;
        }

        private void DeivceClicked(object sender, DeviceEventArgs args)
        {
            // The copy is built only when there is a subscriber. With none, a click does nothing
            // here.
            if (OnDeivceClicked != null)
            {
                DeviceEventArgs deviceEventArgs = new DeviceEventArgs();
                deviceEventArgs.Camera = args.Camera;
                deviceEventArgs.Interface = args.Interface;
                deviceEventArgs.IsCamera = args.IsCamera;
                OnDeivceClicked(this, deviceEventArgs);
            }
        }

        private void DeviceDoubleClicked(object sender, DeviceEventArgs args)
        {
            DeviceEventArgs deviceEventArgs = new DeviceEventArgs();
            deviceEventArgs.Camera = args.Camera;
            deviceEventArgs.Interface = args.Interface;
            deviceEventArgs.IsCamera = args.IsCamera;

            // Stored before the event is raised, so the selection is kept even when nobody
            // subscribes.
            _clickedEventArgs = deviceEventArgs;

            if (OnDeviceDoubleClicked != null)
            {
                OnDeviceDoubleClicked(this, deviceEventArgs);
            }

            // Hiding the dialog lets ShowDialog in ShowModal return the stored args. With
            // KeepWindowAlive true, several double-clicks can happen, and the last one is returned
            // once the window is closed.
            if (_keepWindowOpenAfterDoubleClickEvent == false)
            {
                Hide();
            }
        }

        public DeviceEventArgs ShowModal(bool KeepWindowAlive)
        {
            // Clearing first keeps a selection from an earlier showing out of this call's result.
            _clickedEventArgs = null;
            _keepWindowOpenAfterDoubleClickEvent = KeepWindowAlive;
            // Blocks until the window is hidden or closed.
            this.ShowDialog();
            return _clickedEventArgs;
        }

        public void Refresh()
        {
            // _camSelCtrl is null only after the finalizer has run.
            if (_camSelCtrl != null)
            {
                _camSelCtrl.Refresh();
            }
        }
    }
}
