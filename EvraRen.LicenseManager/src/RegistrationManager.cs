using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Timers;
using log4net;
using EvraRen.Utilities;

namespace EvraRen.LicenseManager
{
    /// <summary>
    /// Singleton MEF class.
    /// </summary>
    public sealed class RegistrationManager : SingleInstanceClass<RegistrationManager>, IDisposable
    {
        /// <summary>
        /// Logger name is taken from this class by reflection, so it stays correct if the class is
        /// renamed.
        /// </summary>
        private static readonly ILog _log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Volume label used to find the OEM USB key. ChangeLicenseTypesAndSave searches for it
        /// again, so both must find the same drive.
        /// </summary>
        public const string UsbKeyDriveVolumeName = "MERCURY-OEM";

        private static RegistrationManager _instance;

        private readonly AggregateCatalog _catalog;
        private readonly CompositionContainer _container;

        readonly SentinelHasp _sentinelHasp = new SentinelHasp();
        private Timer _sentinelHaspCheckTimer;
        private DriveVolumeChangeNotifier _usbKeyRemovalNotifier;

        readonly string _licenseFileDirectory;
        readonly Version _implicitLicenseVersion;
        readonly string _versionedLicenseFileName;
        private LicenseInfo _currentLicense;
        private ComputerHardwareInfo _hwInfo;

        /// <summary>
        /// private constructor.
        /// </summary>
        private RegistrationManager(Version implicitVersion)
        {
            _implicitLicenseVersion = implicitVersion;
            Version versionToLookFor = implicitVersion ?? Assembly.GetEntryAssembly().GetName().Version;
            _versionedLicenseFileName = GetLicenseFileName(versionToLookFor);
            // Per-user local application data folder; the computer-bound license file lives here.
            _licenseFileDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            string directoryString = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The mapper comes from assemblies named Licensing.*.dll beside this one. ComposeParts
            // needs exactly one ILicenseMapper export; with none or several it throws and the
            // constructor fails.
            _catalog = new AggregateCatalog(new DirectoryCatalog(directoryString, "Licensing.*.dll"));
            _container = new CompositionContainer(_catalog);
            _container.ComposeParts(this);
        }

        /// <summary>
        /// Singleton MEF class instance.
        /// </summary>
        public static RegistrationManager Instance
        {
            get
            {
                // No lazy creation here, because the constructor needs the version passed to
                // CreateInstance.
                if (_instance == null)
                {
                    throw new InvalidOperationException("CreateInstance() must be called first.");
                }

                return _instance;
            }
        }

        #region Properties

        private string LocalLicenseFilePath
        {
            get { return _licenseFileDirectory + "\\" + _versionedLicenseFileName; }
        }

        private ComputerHardwareInfo HwInfo
        {
            get
            {
                // Hardware info is gathered on first use and then reused for the life of this
                // instance.
                if (_hwInfo == null)
                {
                    _hwInfo = new ComputerHardwareInfo();
                }
                return _hwInfo;
            }
        }

        /// <summary>
        /// Currently loaded license.
        /// </summary>
        public LicenseInfo CurrentLicense
        {
            get { return _currentLicense; }
            private set
            {
                // Assigning null clears the license but does not reinitialize the mapper, so
                // features keep the last non-null license's settings.
                _currentLicense = value;
                if (value != null)
                {
                    CurrentMapper.Initialize(value.AppLicenseType, value.ModuleLicenseTypes);
                }
            }
        }

        /// <summary>
        /// License mapper, which reads the license loaded in the CurrentLicense property, and decides which features
        /// of the program are enabled, and which not.
        /// </summary>
        [Import(typeof(ILicenseMapper))]
        public ILicenseMapper CurrentMapper { get; private set; }

        #endregion // Properties

        /// <summary>
        /// The license is detached from the HASP clock before the HASP session is logged out.
        /// </summary>
        void IDisposable.Dispose()
        {
            _container.Dispose();
            _catalog.Dispose();

            if (CurrentLicense != null)
            {
                CurrentLicense.SetTamperproofTimeProvider(null);
            }

            _sentinelHasp.Disconnect();
            if (_sentinelHaspCheckTimer != null)
            {
                _sentinelHaspCheckTimer.Stop();
                _sentinelHaspCheckTimer.Dispose();
                _sentinelHaspCheckTimer = null;
            }
        }

        #region Instance methods

        /// <summary>
        /// Creates the instance that can then be accessed through the `Instance` property.
        /// </summary>
        public static void CreateInstance(Version implicitVersion = null)
        {
            // A second call throws rather than replacing the instance; call DisposeInstance first.
            if (_instance != null)
            {
                throw new InvalidOperationException("CreateInstance() has already been called.");
            }

            _instance = new RegistrationManager(implicitVersion);
        }

        public static string GetLicenseFileName(Version version)
        {
            // Example: version 3.2 gives "license_v3_2.mrt"; build and revision are ignored, so
            // all 3.2.x builds share one file.
            return String.Format("license_v{0}_{1}.mrt", version.Major, version.Minor);
        }

        /// <summary>
        /// Loads a license deemed as the current one based on whichever of USB key (containing OEM license),
        /// or hidden FS storage (containing regular full license) is active and detected.
        /// </summary>
        public void LoadApplicableLicense()
        {
            // First, look for the License Key (Sentinel HASP).
            if (_sentinelHasp.Connect())
            {
                // Sources are tried in order: HASP, then OEM USB key, then local file. The first
                // one that leaves CurrentLicense set wins, and each loader clears it first.
                LoadPortableLicenseFromSentinelHaspIfAny();
                if (CurrentLicense != null)
                {
                    // Check if user removed the Sentinel HASP key from the USB slot at regular intervals.
                    _sentinelHaspCheckTimer = new Timer(30000);
                    _sentinelHaspCheckTimer.Elapsed += (s, e) =>
                    {
                        // Stopped during the handler so a slow HASP call cannot overlap the next
                        // tick; restarted at the end. System.Timers.Timer runs this on a
                        // thread-pool thread, so LicenseKeyRemoved subscribers are called off the
                        // UI thread.
                        _sentinelHaspCheckTimer.Stop();
                        bool isKeyPresent = _sentinelHasp.IsConnected;
                        if (!isKeyPresent)
                        {
                            // A reconnect attempt covers a key that was pulled and reinserted
                            // between ticks.
                            isKeyPresent = _sentinelHasp.Connect();
                            if (!isKeyPresent)
                            {
                                // If key was present, and now no longer is.
                                LicenseKeyRemoved.SafeInvoke(this);
                            }
                        }

                        // Runs even when removal was already reported; GetHaspId then returns
                        // null, so the event can be raised twice in one tick.
                        if (!CurrentLicense.IsHardwareValid(null, _sentinelHasp.GetHaspId(), null))
                        {
                            // If key was swapped with another (e.g. in system of multiple keys).
                            LicenseKeyRemoved.SafeInvoke(this);
                        }

                        _sentinelHaspCheckTimer.Start();
                    };
                    _sentinelHaspCheckTimer.Start();
                    return;
                }
            }
            // Also reached when the HASP connected but gave no valid license; the status code is
            // then the one from the last HASP call.
            _log.Info(string.Format("Failed to connect to Sentinel HASP. (status code: {0})", _sentinelHasp.LastStatusCode));

            // Second, look for a USB key with an OEM license.
            var search = USBDriveSerialNumber.Search(UsbKeyDriveVolumeName);
            // Null means no drive with that volume label was found.
            if (search != null)
            {
                LoadPortableLicenseFromUsbKeyIfAny(search.LogicalDiskId, search.UsbId);
                if (CurrentLicense != null)
                {
                    DeleteUsbKeyRemovalNotifierIfAny();
                    // QueryRemove notifies when removal of that drive is requested.
                    _usbKeyRemovalNotifier = new DriveVolumeChangeNotifier(DriveVolumeChangeNotifierEventType.QueryRemove, search.LogicalDiskId);
                    _usbKeyRemovalNotifier.VolumeChanged += (s, e) =>
                    {
                        // When user removes the USB key, subscribers are notified.
                        LicenseKeyRemoved.SafeInvoke(this);
                    };
                    return;
                }
            }

            // Finally, load a reguler license from this machine hidden storage.
            LoadLocalLicenseFromHiddenStorageIfAny();
        }

        private void DeleteUsbKeyRemovalNotifierIfAny()
        {
            if (_usbKeyRemovalNotifier != null)
            {
                _usbKeyRemovalNotifier.Dispose();
                _usbKeyRemovalNotifier = null;
            }
        }

        /// <summary>
        /// Load the local license (not the OEM one) from hidden storage, if there is one, AND
        /// it applies to the hardware of this computer.
        /// </summary>
        private void LoadLocalLicenseFromHiddenStorageIfAny()
        {
            CurrentLicense = null;
            var license = LoadValidHiddenLicenseIfAny(LocalLicenseFilePath);
            // Null covers a missing file, an invalid license and a load error alike.
            if (license == null)
            {
                _log.Info("Failed to load a local license.");
                return;
            }

            // Only act on licenses with a valid hardware specification matching this PC hardware.
            if (!license.IsHardwareValid(HwInfo, null, null))
            {
                _log.Warn("The local license is incompatible with the connected HW!");
                return;
            }

            // Reached only when the hardware matches. The file is rewritten at once to record this
            // open time.
            CurrentLicense = license;
            WriteCurrentLicenseWithUpdatedDateToHiddenStorage();
        }

        private void LoadPortableLicenseFromSentinelHaspIfAny()
        {
            CurrentLicense = null;
            byte[] binaryData = _sentinelHasp.Read();
            // Read returns null when connecting, reading the file size or reading the data fails.
            if (binaryData == null)
            {
                _log.Warn("Failed to read binary data from Sentinel HASP! (status code: " + _sentinelHasp.LastStatusCode + ")");
                return;
            }

            // Partial load and decrypt of binary data to decide exactly what initializer we need to use.
            // Done in this unusual impractical way because the cast from Sentinel HASP time to DateTime
            // would result in a time loss of 24 hours, thus throwing off all computations accurate to the day.

            int? daysToExpire;
            // daysToExpire has a value only when the data still holds days counted from first use
            // rather than a fixed date.
            var license = LicenseInfo.ImportFromBinaryData(binaryData, out daysToExpire);
            if (license == null)
            {
                _log.Warn("Failed to decode binary data retrieved from Sentinel HASP!");
                return;
            }

            // Try to get the time from Sentinel HASP.
            var initialTimepoint = _sentinelHasp.GetTamperproofTime();

            // If days to expire is present in binary data, new expiration date needs
            // to be computed using the time retrieved from Sentinel HASP.
            if (daysToExpire.HasValue)
            {
                // Days are counted from the HASP clock date when it can be read, else from the
                // local date. Time of day is dropped, e.g. 30 days from the date at 17:00 gives
                // midnight 30 days later.
                license.ExpirationDate = (initialTimepoint.HasValue ? initialTimepoint.Value.Date : DateTime.Today).AddDays(daysToExpire.Value);
            }

            if (initialTimepoint != null)
            {
                // The license was initialized using the time of the Sentinel HASP.

                // Tell the license to use the Sentinel HASP to get the date.
                license.SetTamperproofTimeProvider(_sentinelHasp);
            }

            // Checked only after the expiration date is computed, because a first-use license has
            // no date until then.
            if (!license.IsLicenseValid(_implicitLicenseVersion))
            {
                return;
            }

            // Confirm ID in the binary data and the one retrieved form the Sentinel HASP are the same.
            if (!license.IsHardwareValid(null, _sentinelHasp.GetHaspId(), null))
            {
                _log.Warn("The ID of Sentinel HASP is invalid!");
                return;
            }

            // Written back only after all checks pass, so a rejected license keeps its relative
            // days. If the write does not succeed, the next load computes the date again from the
            // days.
            if (daysToExpire.HasValue)
            {
                // Replace the binary data on the Sentinel HASP by exporting it again,
                // but this time using the expiration date instead of relative days to expire.
                var dataToStore = license.ExportToBinaryData(null);
                _sentinelHasp.Write(dataToStore);
            }

            CurrentLicense = license;
        }

        private void LoadPortableLicenseFromUsbKeyIfAny(string usbKeyDrive, string usbKeyId)
        {
            CurrentLicense = null;
            // Same versioned file name as the local license, read from the root of the USB drive.
            var fileContent = LoadValidHiddenLicenseIfAny(usbKeyDrive + "\\" + _versionedLicenseFileName);
            if (fileContent == null)
            {
                // No license, nothing to do..
                return;
            }

            // Only the USB serial is compared; computer hardware and HASP ID are not checked here.
            if (!fileContent.IsHardwareValid(null, null, usbKeyId))
            {
                // License does not match to USB registered to the OEM.
                return;
            }

            CurrentLicense = fileContent;
        }

        /// <summary>
        /// Loads the license if there is one.
        /// </summary>
        private LicenseInfo LoadValidHiddenLicenseIfAny(string licenseFilePath)
        {
            if (!File.Exists(licenseFilePath))
            {
                _log.Info("No local license found.");
                return null;
            }

            try
            {
                // Visibility SHOULD be disabled, BUT the file was perhaps not created by us!
                // So it will be set to hidden after the license information is read.
                LicenseInfo licenseFromFile;
                using (new HiddenFileReadWriteEnabler(licenseFilePath))
                {
                    // Any exception from loading or validating is logged and gives null, so a
                    // corrupt file behaves like a missing one.
                    licenseFromFile = LicenseInfo.Load(licenseFilePath);
                    if (licenseFromFile.IsLicenseValid(_implicitLicenseVersion))
                    {
                        return licenseFromFile;
                    }
                    _log.Warn("Loaded license is not valid.");
                }
            }
            catch (Exception ex)
            {
                _log.Error("License initialization failed!", ex);
            }

            return null;
        }

        /// <summary>
        /// Do not call except after a valid license file has been read.
        /// </summary>
        private void WriteCurrentLicenseWithUpdatedDateToHiddenStorage()
        {
            // Precondition: CurrentLicense is not null.
            using (new HiddenFileReadWriteEnabler(LocalLicenseFilePath))
            {
                // The open time changes in memory even if the save fails. Only IOException is
                // caught; other errors, e.g. UnauthorizedAccessException, reach the caller.
                CurrentLicense.UpdateLastOpenDateTime();

                try
                {
                    CurrentLicense.Save(LocalLicenseFilePath);
                }
                catch (IOException ex)
                {
                    _log.Error("Save license to file failed!", ex);
                }
            }
        }

        /// <summary>
        /// Imports a new license stored in a file.
        /// </summary>
        public bool ImportLicenseFile(string licenseFilePath)
        {
            // Load exceptions are not caught here. False is returned only for a license that loads
            // but is rejected.
            var newLicense = LicenseInfo.Load(licenseFilePath);
            if (!newLicense.IsLicenseValid(_implicitLicenseVersion))
            {
                _log.Warn("License file is invalid.");
                return false;
            }

            // HASP-bound licenses are only read from the key itself, never from a file.
            if (newLicense.BoundHWType == LicenseBoundHardwareType.SentinelHaspBound)
            {
                _log.Warn("Specified license file is a Sentinel HASP Key License, thus cannot be imported.");
                return false;
            }

            if (!newLicense.IsHardwareValid(HwInfo, null, null))
            {
                _log.Warn("Specified license file contains HW specification which does not correspond to this PC.");
                return false;
            }

            // Take the value of current license, if there is any.
            if (CurrentLicense != null)
            {
                // Keeps the last open time, so importing does not reset it.
                newLicense.LastOpenDateTime = CurrentLicense.LastOpenDateTime;
            }

            // Setting the license reinitializes the mapper before the file is written.
            CurrentLicense = newLicense;
            WriteCurrentLicenseWithUpdatedDateToHiddenStorage();

            var msg = String.Format("New License imported.\n\tlicense: {0}\n\tmodules: {1}\n\tdesignation: {2}\n\tRemaining days: {3}"
                , CurrentLicense.AppLicenseType, CurrentLicense.ModuleLicenseTypes, CurrentLicense.LicenseDesignation, CurrentLicense.RemainingDays);
            _log.Info(msg);
            return true;
        }

        public event EventHandler LicenseKeyRemoved;

        public static void DisposeInstance()
        {
            if (_instance == null)
            {
                throw new InvalidOperationException("Instance already disposed.");
            }

            ((IDisposable)_instance).Dispose();
            // Cleared after Dispose so that CreateInstance may be called again.
            _instance = null;
        }

        /// <summary>
        /// Changes application and module licensing type of the currently active license,
        /// and updates the license on disk if possible.
        /// 
        /// This is available to change on demand only for the testing licenses.
        /// </summary>
        public void ChangeLicenseTypesAndSave(AppLicenseType appLicenseType, ModuleLicenseType moduleLicenseTypes)
        {
            if (CurrentLicense == null)
            {
                throw new InvalidOperationException("There is no license present!");
            }

            if (CurrentLicense.LicenseDesignation != LicenseDesignation.TestingOnly)
            {
                throw new NotSupportedException("Only testing licenses may have their types changed.");
            }

            // Types change in memory before the save, and stay changed if the save throws.
            CurrentLicense.AppLicenseType = appLicenseType;
            CurrentLicense.ModuleLicenseTypes = moduleLicenseTypes;

            switch (CurrentLicense.BoundHWType)
            {
                case LicenseBoundHardwareType.ComputerHWBound:
                {
                    WriteCurrentLicenseWithUpdatedDateToHiddenStorage();
                    break;
                }

                case LicenseBoundHardwareType.UsbKeyBound:
                {
                    var driveInfo = USBDriveSerialNumber.Search(UsbKeyDriveVolumeName);
                    if (driveInfo == null)
                    {
                        throw new InvalidOperationException();
                    }

                    // The file name comes from the license's AppVersion, which can differ from the
                    // name used when loading.
                    var fileName = driveInfo.LogicalDiskId + "\\" + GetLicenseFileName(CurrentLicense.AppVersion);
                    using (new HiddenFileReadWriteEnabler(fileName))
                    {
                        CurrentLicense.Save(fileName);
                    }
                    break;
                }

                case LicenseBoundHardwareType.SentinelHaspBound:
                    byte[] binaryData = CurrentLicense.ExportToBinaryData(null);
                    _sentinelHasp.Write(binaryData);
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        #endregion // Instance methods
        #region License wrappers

        /// <summary>
        /// All wrappers ask the mapper, so they reflect the last non-null license passed to
        /// Initialize.
        /// </summary>
        public bool IsTestRigModuleActive { get { return CurrentMapper.GetFeatureBool(LicensedBoolFeature.MainForm_TestRigFunctions); } }

        public bool IsLiveTestEnabled { get { return CurrentMapper.GetFeatureBool(LicensedBoolFeature.MainForm_RunTest); } }

        /// <summary>
        /// Whether re-computation is enabled or not (after a file has been loaded).
        /// </summary>
        public bool IsRecomputationEnabled { get { return CurrentMapper.GetFeatureBool(LicensedBoolFeature.MainForm_RecomputeTest); } }

        public bool AreLiveCamerasAvailable { get { return CurrentMapper.GetFeatureBool(LicensedBoolFeature.System_LiveCameras); } }

        public bool AreHighSpeedCamerasEnabled { get { return CurrentMapper.GetFeatureBool(LicensedBoolFeature.System_HighspeedCameras); } }

        public bool IsWidthTrackingAvailable { get { return CurrentMapper.GetFeatureBool(LicensedBoolFeature.SceneForm_WidthDetection); } }

        public bool SaveComputedDataEnabled { get { return CurrentMapper.GetFeatureBool(LicensedBoolFeature.SaveComputedData); } }

        /// <summary>
        /// Per ILicenseMapper, a negative limit means no limit.
        /// </summary>
        public int MaxPointProbeCount { get { return CurrentMapper.GetFeatureInt(LicensedIntFeature.SceneForm_PointProbeMaxCount); } }

        public int MaxRigidPlaneProbeCount { get { return CurrentMapper.GetFeatureInt(LicensedIntFeature.SceneForm_RigidPlaneProbeMaxCount); } }

        public int MaxLineProbeCount { get { return CurrentMapper.GetFeatureInt(LicensedIntFeature.SceneForm_LineProbeMaxCount); } }

        public int MaxChainProbeCount { get { return CurrentMapper.GetFeatureInt(LicensedIntFeature.SceneForm_ChainProbeMaxCount); } }

        public int MaxPolylineProbeCount { get { return CurrentMapper.GetFeatureInt(LicensedIntFeature.SceneForm_PolylineProbeMaxCount); } }

        public int MaxForceGaugeCount { get { return CurrentMapper.GetFeatureInt(LicensedIntFeature.SceneForm_ForceGaugeMaxCount); } }

        public int MaxStrainGaugeCount { get { return CurrentMapper.GetFeatureInt(LicensedIntFeature.SceneForm_StrainGaugeMaxCount); } }

        public int MaxNeckGaugeCount { get { return CurrentMapper.GetFeatureInt(LicensedIntFeature.SceneForm_NeckGaugeMaxCount); } }

        public int MaxCrackProbeCount { get { return CurrentMapper.GetFeatureInt(LicensedIntFeature.SceneForm_CrackProbeMaxCount); } }

        public bool SaveProjectFileEnabled
        {
            get
            {
                // Reads CurrentLicense directly, so unlike the mapper wrappers it throws
                // NullReferenceException when no license is loaded.
                return CurrentLicense.LicenseDesignation != LicenseDesignation.Viewer
                       && CurrentLicense.AppLicenseType != AppLicenseType.Viewer;
            }
        }

        public bool IsNeckGaugeLengthAvailable { get { return CurrentMapper.GetFeatureBool(LicensedBoolFeature.SceneForm_NeckGaugeLength); } }
        
        #endregion // License wrappers
    }
}
