/*
 * Shows the interfaces and cameras found by a ManagedSystem as a sortable tree grid, and runs the
 * actions a user picks for the selected row: start/stop, disconnect, configure, IP and driver
 * configuration, force IP and firmware update. Discovery runs on a BackgroundWorker that builds a
 * new DeviceRecord tree under _root and passes each interface record back through ProgressChanged
 * into _adapterList; worker_RunWorkerCompleted then binds the sorted children or builds a status
 * message. Device arrival and removal callbacks, the 1200 ms polling timer, force IP and
 * firmware-update completion all lead back to RefreshCameraList, which starts the worker only when
 * it is idle. _refreshRequired holds a deferred refresh, and _skipUpdate pauses polling while a
 * scan runs. Host windows learn about user actions only through handlers they register, and
 * several actions are offered only when such a handler exists.
 */
using System;
using System.Threading;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Documents;
using System.Linq;
using System.Windows.Forms.Integration;
using System.Net;
using System.Windows.Input;
using SpinnakerNET;
using SpinnakerNET.GenApi;
using SpinSwitchLibrary;
using System.Windows.Controls.Primitives;
using System.Reflection;
using System.Windows.Threading;
using System.Linq.Expressions;
using Microsoft.Win32;
using System.Management;
using System.Text;
using log4net;
using log4net.Config;
using System.Runtime.InteropServices;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridColumn = System.Windows.Controls.DataGridColumn;
using DataGridRow = System.Windows.Controls.DataGridRow;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using Timer = System.Windows.Forms.Timer;
using System.Runtime.ExceptionServices;
using log4net.Core;
using System.Diagnostics;
using System.IO;
using Visibility = System.Windows.Visibility;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Interaction logic for CameraSelectionInternalControl.xaml
    /// </summary>
    internal partial class CameraSelectionInternal : UserControl, System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Logger shared by every method in the class; the static Notice helper writes through it
        /// at log4net's Notice level.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger(typeof(CameraSelectionControl));

        #region data member

        private const string U3V_PID = "vid_1e10";

        /// <summary>
        /// SDK system object. It is created in the constructor, handed to each discovery worker as
        /// its argument, and disposed and set to null at shutdown, after the cameras.
        /// </summary>
        private ManagedSystem _system;
        /// <summary>
        /// Root of the device tree, replaced by a new record on every worker_DoWork pass. Interface
        /// records are created under it and device records under those; the completion handler and
        /// the sort handlers read its children.
        /// </summary>
        private DeviceRecord _root;
        /// <summary>
        /// Status text block that is swapped into rootContainer while a scan runs or when nothing
        /// is found; its inlines hold the clickable links of the empty-list message.
        /// </summary>
        private TextBlock _message;
        /// <summary>
        /// Receives device arrival and removal callbacks from each interface it is registered on in
        /// the constructor.
        /// </summary>
        private InterfaceEventListener _eventListener;
        /// <summary>
        /// When true, interfaces without cameras still get a row; worker_DoWork reads it once for
        /// every interface it visits.
        /// </summary>
        private bool _displayAllAdapters = false;
        /// <summary>
        /// Set by worker_DoWork when any interface gets a record or any third-party USB device is
        /// found; it decides whether the completion handler shows the tree or the empty-list
        /// message.
        /// </summary>
        private bool _camerasDetected = false;
        /// <summary>
        /// Number of interfaces returned by the system in the last scan, shown in the empty-list
        /// message.
        /// </summary>
        private int _interfaceCount = 0;
        /// <summary>
        /// Maps a record to the row color it had before ApplyNewRowColors repainted it, so that
        /// sortNone_Click can restore that color.
        /// </summary>
        private Dictionary<DeviceRecord, string> _colorDictionary;
        /// <summary>
        /// Interface records received on the UI thread from worker progress reports. It is cleared
        /// at the start of each refresh and used to add a placeholder under interfaces that have no
        /// children.
        /// </summary>
        private List<DeviceRecord> _adapterList = new List<DeviceRecord>();
        /// <summary>
        /// Records of the discovered cameras plus placeholder rows. The timer polls these for
        /// streaming state, SelectDeviceBySerialNumber searches them, and shutdown disposes their
        /// camera objects.
        /// </summary>
        private List<DeviceRecord> _cameraList = new List<DeviceRecord>();
        /// <summary>
        /// Deferred LINQ query bound to the grid; each enumeration runs the sort again against the
        /// records as they are at that moment.
        /// </summary>
        private IOrderedEnumerable<DeviceRecord> _sortedChildren;
        /// <summary>
        /// Progress control shown while a firmware update or force IP runs; a new instance is
        /// created for each such action.
        /// </summary>
        private CircularProgressBar _circularProgressBar;
        /// <summary>
        /// Host network adapters, fetched the first time an adapter IP configuration is opened and
        /// reused afterwards.
        /// </summary>
        private NetworkInterface[] _adapters;
        /// <summary>
        /// Runs the firmware update on a thread-pool thread and raises progress, message and
        /// completion callbacks that the handlers below queue onto the UI thread.
        /// </summary>
        private FirmwareUpdateHelper _helper;
        /// <summary>
        /// Result text of the last firmware update, shown above the reboot countdown during the
        /// refresh that follows it.
        /// </summary>
        private string _firmwareUpdateMessage;
        /// <summary>
        /// USB driver control, created again by every RefreshCameraList before the worker starts,
        /// so that worker_DoWork can use it for the third-party USB scan.
        /// </summary>
        private DeviceDriverControl _devDriverControl;
        /// <summary>
        /// Discovery worker. Its DoWork runs on a background thread, while ProgressChanged and
        /// RunWorkerCompleted run on the UI thread that started it.
        /// </summary>
        private BackgroundWorker _worker;
        /// <summary>
        /// Polling timer that runs deferred refreshes and keeps the streaming flags of the records
        /// in step with the cameras.
        /// </summary>
        private Timer _timer;
        /// <summary>
        /// True from the start of a firmware update until the refresh after it has counted down the
        /// reboot wait. While set, arrival and removal events do not rescan and worker_DoWork waits
        /// before scanning.
        /// </summary>
        private bool _updateInProgress = false;
        /// <summary>
        /// Double-click guard: while true, the CurrentSelectedItem setter ignores every assignment.
        /// </summary>
        private bool _skipNextSingleClick = false;
        /// <summary>
        /// Backing field of CurrentSelectedItem; the command can-execute checks read it, not the
        /// tree selection.
        /// </summary>
        private DeviceRecord _currentSelectedItem;
        /// <summary>
        /// Record of the device being updated, used by the completion handler to clear IsUpdating
        /// and to report its camera.
        /// </summary>
        private DeviceRecord _deviceSelectedForUpdate;
        /// <summary>
        /// Clears the double-click guard on its tick, 300 ms after being started.
        /// </summary>
        private Timer _skipNextSingleClickTimer;
        /// <summary>
        /// Start time of the current discovery, used for the total time in the timing log.
        /// </summary>
        private DateTime _startRefreshTimeStamp;
        /// <summary>
        /// Filter-driver state sampled at the start of each scan and copied into GigE interface and
        /// camera records.
        /// </summary>
        private bool _isFilterDriverInstalled;
        /// <summary>
        /// Every interface the system returned in the last scan, including ones that got no row.
        /// </summary>
        private List<IManagedInterface> _interfaceList;
        /// <summary>
        /// True while a refresh is running; timer_Tick returns at once while it is set.
        /// </summary>
        private bool _skipUpdate = false;
        /// <summary>
        /// Timing log of the last discovery, returned by GetDebugTimingInformation and cleared at
        /// the start of each worker pass.
        /// </summary>
        StringBuilder timeProfileingResult = new StringBuilder();
        private bool m_isDisposed = false;
        /// <summary>
        /// Number of incompatible devices counted during the last scan; above zero, it adds a line
        /// to the empty-list message.
        /// </summary>
        int totalNumberofIncompatibleDevices = 0;
        /// <summary>
        /// Device ID recorded by the adapter force-IP action; the next scan repeats until a camera
        /// with this ID shows up.
        /// </summary>
        private string _deviceIDToSearch;
        /// <summary>
        /// Requests the repeating search in worker_DoWork; the worker clears it when the search
        /// loop ends.
        /// </summary>
        private bool _searchForCameraUponRefresh = false;
        /// <summary>
        /// Set when an arrival or removal arrives during a scan; timer_Tick then runs the refresh
        /// once the worker is idle.
        /// </summary>
        private bool _refreshRequired = false;
        /// <summary>
        /// Events raised to host windows. Hosts attach through the Register and Unregister methods,
        /// and several can-execute checks treat a missing handler as the action not being
        /// available.
        /// </summary>
        private event CameraSelectionWindow.DeviceStartStopEventHandler OnDeviceStartStop;
        private event CameraSelectionWindow.DeviceDisconnectEventHandler OnDeviceDisconnectCommandExecuted;
        private event CameraSelectionWindow.DeviceSelectedToConfigHandler OnDeivceSelectedToConfig;
        private event CameraSelectionWindow.DeviceFirmwareUpdateEventHandler OnDeviceFirmwareUpdateStarting;
        private event CameraSelectionWindow.DeviceFirmwareUpdateEventHandler OnDeviceFirmwareUpdateFinished;
        private event CameraSelectionWindow.DeviceDriverSwitchEventHandler OnDeviceDriverSwitchStarting;
        private event CameraSelectionWindow.DeviceDriverSwitchEventHandler OnDeviceDriverSwitchFinished;
        /// <summary>
        /// Set when the model name check below matches during a scan; reset at the start of every
        /// interface.
        /// </summary>
        private bool _oryxDetected = false;
        /// <summary>
        /// Shared persistent settings; the scan reads from it whether the information window may be
        /// shown.
        /// </summary>
        private PersistentSettings _settings = PersistentSettings.Instance;
        /// <summary>
        /// Raised after DisplayAllAdapters changes, once the rescan has been requested.
        /// </summary>
        public event Action OnSettingsChanged;

        /// <summary>
        /// Stop Command
        /// </summary>
        public System.Windows.Input.ICommand StopCommand
        {
            // Each read builds a new RelayCommand around the same pair of methods, so every
            // instance works on the live selection rather than on state held by the command.
            get
            {
                return new RelayCommand(
                    () => StopCommandExecute(),
                    () => StopCommandCanExecute());
            }
        }

        /// <summary>
        /// Switch Driver Command
        /// </summary>
        public System.Windows.Input.ICommand SwitchDriverCommand
        {
            // New RelayCommand on every read, wired to the driver switch handlers below.
            get
            {
                return new RelayCommand(
                    () => SwitchDriverCommandExecute(),
                    () => SwitchDriverCommandCanExecute());
            }
        }

        /// <summary>
        /// Firmware Update Command
        /// </summary>
        public System.Windows.Input.ICommand UpdateFirmwareCommand
        {
            // New RelayCommand on every read, wired to the firmware update handlers below.
            get
            {
                return new RelayCommand(
                    () => UpdateFirmwareCommandExecute(),
                    () => UpdateFirmwareCommandCanExecute());
            }
        }

        /// <summary>
        /// GigE Configuration Dialog Command
        /// </summary>
        public System.Windows.Input.ICommand GigEConfigueCommand
        {
            // New RelayCommand on every read, wired to the IP configuration handlers below.
            get
            {
                return new RelayCommand(
                    () => GigEConfigueCommandExecute(),
                    () => GigEConfigueCommandCanExecute());
            }
        }

        // Local CanExecute method
        private bool GigEConfigueCommandCanExecute()
        {
            // Allowed for a GigE camera that is not streaming and has a camera object, or for a
            // GigE adapter with an interface; in both cases the record must report IsGood. A null
            // selection or any other row gives false.
            if (_currentSelectedItem == null)
            {
                return false;
            }

            // A streaming record is refused before any type test, so even a good GigE camera
            // cannot be reconfigured while it acquires.
            if (_currentSelectedItem.IsStreaming)
            {
                return false;
            }

            if (_currentSelectedItem.IsGigECamera && _currentSelectedItem.IsGood && _currentSelectedItem.CameraObject != null)
            {
                return true;
            }
            else if (_currentSelectedItem.IsGigEAdapter && _currentSelectedItem.IsGood && _currentSelectedItem.AdapterInterface != null)
            {
                return true;
            }

            return false;
        }

        // Local Execute method
        private void GigEConfigueCommandExecute()
        {
            // Runs the same handler as the menu item with null event arguments; that handler reads
            // the tree selection, not _currentSelectedItem.
            MenuItem_DeviceIPConfig_Click(this, null);
        }

        // Local CanExecute method
        private bool SwitchDriverCommandCanExecute()
        {
            // Only USB camera rows qualify, and among them only rows that are not good and are
            // flagged WrongDriver. A good USB camera returns false, and so does a bad one with any
            // other fault.
            if (_currentSelectedItem == null)
            {
                return false;
            }
            else if (_currentSelectedItem.IsUSBCamera)
            {
                if (_currentSelectedItem.IsGood)
                {
                    return false;
                }
                else if (_currentSelectedItem.WrongDriver)
                {
                    return true;
                }
            }
            return false;
        }

        // Local Execute method
        private void SwitchDriverCommandExecute()
        {
            // Same path as the context menu item; the handler checks the selection again before
            // doing anything.
            MenuItem_SwitchDriver_Click(this, null);
        }

        private bool UpdateFirmwareCommandCanExecute()
        {
            // Needs a selected record that is not updating, has a camera object, is good and is
            // not an adapter; the streaming test asks the camera itself, not the cached
            // IsStreaming flag.
            if (_currentSelectedItem == null)
            {
                return false;
            }
            else if (_currentSelectedItem.IsUpdating)
            {
                return false;
            }
            else if (_currentSelectedItem.CameraObject == null)
            {
                return false;
            }
            else if (_currentSelectedItem.IsGood && (!_currentSelectedItem.IsAdapter))
            {
                if (_currentSelectedItem.CameraObject.IsStreaming())
                {
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        private void UpdateFirmwareCommandExecute()
        {
            // Shares the update flow with the context menu, including the host release and user
            // confirmations.
            MenuItemUpdateFirmware_Click(this, null);
        }

        private bool StopCommandCanExecute()
        {
            // True only while the camera of a good GigE or USB camera row reports that it is
            // streaming, so the toolbar Stop item is usable only during acquisition.
            if (_currentSelectedItem == null)
            {
                return false;
            }
            else if (_currentSelectedItem.IsAdapter)
            {
                return false;
            }
            else if (((_currentSelectedItem.IsGigECamera) || (_currentSelectedItem.IsUSBCamera))
                    && (_currentSelectedItem.IsGood)
                    && (_currentSelectedItem.CameraObject != null))
            {
                // Asks the live camera rather than the record flag, which timer_Tick updates only
                // every 1200 ms.
                if (_currentSelectedItem.CameraObject.IsStreaming())
                {
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        private void StopCommandExecute()
        {
            // Stop goes through the start/stop handler; the host handler decides what to do with
            // the camera.
            MenuItemStartStop_Click(this, null);
        }

        /// <summary>
        /// Executed when the user right-clicks a device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Command_StartStopCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // If the deviceTreeView does not have a Device Selected or is still performing a UI update, then return
            if ((_currentSelectedItem == null) || (OnDeviceStartStop == null))
            {
                e.CanExecute = false;
                return;
            }
            else if (_currentSelectedItem.IsAdapter)
            {
                e.CanExecute = false;
            }
            else if (((_currentSelectedItem.IsGigECamera) || (_currentSelectedItem.IsUSBCamera))
                && (_currentSelectedItem.IsGood)
                && (_currentSelectedItem.CameraObject != null))
            {
                // IsStreaming and IsInitialized both query the camera; any exception from them
                // disables the command instead of leaving the CanExecute query.
                try
                {
                    if ((_currentSelectedItem.CameraObject.IsStreaming()) || (!_currentSelectedItem.CameraObject.IsInitialized()))
                    {
                        e.CanExecute = false;
                        return;
                    }
                    // Start/stop from this binding is offered only for an initialized camera that
                    // is not streaming; StopCommand covers the streaming case.
                    e.CanExecute = true;
                }
                catch
                {
                    e.CanExecute = false;
                }
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Copy is allowed for any selection, placeholders included; Menu_Copy_Click then ignores
        /// rows with neither a camera nor an interface.
        /// </summary>
        private void CommandBinding_CantoolbarCopyPropertyCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ((DeviceTreeView != null) && (DeviceTreeView.SelectedItem != null));
        }

        /// <summary>
        /// Executed when the user right-clicks a device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_StartStopPreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // If the deviceTreeView does not have a Device Selected or is still performing a UI update, then return
            if ((_currentSelectedItem == null) || (OnDeviceStartStop == null))
            {
                e.CanExecute = false;
                return;
            }
            else if (_currentSelectedItem.IsAdapter)
            {
                e.CanExecute = false;
            }
            else if (((_currentSelectedItem.IsGigECamera) || (_currentSelectedItem.IsUSBCamera))
                && (_currentSelectedItem.IsGood)
                && (_currentSelectedItem.CameraObject != null))
            {
                // Same rule as Command_StartStopCanExecute, applied in the tunnelling preview pass
                // of the command query.
                try
                {
                    if ((_currentSelectedItem.CameraObject.IsStreaming()) || (!_currentSelectedItem.CameraObject.IsInitialized()))
                    {
                        e.CanExecute = false;
                        return;
                    }
                    e.CanExecute = true;
                }
                catch
                {
                    e.CanExecute = false;
                }
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Same test as the non-preview copy binding, answered during the preview pass.
        /// </summary>
        private void CommandBinding_CopyPropertyPreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ((DeviceTreeView != null) && (DeviceTreeView.SelectedItem != null));
        }

        /// <summary>
        /// Executed when the user right-clicks a device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_CanDisconnectCommandExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when there is a selection, the selection is a record whose camera is
            // initialized, and a disconnect handler is registered; a failed cast or an exception
            // from IsInitialized leaves it disabled.
            bool isSelected = ((DeviceTreeView != null) && (DeviceTreeView.SelectedItem != null));

            if (isSelected)
            {
                try
                {
                    DeviceRecord theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
                    if ((theDevice != null) && (theDevice.CameraObject != null) && (theDevice.CameraObject.IsInitialized()) && (OnDeviceDisconnectCommandExecuted != null))
                    {
                        e.CanExecute = true;
                        return;
                    }
                    e.CanExecute = false;
                }
                catch (Exception)
                {
                    e.CanExecute = false;
                }
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Executed when the user right-clicks a device
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandBinding_DisconnectPreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Preview-pass twin of CommandBinding_CanDisconnectCommandExecute with the same
            // checks.
            bool isSelected = ((DeviceTreeView != null) && (DeviceTreeView.SelectedItem != null));

            if (isSelected)
            {
                try
                {
                    DeviceRecord theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
                    if ((theDevice != null) && (theDevice.CameraObject != null) && (theDevice.CameraObject.IsInitialized()) && (OnDeviceDisconnectCommandExecuted != null))
                    {
                        e.CanExecute = true;
                        return;
                    }
                    e.CanExecute = false;
                }
                catch (Exception)
                {
                    e.CanExecute = false;
                }
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// The disconnect work is done in disconnectButton_Click; this handler does nothing.
        /// </summary>
        private void CommandBinding_DisconnectCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void disconnectButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing without a registered disconnect handler. A selection that cannot be
            // cast to DeviceRecord ends the click silently, and a row without a camera is ignored.
            if (OnDeviceDisconnectCommandExecuted != null)
            {
                DeviceRecord theDevice;
                DeviceRecord temp;
                try
                {
                    temp = (DeviceRecord)DeviceTreeView.SelectedItem;
                    theDevice = temp;
                }
                catch (Exception)
                {
                    return;
                }

                if ((theDevice == null) || (theDevice.CameraObject == null))
                {
                    return;
                }

                if (CurrentSelectedItem != null)
                {
                    // The serial logged comes from CurrentSelectedItem, while the event arguments
                    // are built from the tree selection.
                    Notice(log, string.Format("[SN:{0} Disconnecting Device", CurrentSelectedItem.Serial));
                }
                else
                {
                    Notice(log, "Disconnecting Device");
                }

                // IsCamera is the inverse of IsAdapter; the interface and camera objects are
                // passed as they are, either may be null.
                CameraSelectionWindow.DeviceEventArgs args = new CameraSelectionWindow.DeviceEventArgs();
                args.IsCamera = (!theDevice.IsAdapter);
                args.Interface = theDevice.AdapterInterface;
                args.Camera = theDevice.CameraObject;

                // Notify client
                Dispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        try
                        {
                            // Queued at ApplicationIdle so the host handler runs after pending
                            // layout and input work; the wait cursor is cleared in finally even
                            // when the handler throws, and the exception is only logged.
                            Mouse.OverrideCursor = Cursors.Wait;
                            OnDeviceDisconnectCommandExecuted(this, args);
                        }
                        catch (Exception ex)
                        {
                            log.Error("Problem disconnecting device.", ex);
                        }
                        finally
                        {
                            Mouse.OverrideCursor = null;
                        }
                    }), DispatcherPriority.ApplicationIdle);
            }
        }

        /// <summary>
        /// Releases the cameras and the system
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed after cleanup.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Later calls return here, so Dispose runs the shutdown cleanup at most once.
            if (m_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Reuses the dispatcher-shutdown cleanup, which disposes the cameras before the
                // system.
                Dispatcher_ShutdownStarted(this, null);
            }

            m_isDisposed = true;
        }

        public bool IsFirmwareUpdateInProgress
        {
            get
            {
                return _updateInProgress;
            }
        }

        public string CopyButtonTooltip
        {
            // Computed from the tree selection on every read. A failed cast or a row without
            // camera and interface gets the generic text; otherwise the record's Model goes into
            // the text, so a model named M gives "Copy M properties to clipboard".
            get
            {
                DeviceRecord theDevice;
                DeviceRecord temp;
                try
                {
                    temp = (DeviceRecord)DeviceTreeView.SelectedItem;
                    theDevice = temp;
                }
                catch (Exception)
                {
                    return "Copy device properties to clipboard";
                }

                if ((theDevice == null) || (theDevice.CameraObject == null && theDevice.AdapterInterface == null))
                {
                    return "Copy device properties to clipboard";
                }
                else
                {
                    return $"Copy {theDevice.Model} properties to clipboard";
                }
            }
            // The assigned value is thrown away; UpdateTooltips assigns an empty string only so
            // that bound tooltips read the getter again.
            set
            {
                // Doesn't matter what we attempt to bind to, just that we are raising notifications
                NotifyPropertyChanged("CopyButtonTooltip");
            }
        }

        public string PropertyButtonTooltip
        {
            // Same selection rules as CopyButtonTooltip, with a "Show ... properties" text for
            // rows that have a camera or interface.
            get
            {
                DeviceRecord theDevice;
                DeviceRecord temp;
                try
                {
                    temp = (DeviceRecord)DeviceTreeView.SelectedItem;
                    theDevice = temp;
                }
                catch (Exception)
                {
                    return "Display device property informaiton";
                }

                if ((theDevice == null) || (theDevice.CameraObject == null && theDevice.AdapterInterface == null))
                {
                    return "Display device property informaiton";
                }
                else
                {
                    return $"Show {theDevice.Model} properties";
                }
            }
            // As with the copy tooltip, only the change notification matters here.
            set
            {
                // Doesn't matter what we attempt to bind to, just that we are raising notifications
                NotifyPropertyChanged("PropertyButtonTooltip");
            }
        }

        public bool DisplayAllAdapters
        {
            get
            {
                return _displayAllAdapters;
            }
            // Stores the flag, notifies bindings, rescans so that interfaces without cameras
            // appear or disappear, then raises OnSettingsChanged. An exception from the rescan is
            // swallowed, so the settings event still fires.
            set
            {
                _displayAllAdapters = value;
                NotifyPropertyChanged("DisplayAllAdapters");
                try
                {
                    // If a scan is already running this call starts nothing; the running scan
                    // reads the flag for each interface it still has to visit.
                    RefreshCameraList();
                }
                catch (Exception)
                {
                }
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged();
                }
            }
        }

        public DeviceRecord CurrentSelectedItem
        {
            get
            {
                return _currentSelectedItem;
            }
            set
            {
                if (_skipNextSingleClick)
                {
                    // A single click immediately followed by a double click must not
                    // execute the single-click action
                    return;
                }

                // Stored before the host is notified, so the click handler and command checks
                // already see the new selection.
                _currentSelectedItem = value;

                // Notify client
                if ((OnDeivceClicked != null) && (_currentSelectedItem != null))
                {
                    // Notify client
                    log.Debug($"\"{_currentSelectedItem.Model}{(String.IsNullOrEmpty(_currentSelectedItem.Serial) ? "" : $" [SN:{_currentSelectedItem.Serial}]")}\" selected.");

                    // The host receives the record's objects as they are now, but its handler runs
                    // later at ApplicationIdle, and any exception it throws is logged rather than
                    // raised.
                    CameraSelectionWindow.DeviceEventArgs args = new CameraSelectionWindow.DeviceEventArgs();
                    args.IsCamera = (!_currentSelectedItem.IsAdapter);
                    args.Interface = _currentSelectedItem.AdapterInterface;
                    args.Camera = _currentSelectedItem.CameraObject;

                    Dispatcher.BeginInvoke(new Action(
                        () =>
                        {
                            try
                            {
                                OnDeivceClicked(this, args);
                            }
                            catch (Exception ex)
                            {
                                log.Error("Problem executing single click event.", ex);
                            }
                        }), DispatcherPriority.ApplicationIdle);

                }
                // Raised even for null or when no click handler is registered, so bindings always
                // see the change.
                NotifyPropertyChanged("CurrentSelectedItem");
            }
        }

        /// <summary>
        /// Notify binding of changes
        /// </summary>
        /// <param name="propertyName">Property that changed</param>
        protected void NotifyPropertyChanged(String propertyName)
        {
            // Without subscribers nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raised by DeviceTreeView_MouseDoubleClick for a row that has a camera or interface and
        /// is not bad.
        /// </summary>
        public event CameraSelectionWindow.DeviceDoubleClickedEventHandler OnDeviceDoubleClicked;
        /// <summary>
        /// Raised through the CurrentSelectedItem setter whenever a non-null record is assigned.
        /// </summary>
        public event CameraSelectionWindow.DeviceClickedEventHandler OnDeivceClicked;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Public Methods

        public CameraSelectionInternal()
        {
            InitializeComponent();

            // Sets a log4net thread-context property on the constructing thread, so log lines
            // written from it can carry this control's identifier.
            ThreadContext.Properties["controlid"] = "CameraSelectionControl";

            // Datacontext needs to be set for databinding to work
            // https://stackoverflow.com/questions/2833927/wpf-trigger-on-contextmenu-mouseover
            treeGrid.ContextMenu.DataContext = this;
            // Menus and toolbar items outside the visual tree would not inherit this control as
            // data context, so each one is given it explicitly for its command and checked-state
            // bindings.
            ShowAllAdapterMenuItem.DataContext = this;
            toolbarShowAllAdpatersButton.DataContext = this;
            ToolbarMenuItemStop.DataContext = this;
            ToolbarmenuSwitchDriver.DataContext = this;
            ToolbarMenuItemUpdateFirmware.DataContext = this;
            btnGigeConfigure.DataContext = this;
            disconnectButton.DataContext = this;

            // System.Windows.Forms.Timer raises Tick through the UI thread's message loop, so
            // timer_Tick can touch controls and records directly. It starts now and fires every
            // 1200 ms.
            _timer = new Timer();
            _timer.Interval = 1200;
            _timer.Tick += new EventHandler(timer_Tick);
            _timer.Enabled = true;

            // Not started here; DeviceTreeView_MouseDoubleClick starts it, and its tick clears the
            // double-click guard.
            _skipNextSingleClickTimer = new Timer();
            _skipNextSingleClickTimer.Interval = 300;
            _skipNextSingleClickTimer.Tick += new EventHandler(_skipNextSingleClickTimer_Tick);

            // Create a message text block
            _message = new TextBlock();
            _message.Text = "Please wait...scanning for devices";

            // The text block gets its context menu from resources, bound to this control, and
            // hidden until the empty-list message is built.
            ContextMenu cm = (ContextMenu)TryFindResource("textBlockContextMenu");

            cm.DataContext = this; // Set here so we will bind to the correct object
            _message.ContextMenu = cm;
            _message.ContextMenu.Visibility = Visibility.Collapsed;

            // The system and worker must exist before the RefreshCameraList call at the end. The
            // worker reports progress so that interface records can reach the UI thread while the
            // scan runs.
            _system = new ManagedSystem();
            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            _worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            // Register for firmware update notifications
            _helper = new FirmwareUpdateHelper();
            // These helper callbacks run on the update thread; each handler queues its UI work
            // with Dispatcher.BeginInvoke.
            _helper.ProgressChanged += new FirmwareUpdateHelper.ProgressEventHandler(UpdateHelper_ProgressChanged);
            _helper.ReceiveUpdatorMessage += new FirmwareUpdateHelper.MessageEventHandler(UpdateHelper_ReceiveUpdatorMessage);
            _helper.UpdatedCompleted += new FirmwareUpdateHelper.UpdateCompletedHandler(UpdateHelper_UpdatedCompleted);

            _colorDictionary = new Dictionary<DeviceRecord, string>();

            // MainWindow_Loaded is attached but does nothing.
            Loaded += MainWindow_Loaded;
            // https://stackoverflow.com/questions/3571151/contextmenu-and-itemsource-binding-in-wpf
            NameScope.SetNameScope(DeviceTreeViewContextMenu, NameScope.GetNameScope(this));

            // The listener is registered on the interfaces the system returns at construction
            // time.
            _eventListener = new InterfaceEventListener();
            _eventListener.DeviceArrivalHandler += new InterfaceEventListener.DeviceArrival(OnDeviceArrival);
            _eventListener.DeviceRemovalHandler += new InterfaceEventListener.DeviceRemoval(OnDeviceRemoval);
            foreach (IManagedInterface _interface in _system.GetInterfaces())
            {
                _interface.RegisterEvent(_eventListener);
            }
            // Cleanup also runs when the dispatcher shuts down, so cameras and the system are
            // released even if Dispose is never called.
            Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;

            // First scan; the status message stays until worker_RunWorkerCompleted replaces it.
            RefreshCameraList();
        }

        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            // With auto-initializable devices, we must make sure that the cameras are destructed
            // before the system is released
            if (_cameraList != null && _cameraList.Count > 0)
            {
                // Disposes the camera object of every listed record; placeholder rows have none
                // and are skipped.
                foreach (DeviceRecord cameraRecord in _cameraList)
                {
                    if (cameraRecord.CameraObject != null)
                    {
                        cameraRecord.CameraObject.Dispose();
                    }

                }
            }
            // Null-checked and then set to null, so a second call, from Dispose after shutdown or
            // the reverse, does not dispose the system again.
            if (_system != null)
            {
                _system.Dispose();
                _system = null;
            }
        }

        public string GetDebugTimingInformation()
        {
            // Returns the timing lines of the last scan: the interface query, each interface scan,
            // the third-party scan and the total.
            return timeProfileingResult.ToString();
        }
        #endregion

        #region Control Events

        private void _skipNextSingleClickTimer_Tick(object sender, EventArgs e)
        {
            // Ends the double-click guard. The timer is never stopped after its first Start, so
            // later ticks clear the flag again every 300 ms, which has no further effect.
            _skipNextSingleClick = false;
        }


        /// <summary>
        /// Executed when the MainWindow is loaded and rendered for the first time
        /// </summary>
        /// <param name="sender">object invoking the event</param>
        /// <param name="e">event arguments</param>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Private Methods

        internal void SetToolBarVisibility(bool visible)
        {
            // Collapsed removes the tray from layout, so the grid takes its space.
            if (visible)
            {
                toolbartray.Visibility = Visibility.Visible;
            }
            else
            {
                toolbartray.Visibility = Visibility.Collapsed;
            }
        }



        private void timer_Tick(object sender, EventArgs e)
        {
            // A running scan owns the device lists, so polling waits until
            // worker_RunWorkerCompleted clears _skipUpdate.
            if (_skipUpdate)
            {
                return;
            }

            // Refreshes when the class is no longer busy and _refreshRequired is true
            // This only occurs when device arrival/removal event happens.
            try
            {
                // The flag is cleared before the refresh starts; an arrival or removal during the
                // new scan sets it again, and a later tick repeats the scan.
                if (_refreshRequired && !_worker.IsBusy)
                {
                    _refreshRequired = false;
                    RefreshCameraList();
                    return;
                }

            }
            catch (Exception exp)
            {
                log.Debug(exp);
            }
            try
            {
                if (_cameraList != null && _cameraList.Count > 0)
                {
                    // Compares each record's cached flag with the camera. Example: a host starts
                    // acquisition, the camera reports true while the record still holds false, so
                    // the record is updated and commands are queried again, which enables Stop.
                    // Exceptions from cameras that vanished are ignored until the next tick.
                    foreach (DeviceRecord cameraRecord in _cameraList)
                    {
                        if (cameraRecord.CameraObject != null)
                        {
                            if (cameraRecord.IsStreaming != cameraRecord.CameraObject.IsStreaming())
                            {
                                cameraRecord.IsStreaming = cameraRecord.CameraObject.IsStreaming();

                                // Updates the UI
                                CommandManager.InvalidateRequerySuggested();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

        #endregion

        #region Public Methods

        public void RegisterStartStopContextMenuEvent(CameraSelectionWindow.DeviceStartStopEventHandler handler)
        {
            // Attaching a start/stop handler is what makes the start/stop menu items and command
            // bindings available.
            OnDeviceStartStop += handler;
        }

        public void RegisterConfigureDeviceContextMenuEvent(CameraSelectionWindow.DeviceSelectedToConfigHandler handler)
        {
            // MenuItemConfigDevice_Click does nothing until a handler is attached here.
            OnDeivceSelectedToConfig += handler;
        }

        public void RegisterOnDeviceDisconnectCommandExecutedEvent(CameraSelectionWindow.DeviceDisconnectEventHandler handler)
        {
            // The disconnect bindings and menu item stay disabled or hidden until a handler is
            // attached here.
            OnDeviceDisconnectCommandExecuted += handler;
        }

        /// <summary>
        /// Unregister handler for "Start/Stop" execute event
        /// </summary>
        /// <param name="handler">Handler rotuine</param>
        public void UnregisterStartStopContextMenuEvent(CameraSelectionWindow.DeviceStartStopEventHandler handler)
        {
            // After the last handler is removed, start/stop is no longer offered.
            OnDeviceStartStop -= handler;
        }


        /// <summary>
        /// Unregister handler for "Configure Device" event
        /// </summary>
        /// <param name="handler">Handler rotuine</param>
        public void UnregisterConfigureDeviceContextMenuEvent(CameraSelectionWindow.DeviceSelectedToConfigHandler handler)
        {
            OnDeivceSelectedToConfig -= handler;
        }


        /// <summary>
        /// Unregister handler for "Disconnect" execute event
        /// </summary>
        /// <param name="handler">Handler rotuine</param>
        public void UnregisterOnDeviceDisconnectCommandExecutedEvent(CameraSelectionWindow.DeviceDisconnectEventHandler handler)
        {
            OnDeviceDisconnectCommandExecuted -= handler;
        }

        /// <summary>
        /// Register for firmware update starting event.
        /// </summary>
        /// <param name="handler">Callback user control</param>
        public void RegisterFirmwareUpdateStartingEvent(CameraSelectionWindow.DeviceFirmwareUpdateEventHandler handler)
        {
            // Raised before a firmware update so the host can release the camera; if the camera
            // stays initialized the update is abandoned.
            OnDeviceFirmwareUpdateStarting += handler;
        }

        /// <summary>
        /// Register for firmware update finished event.
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterFirmwareUpdateFinishedEvent(CameraSelectionWindow.DeviceFirmwareUpdateEventHandler handler)
        {
            OnDeviceFirmwareUpdateFinished += handler;
        }

        /// <summary>
        /// Unregister handler for firmware update starting event.
        /// </summary>
        /// <param name="handler">Handler rotuine</param>
        public void UnregisterFirmwareUpdateStartingEvent(CameraSelectionWindow.DeviceFirmwareUpdateEventHandler handler)
        {
            OnDeviceFirmwareUpdateStarting -= handler;
        }

        /// <summary>
        /// Unregister handler for firmware update ending event.
        /// </summary>
        /// <param name="handler">Handler rotuine</param>
        public void UnregisterFirmwareUpdateFinishedEvent(CameraSelectionWindow.DeviceFirmwareUpdateEventHandler handler)
        {
            OnDeviceFirmwareUpdateFinished -= handler;
        }

        /// <summary>
        /// Register for driver switch starting event.
        /// </summary>
        /// <param name="handler">Callback user control</param>
        public void RegisterDriverSwitchStartingEvent(CameraSelectionWindow.DeviceDriverSwitchEventHandler handler)
        {
            // Raised before the driver dialog so the host can release the camera; if the camera
            // stays initialized the switch is abandoned.
            OnDeviceDriverSwitchStarting += handler;
        }

        /// <summary>
        /// Register for driver switch finished event
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterDriverSwitchFinishedEvent(CameraSelectionWindow.DeviceDriverSwitchEventHandler handler)
        {
            OnDeviceDriverSwitchFinished += handler;
        }

        /// <summary>
        /// Unregister handler for driver switch starting event.
        /// </summary>
        /// <param name="handler">Handler rotuine</param>
        public void UnregisterDriverSwitchStartingEvent(CameraSelectionWindow.DeviceDriverSwitchEventHandler handler)
        {
            OnDeviceDriverSwitchStarting -= handler;
        }

        /// <summary>
        /// Unregister handler for driver switch ending event.
        /// </summary>
        /// <param name="handler">Handler rotuine</param>
        public void UnregisterDriverSwitchFinishedEvent(CameraSelectionWindow.DeviceDriverSwitchEventHandler handler)
        {
            OnDeviceDriverSwitchFinished -= handler;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Callback function is fired when a device is removed from the interface
        /// </summary>
        /// <param name="serialNumber">device serial number</param>
        private void OnDeviceRemoval(ulong serialNumber)
        {
            // Called by the interface event listener, possibly off the UI thread, so the selection
            // and refresh work is queued onto the dispatcher.
            log.Warn($"Device removal event received. [SN:{serialNumber.ToString()}]");
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Clears the selection when the removed serial, in its decimal text form, equals
                // the selected record's serial, so commands stop targeting the removed camera.
                if (_currentSelectedItem != null && serialNumber.ToString() == _currentSelectedItem.Serial)
                {
                    CurrentSelectedItem = null;
                }
                CommandManager.InvalidateRequerySuggested();
                // No rescans while a firmware update runs; the update's own completion starts the
                // refresh.
                if (this != null && (!_updateInProgress) && _worker != null)
                {
                    // Executes the refresh commmand when the worker is not tied up
                    // Otherwise, _refreshRequired is set to true and the timer will refresh when the worker is available
                    if (_worker.IsBusy && !_refreshRequired)
                    {
                        // When the worker is busy and the flag is already set, the else branch
                        // calls RefreshCameraList, which returns at once because the worker is
                        // busy; the pending flag still leads to the later refresh.
                        _refreshRequired = true;
                    }
                    else RefreshCameraList();
                }

            }), DispatcherPriority.Normal);
        }

        private void OnDeviceArrival(ulong serialNumber)
        {
            // Logged at Notice level, then handled by the same deferral rule as a removal, but the
            // selection is left alone.
            Notice(log, $"Device arrival event received. [SN:{serialNumber.ToString()}]");
            DispatcherOperation retVal = Dispatcher.BeginInvoke(new Action(() =>
            {
                // Skipped during a firmware update for the same reason as in OnDeviceRemoval.
                if (this != null && (!_updateInProgress) && _worker != null)
                {
                    // Executes the refresh commmand when the worker is not tied up
                    // Otherwise, _refreshRequired is set to true and the timer will refresh when the worker is available
                    if (_worker.IsBusy && !_refreshRequired)
                    {
                        _refreshRequired = true;
                    }
                    else RefreshCameraList();
                }

            }), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Command to execute this method when user selects 'Tools ->Refresh' menu item
        /// </summary>
        internal void RefreshCameraList(bool firmwareUpdateInProgress = false)
        {
            // A call while the worker runs is ignored, not queued; callers that need a later scan
            // set _refreshRequired instead.
            if (!_worker.IsBusy)
            {
                log.Debug($"Discovering devices...");
                // Stops timer_Tick from polling or refreshing until worker_RunWorkerCompleted
                // clears this flag.
                _skipUpdate = true;
                // The tree's context menu stays hidden until the scan completes.
                DeviceTreeViewContextMenu.Visibility = Visibility.Collapsed;
                _startRefreshTimeStamp = DateTime.Now;
                _message.Text = "";
                rootContainer.Content = _message;

                // Clear the grid's data context to workaround an unhandled exception on shutdown
                treeGrid.DataContext = null;

                _message.Text = "Please wait...";
                // The refresh after a firmware update keeps the normal cursor, because its
                // progress is shown as the countdown text.
                if (!firmwareUpdateInProgress)
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                }

                // Clear existing adapter and camera lists if exists
                _adapterList.Clear();
                _cameraList.Clear();

                // Reset the device count
                DeviceRecord.ResetDeviceCount();

                // Resets device driver UI
                // Call method on GUI thread for WinForms control
                InitializeDeviceDriverControl();

                _startRefreshTimeStamp = DateTime.Now;

                // The timestamp is taken again just before launch, so the logged total covers the
                // worker run and the completion handler. The system object is the worker's
                // argument.
                _worker.RunWorkerAsync(_system);
            }
        }

        #endregion

        #region Background worker

        /// <summary>
        /// Execute this method when the backgroud process is completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after worker_DoWork returns, and clears the wait cursor set by
            // RefreshCameraList.
            Mouse.OverrideCursor = null;

            // Update the tree view first (for the case where we're not showing fake adapters)
            foreach (DeviceRecord adapterRecord in _adapterList)
            {
                // Interfaces reported through progress that ended with no child rows get a "No
                // Devices Detected" placeholder, so an empty interface still shows a row under it.
                if (adapterRecord.Items.Count == 0)
                {
                    DeviceRecord deviceInInterfaceNotDetectedrecord = new DeviceRecord("No Devices Detected", "", "", true, adapterRecord);
                    // The placeholder has no context menu and no camera object; being flagged as a
                    // GigE camera row does not enable camera commands, since they need a camera
                    // object.
                    deviceInInterfaceNotDetectedrecord.ShowContextMenu = false;
                    deviceInInterfaceNotDetectedrecord.IsGigECamera = true;
                    deviceInInterfaceNotDetectedrecord.CameraObject = null;
                    // It goes into _cameraList but is left out of the compatible-device count
                    // below because its CameraObject is null.
                    _cameraList.Add(deviceInInterfaceNotDetectedrecord);
                }
            }
            // The tree is shown when the scan listed at least one interface or found a third-party
            // device, or when all adapters are to be shown; otherwise the empty-list message with
            // its links is built.
            if (_camerasDetected || _displayAllAdapters)
            {
                _message.ContextMenu.Visibility = Visibility.Collapsed;
                ObservableCollection<DeviceRecord> children = _root.Items;

                // by default, the children of _root object are sorted by Model name
                _sortedChildren = children.OrderBy(child => child.Model);

                // Binds the deferred query; the grid enumerates it and so sees the records as they
                // are now.
                treeGrid.DataContext = _sortedChildren;
                rootContainer.Content = treeGrid;

                if (CurrentSelectedItem != null)
                {
                    bool deviceFound = false;
                    // Searches every row for a non-empty serial equal to the selected one. Empty
                    // serials never match, so a selected adapter row is cleared after every
                    // rescan.
                    foreach (var child in _root.GetAllChildren())
                    {
                        if ((child.Serial != "") && (child.Serial == CurrentSelectedItem.Serial))
                        {
                            // Do not change _currentSelectedItem object because the user may just be re-scanning the interfaces/devices
                            deviceFound = true;
                        }
                    }
                    // The selection is cleared only when no listed row has the same
                    // serial. A device present after the rescan keeps the old record object as the
                    // current selection.
                    if (!deviceFound)
                    {
                        // Device not found, probably unplugged, set to null
                        CurrentSelectedItem = null;
                    }
                }
            }
            else
            {
                // The text is reset first, then runs and hyperlinks are added as inlines to build
                // the message from scratch.
                _message.Text = "";

                Run emptyListMessage = new Run("0 device detected. ");
                // Pluralised by count: 1 gives "1 interface detected.", 2 gives "2 interfaces
                // detected." and 0 gives "0 interface detected."
                Run interfaceDetectedMessage = new Run(string.Format("{0} interface{1} detected. ", _interfaceCount, (_interfaceCount > 1) ? "s" : ""));
                Run hereInterfaceLink = new Run("Click Here");
                Run showIncompatibleDeviceLink = new Run(" to show interfaces.");
                Run hereRefreshLink = new Run("Click Here");
                Run refreshMessage = new Run(" to refresh.");
                Run totalIncompatibleDevice = new Run(string.Format("{0}", totalNumberofIncompatibleDevices));
                Run totalIncompatibleDeviceMessage = new Run(string.Format(" incompatible device{0} detected.", (totalNumberofIncompatibleDevices > 1) ? "s" : ""));

                Hyperlink showIncompatibleDeviceLinkMenu = new Hyperlink(hereInterfaceLink);
                // The first link checks the show-all-adapters menu item.
                showIncompatibleDeviceLinkMenu.Click += (object eventSender, RoutedEventArgs args) =>
                {
                    ShowAllAdapterMenuItem.IsChecked = true;
                };

                Hyperlink totalIncompatibleDeviceLink = new Hyperlink(hereRefreshLink);
                // The second link rescans.
                totalIncompatibleDeviceLink.Click += (object eventSender, RoutedEventArgs args) =>
                {
                    RefreshCameraList();
                };

                _message.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                _message.Inlines.Add(emptyListMessage);
                _message.Inlines.Add(Environment.NewLine);

                // If no incomaptile device detected, the total number is 0, no need to write
                if (totalNumberofIncompatibleDevices > 0)
                {
                    _message.Inlines.Add(totalIncompatibleDevice);
                    _message.Inlines.Add(totalIncompatibleDeviceMessage);
                    _message.Inlines.Add(Environment.NewLine);
                }

                _message.Inlines.Add(interfaceDetectedMessage);
                _message.Inlines.Add(Environment.NewLine);
                _message.Inlines.Add(showIncompatibleDeviceLinkMenu);
                _message.Inlines.Add(showIncompatibleDeviceLink);
                _message.Inlines.Add(Environment.NewLine);
                _message.Inlines.Add(totalIncompatibleDeviceLink);
                _message.Inlines.Add(refreshMessage);
                _message.Inlines.Add(Environment.NewLine);
                // The text block's context menu is made visible only for this message; the tree
                // path above collapses it.
                _message.ContextMenu.Visibility = Visibility.Visible;
            }

            DeviceTreeViewContextMenu.Visibility = Visibility.Visible;
            // Elapsed milliseconds since the timestamp taken just before the worker started, added
            // to the timing log and the debug log.
            string timeInMs = (DateTime.Now - _startRefreshTimeStamp).TotalMilliseconds.ToString();
            timeProfileingResult.AppendLine($"Total Time: {timeInMs} ms");
            log.Debug($"Total time elapsed for device discovery: {timeInMs} ms");
            // Counts only rows that hold a camera object; placeholders and third-party rows are
            // left out.
            int cameraCount = 0;
            foreach (DeviceRecord item in _cameraList)
            {
                if (item.CameraObject != null)
                {
                    cameraCount++;
                }
            }

            // The interface count here includes interfaces that got no row in the tree.
            Notice(log, $"{_interfaceList.Count} interface{((_interfaceList.Count > 1) ? "s" : "")} and {cameraCount} compatible device{((cameraCount > 1) ? "s" : "")} have been discovered.");

            // Polling resumes; a refresh requested during the scan runs on the next tick.
            _skipUpdate = false;
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread. After a firmware update, worker_DoWork reports 0 and then 0
            // to 15 once a second; values below 15 show a countdown of 15 minus the value, so 14
            // shows 1. The report of 15 shows the scanning text and clears _updateInProgress.
            try
            {
                // https://stackoverflow.com/questions/563796/unable-to-call-renderer-on-the-mainwabdow-from-a-backgroundworker
                if (_updateInProgress)
                {
                    if (e.ProgressPercentage < 15)
                    {
                        _message.Text = $"{_firmwareUpdateMessage}{Environment.NewLine}{Environment.NewLine}Waiting 15 seconds to let device finish reboot...{15 - e.ProgressPercentage}";
                    }
                    else
                    {
                        _message.Text = $"Please wait...scanning for devices";
                        _updateInProgress = false;
                    }
                }
                else
                {
                    _message.Text = $"Please wait...scanning for devices";
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            // Interface records arrive as UserState; each is added once, and the completion
            // handler uses the list to find interfaces without children.
            DeviceRecord device = e.UserState as DeviceRecord;
            if (device != null && _adapterList != null && (!_adapterList.Contains(device)))
            {
                _adapterList.Add(device);
            }
        }

        /// <summary>
        /// Main routine to do device search
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [HandleProcessCorruptedStateExceptions]
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Set the reporting progress so that we can send back a message to the main thread
            System.ComponentModel.BackgroundWorker worker = (System.ComponentModel.BackgroundWorker)sender;
            // Runs on a worker thread. It writes _root, _cameraList, _interfaceList and the scan
            // flags that the UI thread reads after completion, and reaches the UI only through
            // ReportProgress or the dispatcher. The attribute lets its catch blocks receive
            // corrupted-state exceptions on .NET Framework.
            ManagedSystem system = e.Argument as ManagedSystem;

            // The first report switches the status text to the scanning or countdown message.
            worker.ReportProgress(0);
            if (_updateInProgress)
            {
                // this delay will give time for camera to finish reboot after firmware update is finished
                for (int i = 0; i < 16; i++)
                {
                    // Sixteen one-second waits; each report carries the loop index, and the last
                    // one, 15, ends the countdown in worker_ProgressChanged.
                    Thread.Sleep(1000);
                    worker.ReportProgress(i);
                }
            }

            _camerasDetected = false;
            // A fresh timing log for this pass.
            timeProfileingResult.Clear();

            DateTime getInterfacesCallTimeStart = DateTime.Now;

            _interfaceList = system.GetInterfaces();

            // Assumed installed unless the check says otherwise; a check that throws keeps true.
            _isFilterDriverInstalled = true;

            // Check to see if filter driver is installed
            // This was previously a bool that was set at the start of the application launch.
            // Needed to change to poll every refresh to ensure that the indicators displayed properly.
            try
            {
                _isFilterDriverInstalled = FilterDriverControl.IsFilterDriverEnabled();
            }
            catch (Exception ex)
            {
                log.Warn("Problem detecting filter driver", ex);
                // Log error, otherwise ignore and allow UI to continue if something goes wrong trying to detect
                // the filter driver.
            }

            // This span covers the filter-driver check as well as GetInterfaces.
            var getInterfacesTimeSpan = DateTime.Now - getInterfacesCallTimeStart;

            _interfaceCount = _interfaceList.Count;

            // A new root for each pass; the previous tree is replaced, not updated.
            _root = new DeviceRecord("System", "", "", true, null);

            _root.IsAdapter = true;
            _root.IsSystem = true;
            timeProfileingResult.AppendLine($"Get Interfaces() took {getInterfacesTimeSpan.TotalMilliseconds} ms");
            log.Debug($"Obtaining interface list took {getInterfacesTimeSpan.TotalMilliseconds} ms");

            // Interface records built in this pass. They are reported to the UI only after the
            // search loop ends, so records from discarded passes never reach _adapterList.
            List<DeviceRecord> extraAdapterRecordList = new List<DeviceRecord>();
            uint extraEnumCount = 0;

            // Counted from zero for this scan.
            totalNumberofIncompatibleDevices = 0;
            bool searchFound = false;

            // After a force IP the scan is repeated until the device that was searched for
            // shows up again, for at most 8 passes.
            do
            {
                // Iterate through all interface info
                foreach (IManagedInterface interfacePointer in _interfaceList)
                {
                    // Get the Camera list on the current interface
                    List<IManagedCamera> camList = new List<IManagedCamera>();
                    DateTime getCamListCallTimeStart = DateTime.Now;
                    try
                    {
                        // If GetCameras throws, the list stays empty and the interface is handled
                        // like one without cameras.
                        camList = interfacePointer.GetCameras();
                    }
                    catch (Exception ex)
                    {
                        log.Error($"There was a problem querying interface {interfacePointer.ToString()}. Make sure no unsupported devices are connected to this interface", ex);
                    }

                    var getCamListTimeSpan = DateTime.Now - getCamListCallTimeStart;

                    // Will only add interface with camera, unless it can report incompatible devices
                    // or all adapters are to be shown
                    bool isNodeReadable = false;
                    // True when the interface can select incompatible devices; such an interface
                    // is listed even without cameras.
                    try
                    {
                        INodeMap nodeMap = interfacePointer.GetTLNodeMap();
                        // Double check to see if IncompatibleDeviceSelector is available and writeable every refresh
                        Integer nodeMap_incompatibleDeviceID = nodeMap.GetNode<Integer>("IncompatibleDeviceSelector");
                        if (nodeMap_incompatibleDeviceID.IsAvailable && nodeMap_incompatibleDeviceID.IsWritable)
                        {
                            isNodeReadable = true;
                        }
                    }
                    catch (Exception)
                    {
                        // Do not care, we want to show all adapter later anyway
                    }

                    // Example: an interface with no cameras, no writable selector node and
                    // DisplayAllAdapters off is skipped; with either of the last two true it gets
                    // a record.
                    if ((camList.Count == 0) && (!isNodeReadable) && (!_displayAllAdapters))
                    {
                        // Only create the adapter if there are cameras attached or the "All Adaters" check box is set
                        continue;
                    }
                    // Set for any listed interface, even one with no cameras, which makes the
                    // completion handler show the tree instead of the empty message.
                    _camerasDetected = true;

                    INodeMap tLNodeMap_device = interfacePointer.GetTLNodeMap();

                    DeviceInformation interfaceInfo = new DeviceInformation(tLNodeMap_device, (camList.Count > 0));

                    // Waits at most 30 ms for the lock on the timing log; if it is not acquired,
                    // this timing line is dropped instead of holding up the scan.
                    if (System.Threading.Monitor.TryEnter(timeProfileingResult, 30))
                    {
                        try
                        {
                            timeProfileingResult.AppendLine($"Scanning {interfaceInfo.InterfaceDisplayName} took {getCamListTimeSpan.TotalMilliseconds} ms");
                            log.Debug($"Scanning {interfaceInfo.InterfaceDisplayName} took {getCamListTimeSpan.TotalMilliseconds} ms");
                        }
                        finally
                        {
                            System.Threading.Monitor.Exit(timeProfileingResult);
                        }
                    }

                    // Create tree
                    DeviceRecord base1G = new DeviceRecord(interfaceInfo.InterfaceDisplayName, "", "", true, _root);
                    base1G.AdapterInterface = interfacePointer;
                    base1G.IsAdapter = true;

                    // The transport type, compared case-insensitively, sets the interface kind:
                    // "gev" copies the network settings and the filter-driver state, "usb3" only
                    // marks the record as USB.
                    if (interfaceInfo.InterfaceType.ToLower() == "gev")
                    {
                        base1G.IsGigE = true;
                        base1G.IPAddress = interfaceInfo.GevInterfaceIPAddress;
                        base1G.SubnetMask = interfaceInfo.GevInterfaceSubnetMask;
                        base1G.MacAddress = interfaceInfo.GevInterfaceMacAddress;
                        base1G.IsFilterDriverInstalled = _isFilterDriverInstalled;
                    }
                    else if (interfaceInfo.InterfaceType.ToLower() == "usb3")
                    {
                        base1G.IsUSB = true;
                    }

                    #region Query Incompatible Devices
                    try
                    {
                        // Only need the incompatible device info for the ForceIp Feature
                        INodeMap tLNodeMap_Interface = interfacePointer.GetTLNodeMap();
                        Integer nodemap_incompatibleDeviceCount = tLNodeMap_Interface.GetNode<Integer>("IncompatibleDeviceCount");
                        Integer nodemap_incompatibleDeviceID = tLNodeMap_Interface.GetNode<Integer>("IncompatibleDeviceSelector");

                        // Incompatible devices are read only when the count is readable and the
                        // selector writable. For each index the selector is written first, so that
                        // the ID, vendor and model nodes read next describe that device.
                        if (nodemap_incompatibleDeviceCount.IsAvailable && nodemap_incompatibleDeviceCount.IsReadable
                                && nodemap_incompatibleDeviceID.IsAvailable && nodemap_incompatibleDeviceID.IsWritable)
                        {
                            for (int incompatibleIndex = 0; incompatibleIndex < nodemap_incompatibleDeviceCount.Value; ++incompatibleIndex)
                            {
                                try
                                {
                                    nodemap_incompatibleDeviceID.Value = incompatibleIndex;
                                    StringReg nodemap_incompatibleDeviceId = tLNodeMap_Interface.GetNode<StringReg>("IncompatibleDeviceID");
                                    StringReg nodemap_incompatibleDeviceVendorName = tLNodeMap_Interface.GetNode<StringReg>("IncompatibleDeviceVendorName");
                                    StringReg nodemap_incompatibleDeviceModelName = tLNodeMap_Interface.GetNode<StringReg>("IncompatibleDeviceModelName");

                                    // The record takes model and ID from the selected entry and
                                    // keeps the interface node map, since such a device has no
                                    // camera object.
                                    DeviceRecord deviceRecord = new DeviceRecord(nodemap_incompatibleDeviceModelName.Value, nodemap_incompatibleDeviceId.Value, "", false, base1G);
                                    deviceRecord.TLNodeMap = tLNodeMap_Interface;
                                    deviceRecord.CameraObject = null;
                                    deviceRecord.IsGigE = base1G.IsGigE;
                                    deviceRecord.IsUSB = base1G.IsUSB;
                                    deviceRecord.IsFilterDriverInstalled = base1G.IsFilterDriverInstalled;

                                    // Query node before access
                                    try
                                    {
                                        if (deviceRecord.IsGigE)
                                        {
                                            deviceRecord.IsGigECamera = true;
                                            Integer nodemap_incompatibleDeviceIPAddress = tLNodeMap_Interface.GetNode<Integer>("IncompatibleGevDeviceIPAddress");
                                            // the device is not recognized, the IP address is not available, but MAC does
                                            if (nodemap_incompatibleDeviceIPAddress != null && nodemap_incompatibleDeviceIPAddress.IsReadable)
                                            {
                                                if (System.BitConverter.IsLittleEndian)
                                                {
                                                    byte[] bytes = System.BitConverter.GetBytes((uint)nodemap_incompatibleDeviceIPAddress.Value);
                                                    Array.Reverse(bytes);
                                                    deviceRecord.IPAddress = string.Join(".", bytes.Select(n => n.ToString()));
                                                }
                                                else
                                                {
                                                    deviceRecord.IPAddress = new IPAddress(BitConverter.GetBytes(nodemap_incompatibleDeviceIPAddress.Value)).ToString();
                                                }
                                            }
                                            else deviceRecord.IPAddress = "N/A";

                                            // Same byte-order conversion for the mask; when it
                                            // cannot be read, the mask stays unset.
                                            Integer nodemap_incompatibleDeviceSubnetMask = tLNodeMap_Interface.GetNode<Integer>("IncompatibleGevDeviceSubnetMask");
                                            // Again, device not recognized, the mask may not be available as well, but they may be useful
                                            if ((nodemap_incompatibleDeviceSubnetMask != null) && (nodemap_incompatibleDeviceSubnetMask.IsReadable))
                                            {
                                                if (System.BitConverter.IsLittleEndian)
                                                {
                                                    byte[] bytes = System.BitConverter.GetBytes((uint)nodemap_incompatibleDeviceSubnetMask.Value);
                                                    Array.Reverse(bytes);
                                                    deviceRecord.SubnetMask = string.Join(".", bytes.Select(n => n.ToString()));
                                                }
                                                else
                                                {
                                                    deviceRecord.SubnetMask = new IPAddress(BitConverter.GetBytes(nodemap_incompatibleDeviceSubnetMask.Value)).ToString();
                                                }
                                            }

                                            Integer nodemap_incompatibleDeviceMacAddress = tLNodeMap_Interface.GetNode<Integer>("IncompatibleGevDeviceMACAddress");
                                            if ((nodemap_incompatibleDeviceMacAddress != null) && nodemap_incompatibleDeviceMacAddress.IsReadable)
                                            {
                                                deviceRecord.MacAddress = UtilityClass.LongToMacAddressString(nodemap_incompatibleDeviceMacAddress.Value, false);
                                            }

                                            // Link speed is read from the interface node map and
                                            // stored as decimal text.
                                            IInteger linkSpeed = tLNodeMap_Interface.GetNode<IInteger>("DeviceLinkSpeed");
                                            if ((linkSpeed != null) && linkSpeed.IsReadable)
                                            {
                                                deviceRecord.LinkSpeed = linkSpeed.Value.ToString();

                                            }
                                            try
                                            {
                                                IPAddress camIP = IPAddress.Parse(deviceRecord.IPAddress);
                                                IPAddress hostIP = IPAddress.Parse(base1G.IPAddress);
                                                IPAddress subnetMask = IPAddress.Parse(base1G.SubnetMask);

                                                IPAddress camNetworkIPPortion = GetNetworkAddress(camIP, subnetMask);
                                                IPAddress hostNetworkIPPortion = GetNetworkAddress(hostIP, subnetMask);

                                                if (!camNetworkIPPortion.Equals(hostNetworkIPPortion))
                                                {
                                                    deviceRecord.BadSubnet = true;
                                                }
                                                else
                                                {
                                                    deviceRecord.BadSubnet = false;
                                                }

                                            }
                                            catch (Exception exp)
                                            {
                                                log.Debug(exp);
                                            }

                                        }
                                        else
                                        {
                                            // Non-GigE incompatible devices are treated as USB;
                                            // their link speed comes from the enumeration's
                                            // current entry text.
                                            deviceRecord.IsUSBCamera = true;
                                            IEnum linkSpeed = tLNodeMap_Interface.GetNode<IEnum>("DeviceCurrentSpeed");
                                            if ((linkSpeed != null) && linkSpeed.IsReadable)
                                            {
                                                deviceRecord.LinkSpeed = linkSpeed.Value.String;
                                            }
                                        }
                                    }
                                    catch (Exception exp)
                                    {
                                        log.Debug(exp);
                                    }
                                    // Counts as an updater only when the subnet is good and the
                                    // model string equals "Updater" exactly.
                                    if (!deviceRecord.BadSubnet)
                                    {
                                        if (deviceRecord.Model == "Updater")
                                        {
                                            deviceRecord.IsUpdater = true;
                                        }
                                    }
                                    // All records are assume to be incompatible
                                    deviceRecord.IsIncompatible = true;
                                    totalNumberofIncompatibleDevices++;
                                }
                                catch (Exception ex)
                                {
                                    log.Debug($"{interfaceInfo.InterfaceDisplayName} - Problem enumerating incompatible device at index {incompatibleIndex}.", ex);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Debug("Problem querying incompatible device.", ex);
                    }

                    #endregion
                    // Query camera device information before display them on the panel
                    _oryxDetected = false;

                    if (camList.Count > 0)
                    {
                        foreach (ManagedCamera camobj in camList)
                        {
                            try
                            {
                                INodeMap deviceNode = camobj.GetTLDeviceNodeMap();
                                DeviceInformation deviceInfo = new DeviceInformation(deviceNode);

                                // only checks the device that is being searched for
                                if (deviceInfo.DeviceID == _deviceIDToSearch)
                                {
                                    // Once the searched ID is seen, this stays true for the rest
                                    // of the refresh and ends the repeat loop after the current
                                    // pass.
                                    searchFound = true;
                                }

                                DeviceRecord deviceRecord = new DeviceRecord(deviceInfo.DeviceModelName, deviceInfo.DeviceID, "", false, base1G);
                                deviceRecord.FirmwareVersion = deviceInfo.DeviceFirmwareVersion;

                                
                                // The device's own transport type decides GigE or USB handling,
                                // independent of the interface record.
                                if (deviceInfo.DeviceTLType.ToLower() == "gev")
                                {
                                    deviceRecord.IsGigECamera = true;
                                    deviceRecord.IPAddress = deviceInfo.GevDeviceIPAddress;
                                    deviceRecord.SubnetMask = deviceInfo.GevDeviceSubnetMask;
                                    deviceRecord.MacAddress = deviceInfo.GecDeviceMacAddress;
                                    deviceRecord.IsFilterDriverInstalled = base1G.IsFilterDriverInstalled;

                                    // If the filter driver is installed, it will be trying to use a filter driver
                                    if (_isFilterDriverInstalled)
                                    {
                                        // Access mode NI or NA marks the camera as on a bad
                                        // subnet; RO and any other mode leave the flag as it was.
                                        switch (camobj.GetAccessMode())
                                        {
                                            case AccessMode.RO: // Read only
                                                {
                                                    break;
                                                }

                                            // Not implemented or not available: the GigEVisionInterface was not able to open the device
                                            case AccessMode.NI:
                                            case AccessMode.NA:
                                                {
                                                    deviceRecord.BadSubnet = true;
                                                    break;
                                                }
                                        }

                                        // The device driver supports GEV nodes, check the node "GevDeviceIsWrongSubnet"
                                        IBool isFirmwareFailureCondition = deviceNode.GetNode<IBool>("GevDeviceIsWrongSubnet");
                                        // When readable, this node overrides the access-mode
                                        // result in either direction.
                                        if ((isFirmwareFailureCondition != null) && (isFirmwareFailureCondition.IsReadable))
                                        {
                                            if (isFirmwareFailureCondition.Value)
                                            {
                                                // If no driver is installed and the camera registered as bad subnet, it cannot access the full node map
                                                // There for it will display the camera's subnet description incorrectly.
                                                deviceRecord.BadSubnet = true;
                                            }
                                            else
                                            {
                                                deviceRecord.BadSubnet = false;
                                            }
                                        }
                                    }

                                    try
                                    {
                                        // A missing link-speed node throws; this is logged and the
                                        // field stays empty.
                                        deviceRecord.LinkSpeed = deviceNode.GetNode<IInteger>("DeviceLinkSpeed").Value.ToString();
                                    }
                                    catch (Exception exp)
                                    {
                                        log.Debug(exp);
                                    }
                                }
                                else
                                {
                                    deviceRecord.IsUSBCamera = true;

                                    try
                                    {
                                        deviceRecord.LinkSpeed = deviceNode.GetNode<IInteger>("DeviceCurrentSpeed").Value.ToString();
                                    }
                                    catch (Exception exp)
                                    {
                                        log.Debug(exp);
                                    }
                                }

                                // Updater detection is skipped for bad-subnet cameras.
                                if (!deviceRecord.BadSubnet)
                                {
                                    IBool isUpdater = deviceNode.GetNode<IBool>("DeviceIsUpdater");
                                    if ((isUpdater != null) && (isUpdater.IsReadable))
                                    {
                                        if (isUpdater.Value)
                                        {
                                            deviceRecord.IsUpdater = true;
                                        }
                                    }
                                }

                                // A readable DeviceU3VProtocol node that is false marks the camera
                                // incompatible; when the node is absent or unreadable the flag is
                                // left alone.
                                IBool r = deviceNode.GetNode<IBool>("DeviceU3VProtocol");
                                if ((r != null) && (r.IsReadable))
                                {
                                    if (!r.Value)
                                    {
                                        deviceRecord.IsIncompatible = true;
                                    }
                                }


                                // Only cameras that got through all the queries above are added;
                                // an exception skips the camera, which is logged with the
                                // interface name.
                                deviceRecord.CameraObject = camobj;
                                _cameraList.Add(deviceRecord);
                                Notice(log, $"\"{deviceRecord.Model}{(String.IsNullOrEmpty(deviceRecord.Serial) ? "" : $" [SN:{deviceRecord.Serial}]")}\" has been detected on \"{deviceRecord.parent.Model}\".");

                                // If it exists, Oryx will be last
                                if (_oryxDetected == false)
                                {
                                    // Case-insensitive substring test on the model name.
                                    _oryxDetected = deviceRecord.Model.ToUpper().Contains("ORYX");

                                    // Don't prompt Oryx dialog for every refresh, only do it once
                                    if (_oryxDetected == true)
                                    {
                                        if (_settings.CameraSelectionControlPersistentSettings.ShowOryxInfo == true)
                                        {
                                            // Invoke is synchronous: the worker waits until the UI
                                            // thread has created and shown the window, which does
                                            // not block the UI.
                                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                                            {
                                                OryxInfoWindow oryxInfoDialog = new OryxInfoWindow();
                                                oryxInfoDialog.Show();
                                            }));
                                        }
                                    }
                                }
                            }
                            catch (SpinnakerException exp)
                            {
                                log.Error($"Error enumerating device on {base1G.Model}: {exp.Message}");
                            }
                            catch (Exception exp)
                            {
                                log.Error($"Error enumerating device on {base1G.Model}: {exp.Message}");
                            }
                        }
                    }
                    // Every interface that was not skipped ends up in this list, including ones
                    // without cameras.
                    if (base1G != null)
                    {
                        extraAdapterRecordList.Add(base1G);
                    }
                }

                // The pass counter goes 1, 2, 3 and the loop breaks once it passes 7, when the
                // searched ID was seen, or when no search was requested; each break clears the
                // search request. Example: with a search active and the device missing, passes 1
                // to 7 repeat and pass 8 breaks.
                if ((++extraEnumCount > 7) || searchFound || !_searchForCameraUponRefresh)
                {
                    _searchForCameraUponRefresh = false;
                    break;
                }

                // Scan again
                extraAdapterRecordList.Clear();
                _cameraList.Clear();
            } while (_searchForCameraUponRefresh);

            // Interface records go to the UI thread one by one, filling _adapterList before the
            // completion handler runs.
            foreach (DeviceRecord extra in extraAdapterRecordList)
            {
                // Report progress to refresh UI while reporting new devices to the main window
                worker.ReportProgress(0, extra);
            }

            // Third-party USB cameras are found through the driver control created by
            // RefreshCameraList; each key is then mapped to a parent adapter ID.
            DateTime u3vScanningTimeStart = DateTime.Now;
            // scan for third-party U3V devices.
            Dictionary<string, DeviceElement> u3v3rdPartyCameraDict = _devDriverControl.FindU3VCamerasWith3rdPartyDriver();

            var u3vScanningTimeSpan = DateTime.Now - u3vScanningTimeStart;
            timeProfileingResult.AppendLine($"Scaning 3rd party device took: {u3vScanningTimeSpan.TotalMilliseconds}ms");
            log.Debug($"Scaning 3rd party device took: {u3vScanningTimeSpan.TotalMilliseconds}ms");

            if (u3v3rdPartyCameraDict.Count > 0)
            {
                _camerasDetected = true;

                List<DeviceElement> unknownU3VDevice = new List<DeviceElement>();
                foreach (var deviceItem in u3v3rdPartyCameraDict)
                {
                    bool adapterFoundForDevice = false;
                    // An empty adapter ID, or one that matches no USB interface record, sends the
                    // device to the unknown group.
                    string adapterID = _devDriverControl.FindParentAdapterID(deviceItem.Key);
                    if (adapterID.Length > 0)
                    {
                        foreach (DeviceRecord adapterRecord in extraAdapterRecordList)
                        {
                            // Only USB interface records are candidates.
                            if (!adapterRecord.IsUSBAdapter)
                            {
                                continue;
                            }

                            DeviceInformation adapterInfo = new DeviceInformation(adapterRecord.AdapterInterface.GetTLNodeMap());

                            // Matches when the interface's ID, ignoring case, is contained in the
                            // adapter ID.
                            if (adapterID.ToLower().Contains(adapterInfo.InterfaceID.ToLower()))
                            {
                                adapterFoundForDevice = true;
                                // Created with the interface as parent; nothing else here holds
                                // it, so it reaches the tree only through that parent link.
                                // WrongDriver on a USB camera row is what enables the
                                // switch-driver command.
                                DeviceRecord record = new DeviceRecord(deviceItem.Value.device.Name, "", "", false, adapterRecord);
                                Notice(log, $"3rd-party device \"{deviceItem.Value.device.Name}\" has been detected.");

                                record.IsUSBCamera = true;
                                record.WrongDriver = true;
                                record.DeviceElementObject = deviceItem.Value;
                                break;
                            }
                        }
                    }
                    if (!adapterFoundForDevice)
                    {
                        unknownU3VDevice.Add(deviceItem.Value);
                    }
                }
                if (unknownU3VDevice.Count > 0)
                {
                    // Devices without a matching interface are grouped under one synthetic USB
                    // adapter record that has no interface object, and reported like the others.
                    DeviceRecord unknownAdapterRecord = new DeviceRecord($"Unknown U3V Devices", "", "", true, this._root);
                    unknownAdapterRecord.IsAdapter = true;
                    unknownAdapterRecord.IsUSB = true;
                    foreach (var device in unknownU3VDevice)
                    {
                        DeviceRecord thirdPartyDevice = new DeviceRecord(device.device.Name, "", "", false, unknownAdapterRecord);
                        Notice(log, $"Unknown U3V devices \"{device.device.Name}\" has been detected.");

                        thirdPartyDevice.WrongDriver = true;
                        thirdPartyDevice.IsUSB = true;
                        thirdPartyDevice.DeviceElementObject = device;
                    }
                    worker.ReportProgress(0, unknownAdapterRecord);
                }
            }
        }
        #endregion

        #region Utility Methods

        private NetworkInterface IdentifyNetworkInterface(NetworkInterface[] adapters, DeviceInformation interfaceInfo)
        {
            // Drops the first four characters of the interface ID and looks for the rest, ignoring
            // case, inside each adapter's physical address text. The first hit is returned; with
            // no hit the result is null.
            NetworkInterface adapter = null;

            // Trim the 'eth' prefix
            string macAddress = interfaceInfo.InterfaceID.Remove(0, 4);

            // Search for the match
            foreach (NetworkInterface a in adapters)
            {
                // PhysicalAddress.ToString gives hex digits without separators, so the trimmed ID
                // must be written the same way to match.
                if (a.GetPhysicalAddress().ToString().ToLower().Contains(macAddress.ToLower()))
                {
                    adapter = a;
                    break;
                }
            }

            return adapter;
        }

        #endregion

        #region Menu Event

        /// <summary>
        /// Copies device camera properties to the clipboard
        /// </summary>
        /// <param name="sender">The Copy Menu item object</param>
        /// <param name="e">Event arguments</param>
        private void Menu_Copy_Click(object sender, RoutedEventArgs e)
        {
            // Check tree view has device selected
            DeviceRecord theDevice;
            DeviceRecord temp;
            try
            {
                temp = (DeviceRecord)DeviceTreeView.SelectedItem;
                theDevice = temp;
            }
            catch
            {
                return;
            }

            // Check device is selected
            if ((theDevice == null) || (theDevice.CameraObject == null && theDevice.AdapterInterface == null))
            {
                return;
            }

            // Extract information from device specific NodeMap
            DevicePropertyWindow property = null;
            // Adapters describe their interface node map; cameras their device node map,
            // invalidated first so values are read again from the device instead of from cache.
            if (theDevice.IsAdapter)
            {// From Interface TL NodeMap

                property = new DevicePropertyWindow(theDevice.AdapterInterface.GetTLNodeMap(), false);
            }
            else
            {// From device TL NodeMap
                INodeMap nodeMap = theDevice.CameraObject.GetTLDeviceNodeMap();
                nodeMap.InvalidateNodes();
                property = new DevicePropertyWindow(nodeMap, true);
            }
            // Copy device information to clip board
            try
            {
                // The window is used only for its text and is not shown. A clipboard failure is
                // logged and rethrown as a new exception carrying its message.
                Clipboard.SetText(property.ToString());
            }
            catch (Exception exp)
            {
                log.Error("Error copying text to clipboard.", exp);
                throw new Exception($"Error copying text to clipboard. {exp.Message}");
            }
        }

        /// <summary>
        /// Starts a firmware update for a device in updater mode
        /// </summary>
        /// <param name="sender">the Updater Menu Item object</param>
        /// <param name="e">event arguments</param>
        private void MenuItemUpdater_Click(object sender, RoutedEventArgs e)
        {
            // Check tree view has device selected
            DeviceRecord theDevice;
            // Same flow as MenuItemUpdateFirmware_Click but without the in-use check: the starting
            // event is raised, the user confirms twice, and the update runs on a thread-pool
            // thread.
            try
            {
                theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
            }
            catch (Exception)
            {
                return;
            }

            // Check device is selected
            if ((theDevice == null) || (theDevice.CameraObject == null))
            {
                return;
            }

            // Notify client that invoked the updater
            if (OnDeviceFirmwareUpdateStarting != null)
            {
                CameraSelectionWindow.FirmwareUpdateEventArgs args = new CameraSelectionWindow.FirmwareUpdateEventArgs();
                args.IsStarting = true;
                args.IsFinished = false;
                args.ErrorMessage = "";
                args.Camera = theDevice.CameraObject;
                OnDeviceFirmwareUpdateStarting(this, args);
            }

            // Extract information for update
            INodeMap nodeMap = theDevice.CameraObject.GetTLDeviceNodeMap();
            nodeMap.InvalidateNodes();
            DeviceInformation info = new DeviceInformation(nodeMap);

            log.Debug($"{(String.IsNullOrEmpty(info.DeviceID) ? "" : $" [SN:{info.DeviceID}] ")}Performing firmware update");

            // Show confirmation dialog
            FirmwareUpdateConfirmationDialog dialog = new FirmwareUpdateConfirmationDialog(info);
            // The dialog is placed a third of the way across this control, measured from the
            // control's screen position.
            System.Windows.Point p = PointToScreen(new System.Windows.Point(0.0, 0.0));
            dialog.Left = p.X + (ActualWidth / 3);
            dialog.Top = p.Y - dialog.ActualHeight;
            dialog.ShowDialog();

            // If user cancelled, abort
            if (dialog.Cancelled)
            {
                return;
            }

            // Display secondary question
            MessageBoxResult result = System.Windows.MessageBox.Show($"WARNING. {Environment.NewLine}Do not connect or disconnect ANY cameras while updating firmware!{Environment.NewLine}Continue?",
                $"Firmware Update Notice for {info.DeviceDisplayName}", System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

            // If user cancelled, abort
            if (result != System.Windows.MessageBoxResult.Yes)
            {
                return;
            }

            // Remember the current device
            _deviceSelectedForUpdate = theDevice;
            // IsUpdating blocks the firmware command for this row until the completion handler
            // clears it.
            theDevice.IsUpdating = true;
            theDevice.FirmwareUpdateProgress = 0;

            // Create a new circular progress bar instance
            _circularProgressBar = new CircularProgressBar();

            // Set backup image in case updater cannot be found
            _circularProgressBar.Value = 0.0;
            _circularProgressBar.TopMessage = "Please wait...";
            _circularProgressBar.BottomMessage = $"Loading firmware for {info.DeviceModelName} ({info.DeviceID})";
            rootContainer.Content = _circularProgressBar;

            // Start update process
            _helper.Path = dialog.FilePath;
            _helper.Info = info;

            // Disable use of UI
            IsEnabled = false;
            // Blocks arrival and removal rescans and makes the refresh after the update wait for
            // the reboot.
            _updateInProgress = true;

            // ThreadProc receives the helper as its state; the completion callback re-enables the
            // control.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProc), _helper);
        }

        /// <summary>
        /// Displays a message box with device property information
        /// </summary>
        /// <param name="sender">the Properties Menu Item object</param>
        /// <param name="e">event arguments</param>
        private void Menu_Property_Click(object sender, RoutedEventArgs e)
        {
            // Check tree view has device selected
            DeviceRecord theDevice;
            try
            {
                theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
            }
            catch
            {
                return;
            }

            // Check device is selected
            if ((theDevice == null) || (theDevice.CameraObject == null && theDevice.AdapterInterface == null))
            {
                return;
            }

            // Show property window of interface
            if (theDevice.IsAdapter)
            {
                // Interface rows show the interface node map; camera rows show the device map
                // after invalidation. The window is not modal.
                DevicePropertyWindow window = new DevicePropertyWindow(theDevice.AdapterInterface.GetTLNodeMap(), false);

                System.Windows.Point p = PointToScreen(new System.Windows.Point(0.0, 0.0));
                window.Left = p.X + (ActualWidth / 3);
                window.Top = p.Y - window.ActualHeight;
                window.Show();

            }
            else
            {
                INodeMap nodeMap = theDevice.CameraObject.GetTLDeviceNodeMap();
                // Fill properties into window
                nodeMap.InvalidateNodes();
                DevicePropertyWindow window = new DevicePropertyWindow(nodeMap, true);

                System.Windows.Point p = PointToScreen(new System.Windows.Point(0.0, 0.0));
                window.Left = p.X + (ActualWidth / 3);
                window.Top = p.Y - window.ActualHeight;

                window.Show();

            }
        }

        #endregion

        #region Tree View

        /// <summary>
        /// Occurs when a tree node is right clicked and keyboard focus will be set to follow the mouse
        /// </summary>
        /// <param name="sender">TreeViewItem</param>
        /// <param name="e">MouseEventArgs</param>
        private void TreeViewItem_MouseRightButtonDown(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // SelectedItemChanged is detached around Focus so its handler does not run for this
            // item; marking the event handled keeps enclosing tree items from handling the same
            // click.
            TreeViewItem item = sender as TreeViewItem;
            if (item != null)
            {
                // Will set mouse focus but not change tree selection
                DeviceTreeView.SelectedItemChanged -= DeviceTreeView_SelectedItemChanged;
                item.Focus();
                DeviceTreeView.SelectedItemChanged += DeviceTreeView_SelectedItemChanged;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Occurs when a user clicks a tree node. A device is selected thus must be addressed.
        /// If the device doesn't have a bad setting attribute, the single click event will trigger.
        /// </summary>
        /// <param name="sender">Parent TreeView</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void DeviceTreeView_MouseLeftButtonDown(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DeviceRecord theDevice;
            try
            {
                // Tooltips are refreshed for the current selection before any filtering.
                theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
                UpdateTooltips();
            }
            catch (Exception exp)
            {
                log.Debug(exp);
                return;
            }

            if (theDevice == null)
            {
                return;
            }

            // Bad rows are not selected unless the fault is one the user can act on: NoCCP and
            // WrongDriver rows still become the selection.
            if (theDevice.IsBad && (!theDevice.NoCCP) && (!theDevice.WrongDriver))
            {
                return;
            }

            try
            {
                CurrentSelectedItem = (DeviceRecord)DeviceTreeView.SelectedItem;
                // The toolbar adapter menu binds to the selected record. This reads
                // CurrentSelectedItem back, so if the double-click guard rejected the assignment,
                // the previous record stays bound.
                toolbarAdapterMenuItem.DataContext = CurrentSelectedItem;
            }
            catch (Exception exp)
            {
                log.Debug(exp);
            }
        }

        /// <summary>
        /// Occurs when a tree node is double clicked and user chooses to connect to the device
        /// </summary>
        /// <param name="sender">TreeView</param>
        /// <param name="e">Event arguments</param>
        private void DeviceTreeView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DeviceRecord theDevice;
            try
            {
                theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
            }
            catch (Exception exp)
            {
                log.Debug(exp);
                return;
            }

            // Ensure that we have a selected device (weird that a double click couldn't do that)
            if (theDevice == null)
            {
                return;
            }

            // Ensure that this is not just an adapter or header (no camera instance)
            if ((theDevice.CameraObject == null && theDevice.AdapterInterface == null))
            {
                return;
            }

            // Ensure that we can actually do something with the device (it's not bogus)
            if (theDevice.IsBad)
            {
                return;
            }

            // Notify client
            if (OnDeviceDoubleClicked != null)
            {
                // Notify client
                CameraSelectionWindow.DeviceEventArgs args = new CameraSelectionWindow.DeviceEventArgs();
                // Same argument shape as a single click; the host handler runs later at
                // ApplicationIdle with a wait cursor.
                args.IsCamera = (!theDevice.IsAdapter);
                args.Interface = theDevice.AdapterInterface;
                args.Camera = theDevice.CameraObject;

                Dispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        try
                        {
                            Mouse.OverrideCursor = Cursors.Wait;
                            OnDeviceDoubleClicked(this, args);
                        }
                        catch (Exception ex)
                        {
                            log.Error("Problem executing double click event.", ex);
                        }
                        finally
                        {
                            Mouse.OverrideCursor = null;
                        }
                    }), DispatcherPriority.ApplicationIdle);

                // The treeview raises both single-clicked and double-clicked events
                // when the user clicks and double clicks in a short time.
                // Hence the following work-around
                _skipNextSingleClick = true;
                // Until the guard timer's next tick, at most 300 ms later, the CurrentSelectedItem
                // setter ignores assignments from the single-click path.
                _skipNextSingleClickTimer.Start();

                e.Handled = true;
            }
        }

        /// <summary>
        /// Occurs when a tree node is selected (The mouse down event doesn't change tree selection).
        /// </summary>
        /// <param name="sender">Parent TreeView</param>
        /// <param name="e">RoutedPropertyChangedEventArgs</param>
        private void DeviceTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Marking handled stops the routed change from reaching ancestors.
            UpdateTooltips();
            e.Handled = true;
        }

        private void MenuItemWrongDriver_Click(object sender, RoutedEventArgs e)
        {
            DeviceRecord theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
        }

        /// <summary>
        /// When the user uses the context menu to initialize the switch, 
        /// This method will notify the background worker to do force IP action; 
        /// Working thread will reference the argument to achcieve forcing IP
        /// It does not matter which menu item is clicked, since all use the same event and call the same function
        /// </summary>
        /// <param name="sender">The "Force IP" context menu</param>
        /// <param name="e">event arguments</param>
        private void MenuItemBadSubnet_Click(object sender, RoutedEventArgs e)
        {
            // Acts on the parent interface of the selected row: the force-IP worker receives that
            // record, so AutoForceIP runs on the interface node map.
            DeviceRecord theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;

            DeviceRecord header = theDevice.parent;

            // If no device is selected or the selected object if not a header object
            if (header == null)
            {
                return;
            }

            if (header.AdapterInterface == null)
            {
                return;
            }

            DeviceInformation info = new DeviceInformation(header.AdapterInterface.GetTLNodeMap());

            // A new worker for each request; its completion re-enables the control and rescans.
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += new ProgressChangedEventHandler(forceIPWorker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(forceIPWorker_RunWorkerCompleted);

            // Create a new circular progress bar instance
            _circularProgressBar = new CircularProgressBar();

            // Set backup image in case updater cannot be found
            _circularProgressBar.Value = 0.0;
            _circularProgressBar.TopMessage = "Please wait...";
            _circularProgressBar.BottomMessage = $"Start auto forcing IP on {info.InterfaceDisplayName}";
            rootContainer.Content = _circularProgressBar;

            // Disable use of UI
            IsEnabled = false;

            worker.DoWork += new DoWorkEventHandler(forceIPWorker_DoWork);
            worker.RunWorkerAsync(header);
        }

        #endregion

        #region Tool Bar

        // ShowAllColumns
        private void showAllColumns_Click(object sender, RoutedEventArgs e)
        {
            // select show serial column by default
            showSerialColumn.IsChecked = true;

            // select show device count column
            showDeviceCountColumn.IsChecked = true;

            // select shows ip column
            showIPAddressColumn.IsChecked = true;

            // select shows submask column
            showSubnetMaskColumn.IsChecked = true;
        }

        // HideAllColumns
        private void HideAllColumns()
        {
            showBusNumberColumn.IsChecked = false;
            showSerialColumn.IsChecked = false;
            showIPAddressColumn.IsChecked = false;
            showFirmwareVersionColumn.IsChecked = false;
            showLinkSpeedColumn.IsChecked = false;
            showSubnetMaskColumn.IsChecked = false;
            showDeviceCountColumn.IsChecked = false;
            showLinkSpeedColumn.IsChecked = false;
        }

        private void RefreshMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Ignored while a scan is already running.
            RefreshCameraList();
        }

        // if MenuItem of show toolbars is clicked, change the boolean value of toolbars' visibility
        private void ToggleMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's IsChecked value becomes the toolbar visibility.
            SetToolBarVisibility((sender as MenuItem).IsChecked);
        }

        #endregion

        #region Context Menu

        /// <summary>
        /// Shows the grid context menu when clicking outside of a device, otherwise
        /// sets up the device context menu options before it opens
        /// </summary>
        /// <param name="sender">Parent TreeView</param>
        /// <param name="e">Event arguments</param>
        private void DeviceTreeView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            try
            {
                UpdateTooltips();

                // A right-click on a Grid, rather than on a row, opens the separate grid menu and
                // keeps the tree menu closed.
                Grid grid = e.OriginalSource as Grid;
                if (grid != null)
                {
                    try
                    {
                        ContextMenu gridMenu = (ContextMenu)TryFindResource("gridContextMenu");
                        gridMenu.DataContext = this;
                        gridMenu.IsOpen = true;
                    }
                    catch (Exception exp)
                    {
                        log.Debug(exp);
                    }
                    e.Handled = true;
                    return;
                }

                if (e.OriginalSource == null)
                {
                    e.Handled = true;
                    return;
                }

                // When all three repair items are visible, the event is handled, which keeps the
                // tree menu from opening.
                if (MenuItemNoCCP.IsVisible && MenuItemBadSubnet.IsVisible && MenuItemWrongDriver.IsVisible)
                {
                    e.Handled = true;
                    return;
                }

                DeviceRecord theDevice;
                try
                {
                    theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
                }
                catch (Exception)
                {
                    MenuItemStartStop.Visibility = Visibility.Collapsed;
                    MenuItemDisconnect.Visibility = Visibility.Collapsed;
                    return;
                }

                // No device selected, or nothing to work on
                if ((theDevice == null) || (theDevice.CameraObject == null && theDevice.AdapterInterface == null) || (theDevice.IsBad))
                {
                    // Rows with no objects, or marked bad, hide both items.
                    MenuItemStartStop.Visibility = Visibility.Collapsed;
                    MenuItemDisconnect.Visibility = Visibility.Collapsed;
                    return;
                }

                // Start/stop appears only with a host handler and a camera; disconnect also needs
                // the camera to be initialized.
                if ((OnDeviceStartStop == null) || (theDevice.CameraObject == null))
                {
                    MenuItemStartStop.Visibility = Visibility.Collapsed;
                }
                else
                {
                    MenuItemStartStop.Visibility = Visibility.Visible;
                }

                if ((OnDeviceDisconnectCommandExecuted == null) || (theDevice.CameraObject == null))
                {
                    MenuItemDisconnect.Visibility = Visibility.Collapsed;
                }
                else if (theDevice.CameraObject.IsInitialized())
                {
                    MenuItemDisconnect.Visibility = Visibility.Visible;
                }
                else
                {
                    MenuItemDisconnect.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                log.Warn("Problem opening context menu.", ex);
            }
        }

        /// <summary>
        /// Notifies the client to start or stop acquisition on the selected device
        /// </summary>
        /// <param name="sender">The "Start/Stop" menu item or button</param>
        /// <param name="e">event arguments</param>
        private void MenuItemStartStop_Click(object sender, RoutedEventArgs e)
        {
            // The host handler decides whether to start or stop; this method only packs the
            // selected record's objects.
            if (OnDeviceStartStop != null)
            {
                DeviceRecord theDevice;
                try
                {
                    theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
                }
                catch (Exception)
                {
                    return;
                }

                if ((theDevice == null) || (theDevice.CameraObject == null))
                {
                    return;
                }

                CameraSelectionWindow.DeviceEventArgs args = new CameraSelectionWindow.DeviceEventArgs();
                args.IsCamera = (!theDevice.IsAdapter);
                args.Interface = theDevice.AdapterInterface;
                args.Camera = theDevice.CameraObject;
                OnDeviceStartStop(this, args);
            }
        }

        #endregion

        #region Work with 3rd party device info

        /// <summary>
        /// When the user uses the context menu to initialize the camera connection, this will fire. 
        /// It will notify the MainWindow class to do configure
        /// It does not matter which menu item is clicked, since all use the same event and call the same function
        /// </summary>
        /// <param name="sender">The "Configure" context menu</param>
        /// <param name="e">event arguments</param>
        /// <remarks>Note that this event is based on the OnDivecDoubleClick event in MainWindow</remarks>
        private void MenuItemConfigDevice_Click(object sender, RoutedEventArgs e)
        {
            // Adapters qualify as well: a row with only an interface sends IsCamera false and a
            // null camera.
            if (OnDeivceSelectedToConfig != null)
            {
                DeviceRecord theDevice;
                try
                {
                    theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
                }
                catch (Exception)
                {
                    return;
                }

                if ((theDevice == null) || (theDevice.CameraObject == null && theDevice.AdapterInterface == null))
                {
                    return;
                }

                CameraSelectionWindow.DeviceEventArgs args = new CameraSelectionWindow.DeviceEventArgs();
                args.IsCamera = (!theDevice.IsAdapter);
                args.Interface = theDevice.AdapterInterface;
                args.Camera = theDevice.CameraObject;
                OnDeivceSelectedToConfig(this, args);
            }
        }

        /// <summary>
        /// Launch the network interface configurator.
        /// The network interface configurator is for adapters and the GigEVision interface itself
        /// </summary>
        /// <param name="sender">The Menu drop down box</param>
        /// <param name="e">Event arguments</param>
        private void MenuItem_Adpater_IPChange_Click(object sender, RoutedEventArgs e)
        {
            // Check tree view has device selected
            DeviceRecord theDevice;
            try
            {
                theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
            }
            catch (Exception)
            {
                return;
            }

            // Check device is selected
            if (theDevice == null || theDevice.AdapterInterface == null)
            {
                return;
            }

            // Extract information for update
            DeviceInformation info = new DeviceInformation(theDevice.AdapterInterface.GetTLNodeMap());
            string macAddress = info.InterfaceID.Remove(0, 4); //remove the eth part, here we are using macAddress to indentify the connected network inferface....

            NetworkInterfaceControl childControl = new NetworkInterfaceControl();

            System.Windows.Window window = new System.Windows.Window();
            System.Windows.Controls.DockPanel dockPanel = new System.Windows.Controls.DockPanel();

            WindowsFormsHost host = new WindowsFormsHost();

            // The host adapter list is fetched on first use and kept for later openings.
            if (_adapters == null)
            {
                _adapters = NetworkInterface.GetAllNetworkInterfaces();
            }
            // May be null when no adapter matches; it is passed to SetAdapter as it is.
            NetworkInterface adapter = IdentifyNetworkInterface(_adapters, info);

            childControl.SetAdapter(adapter);

            host.Child = childControl;

            dockPanel.LastChildFill = true;
            dockPanel.Children.Add(host);
            window.Content = dockPanel;
            window.Title = $"Adapter Configuration - {theDevice.Model}";
            window.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // Modal; this handler waits until the window closes.
            window.ShowDialog();
        }

        /// <summary>
        /// Launch the filter driver configurator
        /// </summary>
        /// <param name="sender">The Parent Menu Drop down</param>
        /// <param name="e">Event arguments</param>
        private void MenuItem_FilterDriver_Click(object sender, RoutedEventArgs e)
        {
            // Check tree view has device selected
            DeviceRecord theDevice;
            try
            {
                theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
            }
            catch (Exception)
            {
                return;
            }

            // Check device is selected
            if (theDevice == null || theDevice.AdapterInterface == null)
            {
                return;
            }

            // The filter driver control is hosted in a WPF window through WindowsFormsHost.
            FilterDriverControl filterDriverConfProperty = new FilterDriverControl();

            System.Windows.Window filterDriverConfwindow = new System.Windows.Window();
            System.Windows.Controls.DockPanel dockPanel = new System.Windows.Controls.DockPanel();

            WindowsFormsHost host = new WindowsFormsHost();

            host.Child = filterDriverConfProperty;

            dockPanel.LastChildFill = true;
            dockPanel.Children.Add(host);
            filterDriverConfwindow.Content = dockPanel;
            filterDriverConfwindow.Title = $"Filter Driver Configuration - {theDevice.Model}";
            filterDriverConfwindow.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            filterDriverConfwindow.ResizeMode = ResizeMode.NoResize;
            filterDriverConfwindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // Closing the window rescans, because the filter-driver state feeds into the interface
            // and camera records.
            filterDriverConfwindow.Closed += Wnd_Closed;
            filterDriverConfwindow.ShowDialog();
        }

        // Refreshes the device tree view on closing
        private void Wnd_Closed(object sender, EventArgs e)
        {
            RefreshCameraList();
        }

        /// <summary>
        /// Launch the camera's own IP configurator
        /// </summary>
        /// <param name="sender">The Parent Menu Drop down</param>
        /// <param name="e">Event arguments</param>
        private void MenuItem_CamIPConfig_Click(object sender, RoutedEventArgs e)
        {
            // Check tree view has device selected
            DeviceRecord theDevice;
            try
            {
                theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
            }
            catch (Exception)
            {
                return;
            }

            // Check device is selected
            if ((theDevice == null) || (theDevice.CameraObject == null))
            {
                return;
            }

            // Form IP configuration dialog and parent
            MELREMEXDeviceControl ipConform = new MELREMEXDeviceControl();

            // The control is connected to the camera before the window is shown and disconnected
            // once the modal window closes, so the connection lasts as long as the dialog.
            System.Windows.Window window = new System.Windows.Window();
            System.Windows.Controls.DockPanel dockPanel = new System.Windows.Controls.DockPanel();
            WindowsFormsHost host = new WindowsFormsHost();

            // Update child camera information
            ipConform.Connect(theDevice.CameraObject, false);

            // Set as child of dock panel in window
            host.Child = ipConform;

            dockPanel.LastChildFill = true;
            dockPanel.Children.Add(host);
            window.Content = dockPanel;
            window.Title = $"Device IP Configuration - {theDevice.Model}";
            window.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            // Show window modally
            window.ShowDialog();

            // Clean up after child camera
            ipConform.Disconnect();
        }

        /// <summary>
        /// Launches the IP control configurator which will automatically select the appropriate
        /// IP controller depending on the device type
        /// </summary>
        /// <param name="sender">The Parent Menu Drop down</param>
        /// <param name="e">Event arguments</param>
        private void MenuItem_DeviceIPConfig_Click(object sender, RoutedEventArgs e)
        {
            // Check tree view has device selected
            DeviceRecord theDevice;
            try
            {
                theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
            }
            catch (Exception)
            {
                return;
            }

            // Check device is selected
            if ((theDevice == null) || (theDevice.CameraObject == null && theDevice.AdapterInterface == null))
            {
                return;
            }

            // Camera rows take priority: a row with both a camera and an interface opens the
            // camera dialog.
            if (theDevice.CameraObject != null)
            {
                MenuItem_CamIPConfig_Click(sender, e);
            }
            else
            {
                MenuItem_Adpater_IPChange_Click(sender, e);
            }

        }

        /// <summary>
        /// Called when a change driver action is invoked form the context menu item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">The selcted device</param>
        private void MenuItem_SwitchDriver_Click(object sender, RoutedEventArgs e)
        {
            // Check tree view has device selected
            DeviceRecord theDevice;
            try
            {
                theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
            }
            catch (Exception)
            {
                return;
            }

            // Check device is selected and that it is a U3V device
            if ((theDevice == null) || (!theDevice.IsUSBCamera))
            {
                return;
            }

            // Populates the driver control's lists on demand before a device is assigned to it.
            if (!_devDriverControl.UIReady)
            {
                _devDriverControl.PopulateControls();
            }

            // Third-party rows carry their DeviceElement; cameras found through the SDK are
            // identified by the device instance ID from their device node map.
            if (theDevice.DeviceElementObject != null)
            {
                _devDriverControl.SetDeviceElement(theDevice.DeviceElementObject);
            }
            else
            {
                // Get Device ID from Camera
                DeviceInformation info = new DeviceInformation(theDevice.CameraObject.GetTLDeviceNodeMap());

                // Set Device to driver control
                _devDriverControl.SetDeviceElement(info.DeviceInstanceId);
            }

            // A registered starting handler gets the chance to release the camera; if the record
            // and the camera both still report initialized afterwards, the switch ends without a
            // message. Without a handler, an initialized record gets a warning and the switch
            // ends.
            if (OnDeviceDriverSwitchStarting != null)
            {
                CameraSelectionWindow.DriverSwitchEventArgs args = new CameraSelectionWindow.DriverSwitchEventArgs();
                args.IsStarting = true;
                args.IsFinished = false;
                args.ErrorMessage = "";
                args.Camera = theDevice.CameraObject;
                args.DriverName = _devDriverControl.GetDeviceElement().driver.Name;
                args.DriverProvider = _devDriverControl.GetDeviceElement().driver.Provider;
                args.DriverVersion = _devDriverControl.GetDeviceElement().driver.Version;
                args.DriverDate = _devDriverControl.GetDeviceElement().driver.Date;

                OnDeviceDriverSwitchStarting(this, args);

                if ((theDevice.IsInitialized) && (theDevice.CameraObject.IsInitialized()))
                {
                    return;
                }
            }
            else
            {
                if (theDevice.IsInitialized)
                {
                    MessageBox.Show("WARNING: Device In Use!" + Environment.NewLine + Environment.NewLine + "Close any connections to this device before continuing driver switch.",
                        "Device In Use", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }

            // Set up driver dialog
            System.Windows.Window window = new System.Windows.Window();
            System.Windows.Controls.DockPanel dockPanel = new System.Windows.Controls.DockPanel();
            WindowsFormsHost host = new WindowsFormsHost();
            host.Child = _devDriverControl;

            // Display driver dialog
            dockPanel.LastChildFill = true;
            dockPanel.Children.Add(host);
            window.Content = dockPanel;
            window.Title = "Device Driver Configuration";
            window.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            // Manual placement: a third of the way across this control, measured from its screen
            // position.
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            System.Windows.Point p = PointToScreen(new System.Windows.Point(0.0, 0.0));
            window.Left = p.X + (ActualWidth / 3);
            window.Top = p.Y - window.ActualHeight;

            _devDriverControl.ParentWindow = window;

            try
            {
                // The control is disabled while the modal dialog runs; finally re-enables it and
                // raises the finished event even when showing the dialog throws.
                IsEnabled = false;
                // Show window modally
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                log.Debug(ex);
            }
            finally
            {
                IsEnabled = true;
                if (OnDeviceDriverSwitchFinished != null)
                {
                    CameraSelectionWindow.DriverSwitchEventArgs args = new CameraSelectionWindow.DriverSwitchEventArgs();
                    args.IsStarting = false;
                    args.IsFinished = true;
                    args.ErrorMessage = "";
                    args.Camera = theDevice.CameraObject;
                    args.DriverName = _devDriverControl.GetDeviceElement().driver.Name;
                    args.DriverProvider = _devDriverControl.GetDeviceElement().driver.Provider;
                    args.DriverVersion = _devDriverControl.GetDeviceElement().driver.Version;
                    args.DriverDate = _devDriverControl.GetDeviceElement().driver.Date;
                    OnDeviceDriverSwitchFinished(this, args);
                }
            }
        }


        /// <summary>
        /// Replaces the previous instance with a new USB driver control.
        /// </summary>
        private void InitializeDeviceDriverControl()
        {
            _devDriverControl = new DeviceDriverControl(SpinSwitchLibrary.InterfaceType.USB);
        }

        private void MenuItem_Adpater_ForceIP_Click(object sender, RoutedEventArgs e)
        {
            DeviceRecord theDevice;
            try
            {
                theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
            }
            catch (Exception)
            {
                return;
            }

            // If no device is selected or the selected object if not a header object
            if ((theDevice == null) || (theDevice.AdapterInterface == null) || (!theDevice.IsGigEAdapter))
            {
                return;
            }
            DeviceInformation info = new DeviceInformation(theDevice.AdapterInterface.GetTLNodeMap());
            log.Debug($"{(String.IsNullOrEmpty(info.DeviceID) ? "" : $" [SN:{info.DeviceID}] ")}Performing ForceIP");

            // set the cmd "force IP" each time.
            if (theDevice.CameraObject != null)
            {
                try
                {
                    INodeMap dedvice_nodemap = theDevice.CameraObject.GetTLDeviceNodeMap();

                    // When the camera's DeviceID is readable, the next scan repeats until a camera
                    // with that ID returns; otherwise no search is requested. An exception leaves
                    // the earlier search state as it was.
                    StringReg DeviceID = dedvice_nodemap.GetNode<StringReg>("DeviceID");
                    if ((DeviceID != null) && (DeviceID.IsReadable))
                    {
                        _deviceIDToSearch = DeviceID.Value;
                        _searchForCameraUponRefresh = true;
                    }
                    else
                    {
                        _searchForCameraUponRefresh = false;
                    }
                }
                catch (Exception exp)
                {
                    log.Debug($"{(String.IsNullOrEmpty(info.DeviceID) ? "" : $"[SN:{info.DeviceID}] ")}Error accessing device", exp);
                }
            }

            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += new ProgressChangedEventHandler(forceIPWorker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(forceIPWorker_RunWorkerCompleted);

            // Create a new circular progress bar instance
            _circularProgressBar = new CircularProgressBar();

            // Set backup image in case updater cannot be found
            _circularProgressBar.Value = 0.0;
            _circularProgressBar.TopMessage = "Please wait...";
            _circularProgressBar.BottomMessage = $"Start auto forcing IP on {info.InterfaceDisplayName}";
            rootContainer.Content = _circularProgressBar;

            // Disable use of UI
            IsEnabled = false;
            worker.DoWork += new DoWorkEventHandler(forceIPWorker_DoWork);
            // The selected adapter record is the worker's argument.
            worker.RunWorkerAsync(theDevice);
        }

        private void forceIPWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread. It uses the adapter's interface node map; only a record
            // without an interface falls back to the camera's node map, and a record with neither
            // throws inside the try, where it is logged.
            BackgroundWorker worker = sender as BackgroundWorker;
            DeviceRecord theDevice = e.Argument as DeviceRecord;
            // progress[0] becomes the top message and progress[1] the bottom message of the
            // progress bar.
            string[] progress = { string.Empty, string.Empty };

            if (theDevice == null)
            {
                return;
            }

            string result = "Problem encountered while forcing IP";
            string infomsg = "";
            try
            {
                DeviceInformation header = new DeviceInformation(theDevice.AdapterInterface.GetTLNodeMap());
                if (header != null)
                    infomsg = header.InterfaceDisplayName;
            }
            catch (Exception exp)
            {
                log.Debug("Error accessing InterfaceDisplayName.", exp);
            }

            // The first report carries no state, so only the bar value is set, to 0.
            worker.ReportProgress(0);
            try
            {
                if (theDevice.AdapterInterface != null)
                {
                    INodeMap adapterNodeMap = theDevice.AdapterInterface.GetTLNodeMap();
                    progress[0] = "Accessing NodeMap...";
                    progress[1] = $"Performing auto forcing IP on {infomsg}";
                    worker.ReportProgress(30, progress);

                    SpinnakerNET.GenApi.ICommand autoForceIPCmdNode = adapterNodeMap.GetNode<SpinnakerNET.GenApi.ICommand>("AutoForceIP");
                    // AutoForceIP runs only when the node exists and is readable.
                    if ((autoForceIPCmdNode != null) && (autoForceIPCmdNode.IsReadable))
                    {
                        progress[0] = "Executing command...";
                        progress[1] = $"Performing auto forcing IP on {infomsg}";
                        // Reported at 100 before Execute, so the bar is full while the command
                        // runs.
                        worker.ReportProgress(100, progress);
                        autoForceIPCmdNode.Execute();
                    }
                    else
                    {
                        progress[0] = "AutoForceIP unavailable for this interface";
                    }
                }
                else if (theDevice.CameraObject != null)
                {
                    INodeMap deviceNodeMap = theDevice.CameraObject.GetNodeMap();
                    progress[0] = "Accessing NodeMap...";
                    progress[1] = $"Performing auto forcing IP on {infomsg}";
                    worker.ReportProgress(30, progress);

                    SpinnakerNET.GenApi.ICommand autoForceIPCmdNode = deviceNodeMap.GetNode<SpinnakerNET.GenApi.ICommand>("AutoForceIP");
                    if ((autoForceIPCmdNode != null) && (autoForceIPCmdNode.IsReadable))
                    {
                        progress[0] = "Executing command...";
                        progress[1] = $"Performing auto forcing IP on {infomsg}";
                        worker.ReportProgress(100, progress);
                        autoForceIPCmdNode.Execute();
                    }
                    else
                    {
                        progress[0] = "AutoForceIP unavailable for this camera";
                    }
                }
                else
                {
                    log.Error("Invalid target for performing Auto Forcing IP");
                    throw new Exception("Invalid target for performing Auto Forcing IP");
                }
            }
            catch (Exception exp)
            {
                result = exp.Message;
                log.Error(exp);
            }
        }

        private void forceIPWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread whether or not the force IP worked; the rescan replaces the
            // progress bar with the tree or the message.
            IsEnabled = true;
            RefreshCameraList();
        }

        private void forceIPWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Values of 0, 30 and 100 go straight to the bar; a report without a string array
            // changes only the value.
            int count = e.ProgressPercentage;
            string[] progress = e.UserState as string[];

            _circularProgressBar.Value = count;
            if (progress != null)
            {
                _circularProgressBar.TopMessage = progress[0];
                _circularProgressBar.BottomMessage = progress[1];
            }
        }

        /// <summary>
        /// Starts the update 
        /// </summary>
        /// <param name="sender">Menu event</param>
        /// <param name="e">Event arguments</param>
        private void MenuItemUpdateFirmware_Click(object sender, RoutedEventArgs e)
        {
            // Check tree view has device selected
            DeviceRecord theDevice;
            try
            {
                theDevice = (DeviceRecord)DeviceTreeView.SelectedItem;
            }
            catch (Exception)
            {
                return;
            }

            // Check device is selected
            if ((theDevice == null) || (theDevice.CameraObject == null))
            {
                return;
            }

            // Sampled before the starting event so the code can tell whether the host released the
            // camera: if it was initialized and still is afterwards, the update is abandoned
            // silently.
            bool isInitialized = theDevice.CameraObject.IsInitialized();

            // Notify client that invoked the updater
            if (OnDeviceFirmwareUpdateStarting != null)
            {
                CameraSelectionWindow.FirmwareUpdateEventArgs args = new CameraSelectionWindow.FirmwareUpdateEventArgs();
                args.IsStarting = true;
                args.IsFinished = false;
                args.ErrorMessage = "";
                args.Camera = theDevice.CameraObject;
                OnDeviceFirmwareUpdateStarting(this, args);

                if (isInitialized)
                {
                    if (theDevice.CameraObject.IsInitialized())
                    {
                        return;
                    }
                }
            }
            else
            {
                // With no host handler an initialized camera cannot be released here, so the user
                // is warned and the update stops.
                if (isInitialized)
                {
                    MessageBox.Show("WARNING: Device In Use!" + Environment.NewLine + Environment.NewLine + "Close any connections to this device before " +
                        "continuing firmware update.", "Device In Use", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }


            // Extract information for update
            INodeMap nodeMap = theDevice.CameraObject.GetTLDeviceNodeMap();
            // Invalidated so that the IDs and versions in the dialog are read again from the
            // device.
            nodeMap.InvalidateNodes();
            DeviceInformation info = new DeviceInformation(nodeMap);

            log.Debug($"{(String.IsNullOrEmpty(info.DeviceID) ? "" : $" [SN:{info.DeviceID}] ")}Performing firmware update");

            // Show confirmation dialog
            FirmwareUpdateConfirmationDialog dialog = new FirmwareUpdateConfirmationDialog(info);
            System.Windows.Point p = PointToScreen(new System.Windows.Point(0.0, 0.0));
            dialog.Left = p.X + (ActualWidth / 3);
            dialog.Top = p.Y - dialog.ActualHeight;
            // Modal; Cancelled and FilePath are read once it closes.
            dialog.ShowDialog();

            // If user cancelled, abort
            if (dialog.Cancelled)
            {
                return;
            }

            // Display secondary question
            MessageBoxResult result = System.Windows.MessageBox.Show($"WARNING. {Environment.NewLine}Do not connect or disconnect ANY cameras while updating firmware!{Environment.NewLine}Continue?",
                $"Firmware Update Notice for {info.DeviceDisplayName}", System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Asterisk);

            // If user cancelled, abort
            if (result != System.Windows.MessageBoxResult.Yes)
            {
                return;
            }

            // Remember the current device
            _deviceSelectedForUpdate = theDevice;
            // IsUpdating disables the firmware command for this row until completion resets it.
            theDevice.IsUpdating = true;
            theDevice.FirmwareUpdateProgress = 0;

            // Create a new circular progress bar instance
            _circularProgressBar = new CircularProgressBar();

            // Set backup image in case updater cannot be found
            _circularProgressBar.Value = 0.0;
            _circularProgressBar.TopMessage = "Please wait...";
            _circularProgressBar.BottomMessage = $"Loading firmware for {info.DeviceModelName} ({info.DeviceID})";
            rootContainer.Content = _circularProgressBar;

            // Start update process
            _helper.Path = dialog.FilePath;
            _helper.Info = info;

            // Disable use of UI
            IsEnabled = false;
            // Until the post-update countdown ends, arrival and removal events do not rescan.
            _updateInProgress = true;

            // The helper is both the work and its state; this thread returns at once.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProc), _helper);
        }

        private void ThreadProc(object stateInfo)
        {
            // Runs on a thread-pool thread, named after the device ID.
            FirmwareUpdateHelper stateProcessor = (FirmwareUpdateHelper)stateInfo;
            Thread.CurrentThread.Name = $"ThreadPool: {stateProcessor.Info.DeviceID}";

            try
            {
                // On success the helper raises its own completion callback; an exception instead
                // calls UpdateHelper_UpdatedCompleted directly, with false and the exception
                // message.
                stateProcessor.DoFirmwareUpdate();
            }
            catch (Exception ex)
            {
                log.Warn(ex);
                UpdateHelper_UpdatedCompleted(false, _deviceSelectedForUpdate.Serial, ex.Message);
            }
        }

        private void UpdateHelper_UpdatedCompleted(bool success, String serial, String result)
        {
            // May be called from the update thread; all work is queued to the UI thread.
            DispatcherOperation retVal = Dispatcher.BeginInvoke(new Action(() =>
            {
                IsEnabled = true;

                // The failure text embeds the error from the helper or exception. Because
                // _updateInProgress is still true, the refresh started next shows this text above
                // the reboot countdown.
                _firmwareUpdateMessage = success ? "Device was updated successfully." :
                    $"A problem was encountered during firmware update.{Environment.NewLine}Error: {result}.{Environment.NewLine}Please power cycle the device and try again.";
                Notice(log, _firmwareUpdateMessage);

                // Call refresh without a forced firmware update to ensure the circular progress message gets used
                RefreshCameraList(true);

                // Clearing IsUpdating lets the firmware command be offered for this record again.
                _deviceSelectedForUpdate.IsUpdating = false;

                // Resets the bar, which the refresh has just replaced with the status message.
                _circularProgressBar.Value = 0.0;
                _circularProgressBar.BottomMessage = "";
                _circularProgressBar.TopMessage = "";
                if (OnDeviceFirmwareUpdateFinished != null)
                {
                    // Notify client
                    CameraSelectionWindow.FirmwareUpdateEventArgs args = new CameraSelectionWindow.FirmwareUpdateEventArgs();
                    args.IsStarting = false;
                    args.IsFinished = true;
                    args.IsSuccessful = success;
                    args.ErrorMessage = _firmwareUpdateMessage;
                    // The finished event reports the camera of the device that was updated.
                    args.Camera = _deviceSelectedForUpdate.CameraObject;
                    OnDeviceFirmwareUpdateFinished(this, args);
                }
            }), DispatcherPriority.Normal);
        }

        /// <summary>
        /// The latest helper message replaces the bottom text; logging happens on the calling
        /// thread.
        /// </summary>
        private void UpdateHelper_ReceiveUpdatorMessage(string serial, string message)
        {
            DispatcherOperation retVal = Dispatcher.BeginInvoke(new Action(() =>
            {
                _circularProgressBar.BottomMessage = message;
            }), DispatcherPriority.Normal);

            log.Debug($"Firmware update message: {serial} :: {message}");
        }

        /// <summary>
        /// The overall percentage drives the bar value and the action text becomes the bottom
        /// message.
        /// </summary>
        private void UpdateHelper_ProgressChanged(String serial, String action, int globalPercent, int currentPercent)
        {
            DispatcherOperation retVal = Dispatcher.BeginInvoke(new Action(() =>
            {
                _circularProgressBar.Value = (double)globalPercent;
                _circularProgressBar.BottomMessage = action;
            }), DispatcherPriority.Normal);

            log.Debug($"Firmware update progress: {serial} :Progress: {globalPercent}");
        }

        private System.Net.IPAddress GetNetworkAddress(System.Net.IPAddress address, System.Net.IPAddress subnetMask)
        {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();
            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                throw new ArgumentException("Lengths of IP address and subnet mask do not match.");
            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte)(ipAdressBytes[i] & subnetMaskBytes[i]);
            }
            return new System.Net.IPAddress(broadcastAddress);
        }

        private void UserControl_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // F5 does the same as the refresh menu item, and is ignored while a scan runs.
            if (e.Key == Key.F5)
            {
                RefreshCameraList();
            }
        }
        #endregion

        #region col sort

        private void sortSerialColumn_Click(object sender, RoutedEventArgs e)
        {
            // Sort options act like radio items: all are unchecked, then this one is checked.
            UncheckAllSortingOptions();
            sortSerialColumn.IsChecked = true;

            // Sorts the records from GetAllChildren, not only the root's direct children as
            // sortNone_Click does. Null serials sort first, then empty ones.
            IEnumerable<DeviceRecord> children = _root.GetAllChildren();

            // Sort the children by serial and apply alternating colors
            _sortedChildren = children.OrderBy(child => child.Serial);

            // Saves the old colors and repaints by enumerating the new query.
            ApplyNewRowColors();

            // The empty-list message's menu is hidden because the grid replaces the message.
            _message.ContextMenu.Visibility = Visibility.Collapsed;

            treeGrid.DataContext = _sortedChildren;
            rootContainer.Content = treeGrid;

            // checks the serial column by default
            if (!showSerialColumn.IsChecked)
            {
                showSerialColumn.IsChecked = true;
            }
        }

        private void sortDeviceCountColumn_Click(object sender, RoutedEventArgs e)
        {
            UncheckAllSortingOptions();
            sortDeviceCountColumn.IsChecked = true;


            IEnumerable<DeviceRecord> children = _root.GetAllChildren();

            // Sort the children by units and apply alternating colors
            _sortedChildren = children.OrderBy(child => child.DeviceIndexCount);

            // Example: counts 3, 1, 2 end up as 1, 2, 3; equal keys keep their previous relative
            // order, since OrderBy is stable.
            ApplyNewRowColors();

            _message.ContextMenu.Visibility = Visibility.Collapsed;

            treeGrid.DataContext = _sortedChildren;
            rootContainer.Content = treeGrid;

            // checks the device count column by default
            if (!showDeviceCountColumn.IsChecked)
            {
                showDeviceCountColumn.IsChecked = true;
            }
        }

        private void sortIPAddressColumn_Click(object sender, RoutedEventArgs e)
        {
            UncheckAllSortingOptions();
            sortIPAddressColumn.IsChecked = true;

            IEnumerable<DeviceRecord> children = _root.GetAllChildren();

            // Sort the children by IP address and apply alternating colors
            _sortedChildren = children.OrderBy(child => child.IPAddress);

            ApplyNewRowColors();

            _message.ContextMenu.Visibility = Visibility.Collapsed;

            treeGrid.DataContext = _sortedChildren;
            rootContainer.Content = treeGrid;

            // checks ip address column by default
            if (!showIPAddressColumn.IsChecked)
            {
                showIPAddressColumn.IsChecked = true;
            }
        }

        private void sortSubnetMaskColumn_Click(object sender, RoutedEventArgs e)
        {
            UncheckAllSortingOptions();
            sortSubnetMaskColumn.IsChecked = true;

            IEnumerable<DeviceRecord> children = _root.GetAllChildren();

            // Sort the children by subnet mask and apply alternating colors
            _sortedChildren = children.OrderBy(child => child.SubnetMask);

            // Masks sort as strings too; equal masks keep their order from GetAllChildren.
            ApplyNewRowColors();

            _message.ContextMenu.Visibility = Visibility.Collapsed;

            treeGrid.DataContext = _sortedChildren;
            rootContainer.Content = treeGrid;

            // checks subnet Mask column by default
            if (!showSubnetMaskColumn.IsChecked)
            {
                showSubnetMaskColumn.IsChecked = true;
            }
        }

        private void sortNone_Click(object sender, RoutedEventArgs e)
        {
            UncheckAllSortingOptions();
            sortNone.IsChecked = true;

            // Set each child to the original color
            if (_sortedChildren != null)
            {
                // Restores each record's color saved by the last ApplyNewRowColors; records
                // without a saved color keep their current one.
                foreach (DeviceRecord child in _sortedChildren)
                {
                    string color;
                    if (_colorDictionary.TryGetValue(child, out color))
                    {
                        child.RowColor = color;
                    }
                }
            }

            _message.ContextMenu.Visibility = Visibility.Collapsed;

            // Back to the default view: the root's direct children ordered by model, as after a
            // scan.
            ObservableCollection<DeviceRecord> children = _root.Items;

            _sortedChildren = children.OrderBy(child => child.Model);

            treeGrid.DataContext = _sortedChildren;

            rootContainer.Content = treeGrid;

            // checks the serial columns by default
            showSerialColumn.IsChecked = true;

            // hide device count, ip address, subnet mask columns
            showDeviceCountColumn.IsChecked = false;
            showIPAddressColumn.IsChecked = false;
            showSubnetMaskColumn.IsChecked = false;
        }

        private void ApplyNewRowColors()
        {
            // Saves each row's previous color, then alternates by position: index 0 White, 1
            // LightGray, 2 White, and so on. Dictionary.Add throws if the same record comes up
            // twice in the sorted sequence.
            _colorDictionary.Clear();

            int count = 0;
            foreach (var child in _sortedChildren)
            {
                _colorDictionary.Add(child, child.RowColor);

                // count++ tests the value before the increment, so the first row, at 0, takes the
                // else branch.
                if (count++ % 2 != 0)
                {
                    child.RowColor = "LightGray";
                }
                else
                {
                    child.RowColor = "White";
                }
            }
        }

        private void UncheckAllSortingOptions()
        {
            sortSerialColumn.IsChecked = false;
            sortDeviceCountColumn.IsChecked = false;
            sortIPAddressColumn.IsChecked = false;
            sortSubnetMaskColumn.IsChecked = false;
            sortNone.IsChecked = false;
        }

        #endregion

        #region ContextMenu

        // Adjust toolbar style
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Template parts are looked up by name and changed only when found, so a template
            // without them is left unchanged.
            ToolBar toolBar = sender as ToolBar;
            // Hide the Overflow button
            var overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
            // Hide the back plate rendered by the toolBar main Panel
            var mainPanelBorder = toolBar.Template.FindName("MainPanelBorder", toolBar) as FrameworkElement;
            if (mainPanelBorder != null)
            {
                mainPanelBorder.Margin = new Thickness();
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Brings up GetFc2 for download.
        /// </summary>
        /// <param name="sender">The MELREMEX command drop down parent</param>
        /// <param name="e">The event args</param>
        private void MenuItemGetFC2_Click(object sender, RoutedEventArgs e)
        {
            // Opens the address through the shell's default handler.
            System.Diagnostics.Process.Start("https://www.vendor.example/flycapture-sdk");
        }
        #endregion

        #region Initialization

        private void toolbarAdapterMenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                // Uses CurrentSelectedItem rather than the tree selection, with the same
                // start/stop rule as the tree's context menu.
                if (e.OriginalSource == null)
                {
                    e.Handled = true;
                    return;
                }

                DeviceRecord theDevice;
                try
                {
                    theDevice = CurrentSelectedItem;
                }
                catch (Exception)
                {
                    ToolbarMenuItemStartStop.Visibility = Visibility.Collapsed;
                    return;
                }

                // If no device is selected, it has nothing to work on or it is bad, then return
                if ((theDevice == null) || (theDevice.CameraObject == null && theDevice.AdapterInterface == null) || (theDevice.IsBad))
                {
                    ToolbarMenuItemStartStop.Visibility = Visibility.Collapsed;
                    return;
                }

                // Ensure that we have stuff to work on
                if ((OnDeviceStartStop == null) || (theDevice.CameraObject == null))
                {
                    ToolbarMenuItemStartStop.Visibility = Visibility.Collapsed;
                }
                else
                {
                    ToolbarMenuItemStartStop.Visibility = Visibility.Visible;
                }

            }
            catch (Exception ex)
            {
                log.Warn(ex);
            }
        }

        internal bool SelectDeviceBySerialNumber(string serial)
        {
            // False for an empty list or when no serial matches. Only _cameraList is searched, so
            // adapter rows cannot be selected this way; on the first match the other rows'
            // IsSelected flags are cleared before this one is set, and the result is true.
            if (_cameraList == null || _cameraList.Count == 0)
            {
                return false;
            }
            else
            {
                foreach (DeviceRecord item in _cameraList)
                {
                    if (item.Serial == serial)
                    {
                        CurrentSelectedItem = item;
                        // Clear all first, or else all items that were highlighted will retain the highlight
                        foreach (DeviceRecord clearItem in _cameraList)
                        {
                            clearItem.IsSelected = false;
                        }
                        item.IsSelected = true;
                        // The final CurrentSelectedItem is whatever the tree reports as selected
                        // at this point, which may differ from the matched record.
                        CurrentSelectedItem = (DeviceRecord)DeviceTreeView.SelectedItem;
                        return true;
                    }
                }
                return false;
            }
        }
        #endregion

        private void UpdateTooltips()
        {
            // These assignments only raise change notifications; the getters rebuild the text from
            // the current selection.
            CopyButtonTooltip = "";
            PropertyButtonTooltip = "";
        }

        public static void Notice(log4net.ILog log, object message, Exception ex = null)
        {
            // ILog has no Notice method, so the message is logged through the underlying logger at
            // log4net's Notice level, which lies between Info and Warn.
            log.Logger.Log(null, log4net.Core.Level.Notice, message, ex);
        }
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only during a firmware update, when the progress bar is on screen; the change is
            // queued so it applies after the resize.
            if (_updateInProgress)
            {
                // Nudging the progress value forces the progress control to repaint
                try
                {
                    DispatcherOperation retVal = Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Adding 0.01 barely changes the shown percentage but still counts as a
                        // value change.
                        _circularProgressBar.Value += 0.01;
                        _circularProgressBar.BottomMessage = _circularProgressBar.BottomMessage;
                    }), DispatcherPriority.Normal);
                }
                catch (Exception exp)
                {
                    log.Debug(exp.Message);
                }
            }
        }

        private void rootContainer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Scroll the container directly so the wheel also works over the tree views
            ScrollViewer scrollView = (ScrollViewer)sender;
            // Delta is positive when the wheel turns away from the user, so subtracting it scrolls
            // up: offset 300 with delta 120 becomes 180. Handling the preview event keeps inner
            // controls from scrolling as well.
            scrollView.ScrollToVerticalOffset(scrollView.VerticalOffset - e.Delta);

            e.Handled = true;
        }
    }
}
