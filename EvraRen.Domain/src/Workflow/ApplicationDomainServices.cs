/*
 * Builds and owns the application-wide domain services: a test-rig manager, a camera library, a
 * device manager holding the sync box and USB relay, and a project manager. The constructor
 * creates them in dependency order. The test rig decides whether a null camera is added, and the
 * project services factory receives the camera library, rig manager and device manager. Creation
 * also writes the rig's connection state into the hidden system info and initializes the preset
 * manager singleton. Disposal starts with the project manager and ends with the test-rig manager.
 */
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.HwDevices;
using EvraRen.Domain.Testers;
using EvraRen.LicenseManager;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Workflow
{
    public class ApplicationDomainServices : SingleDisposeThreadInstanceObject
    {
        private readonly CameraLibrary _cameraLibrary;
        private readonly DeviceManager _deviceManager;
        private readonly DomainProjectManager _projectManager;
        private readonly TestRigManager _testRigManager;

        /// <summary>
        /// The base constructor is given ThrowIfAccessFromOtherThanLastCreator, binding the
        /// instance to its creating thread under that checker mode. The settings object is only
        /// read here; only the managers built from it are stored.
        /// </summary>
        public ApplicationDomainServices(string testers32bExe, DeferredErrorLogger encounteredErrors, SystemSettings systemSettings) : base(ThreadAccessCheckerMode.ThrowIfAccessFromOtherThanLastCreator)
        {
            _testRigManager = CreateTestRigManager(testers32bExe, encounteredErrors, systemSettings.TestRigParameters, systemSettings.HiddenSystemInfo);

            // A null camera is requested only when the rig manager holds a real rig. When its
            // TestRig is a NullTestRig, addNullCamera is false.
            bool addNullCamera = !(_testRigManager.TestRig is NullTestRig);
            _cameraLibrary = CreateCameraLibrary(systemSettings, encounteredErrors, addNullCamera);
            // The sync box and USB relay are created independently of the camera library and are
            // held only through the device manager built below.
            DigitalSyncBoxManager syncBoxManager = DeviceFactory.CreateSyncBox(systemSettings.SyncBoxParameters, encounteredErrors);
            UsbRelayManager usbRelayManager = DeviceFactory.CreateUsbRelay(systemSettings.UsbRelayParameters, encounteredErrors);

            // Create global device manager.
            _deviceManager = new DeviceManager(new IDeviceHandler[] { syncBoxManager, usbRelayManager });

            // The factory gets the properties, which return the fields assigned above, so all
            // three managers must exist before this line.
            var servicesFactory = new ProjectDomainServices.Factory(CameraLibrary, TestRigManager, DeviceManager);
            _projectManager = new DomainProjectManager(servicesFactory);
        }

        public TestRigManager TestRigManager
        {
            get { return _testRigManager; }
        }

        public CameraLibrary CameraLibrary
        {
            get { return _cameraLibrary; }
        }

        public DeviceManager DeviceManager
        {
            get { return _deviceManager; }
        }

        public DomainProjectManager ProjectManager
        {
            get { return _projectManager; }
        }

        /// <summary>
        /// Besides returning the manager, this stores whether the rig reports itself connected into
        /// hiddenSystemInfo.TestRigConnected. It also initializes the preset singleton with the
        /// presets folder and extension from the current registration mapper, plus the last preset
        /// name.
        /// </summary>
        private static TestRigManager CreateTestRigManager(string testers32bExe, DeferredErrorLogger encounteredErrors,
            TestRigParameters testRigParameters, HiddenSystemInfo hiddenSystemInfo)
        {
            var testRigManager = new TestRigManager(testers32bExe, testRigParameters, hiddenSystemInfo.TensoampChannelConfigs, encounteredErrors);
            hiddenSystemInfo.TestRigConnected = testRigManager.TestRig.GetIsConnected();

            var appFilePaths = new AppFilePaths(RegistrationManager.Instance.CurrentMapper);
            TestRigPresetManager.Instance.Initialize(appFilePaths.PresetsFolder, appFilePaths.PresetsFileExtension, hiddenSystemInfo.LastPresetName);   
     
            return testRigManager;
        }

        private static CameraLibrary CreateCameraLibrary(SystemSettings systemSettings, DeferredErrorLogger encounteredErrors, bool addNullCamera)
        {
            CameraParameters cameraParameters = systemSettings.CameraParameters;
            // The library receives the object returned by Clone, not the instance held in
            // systemSettings.
            var activeCameraDevices = (ActiveCameraDevices)systemSettings.ActiveCameraDevices.Clone();
            return DeviceFactory.CreateCameraLibrary(activeCameraDevices, cameraParameters, addNullCamera, encounteredErrors);
        }

        protected override void DisposeManagedResources()
        {
            // The project manager must be disposed as the last object to be safe for pending events.
            _projectManager.Dispose();
            // The remaining managers are disposed in the reverse of their creation order, so the
            // test-rig manager, created first, is released last.
            _deviceManager.Dispose();
            _cameraLibrary.Dispose();
            _testRigManager.Dispose();
        }
    }
}
