/*
 * Bundles the per-project services: storage, test manager, expression and filtering managers, and
 * a frame-rate counter, exposed as read-only properties. The nested Factory builds a
 * ProjectStorage in one of three ways: for a live project, from imported data, or by deserializing
 * an XML file. Its shared Create step then builds the remaining services on that storage and links
 * them back to it.
 */
using System;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.Expressions;
using EvraRen.Domain.Computation.Filtering;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.HwDevices;
using EvraRen.Domain.Misc;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Import;
using EvraRen.Utilities;
using EvraRen.LicenseManager;
using EvraRen.Domain.Testers;

namespace EvraRen.Domain.Workflow
{
    /// <summary>
    /// Handles the services provided by the domain, which are specific to the current project content.
    /// </summary>
    public class ProjectDomainServices : SingleDisposeObject
    {
        /// <summary>
        /// Fields whose names end in Disposable are the ones released in DisposeManagedResources;
        /// the expression and filtering managers are held but not disposed by this class.
        /// </summary>
        private readonly ExpressionsLifetimeManager _expressionsManager;
        private readonly ValueFilteringManager _filteringManager;
        private readonly ProjectFrameRateCounter _frameRateCounterDisposable;
        private readonly ProjectStorage _projectStorageDisposable;
        private readonly DomainTestManager _testManagerDisposable;

        /// <summary>
        /// The constructor is private, so instances come only from the nested Factory, and every
        /// service is required to be non-null.
        /// </summary>
        private ProjectDomainServices(ProjectStorage projectStorageDisposable, DomainTestManager testManagerDisposable,
            ExpressionsLifetimeManager expressionsManager, ValueFilteringManager filteringManager, ProjectFrameRateCounter fpsCounterDisposable)
        {
            if (projectStorageDisposable == null)
                throw new ArgumentNullException("projectStorageDisposable");
            if (testManagerDisposable == null)
                throw new ArgumentNullException("testManagerDisposable");
            if (expressionsManager == null)
                throw new ArgumentNullException("expressionsManager");
            if (filteringManager == null)
                throw new ArgumentNullException("filteringManager");
            if (fpsCounterDisposable == null)
                throw new ArgumentNullException("fpsCounterDisposable");

            _projectStorageDisposable = projectStorageDisposable;
            _testManagerDisposable = testManagerDisposable;
            _expressionsManager = expressionsManager;
            _filteringManager = filteringManager;
            _frameRateCounterDisposable = fpsCounterDisposable;
        }

        #region Public Interface

        public ProjectStorage ProjectStorage { get { return _projectStorageDisposable; } }
        public DomainTestManager TestManager { get { return _testManagerDisposable; } }
        public ExpressionsLifetimeManager ExpressionsManager { get { return _expressionsManager; } }
        public ValueFilteringManager FilteringManager { get { return _filteringManager; } }
        public ProjectFrameRateCounter FrameRateCounter { get { return _frameRateCounterDisposable; } }
        #endregion

        #region Overrides

        /// <summary>
        /// Services are disposed before what they were built on: the counter was given the storage
        /// and test manager, and the test manager was given the storage, so storage goes last.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            _frameRateCounterDisposable.Dispose();
            _testManagerDisposable.Dispose();
            _projectStorageDisposable.Dispose();
        }

        #endregion

        /// <summary>
        /// Holds the camera library, test rig manager and device manager shared by every project it
        /// creates; these are not null-checked here.
        /// </summary>
        internal class Factory
        {
            private readonly CameraLibrary _cameraLibrary;
            private readonly DeviceManager _deviceManager;
            private readonly TestRigManager _testRigManager;

            public Factory(CameraLibrary cameraLibrary, TestRigManager testRigManager, DeviceManager deviceManager)
            {
                _cameraLibrary = cameraLibrary;
                _testRigManager = testRigManager;
                _deviceManager = deviceManager;
            }

            /// <summary>
            /// A live project's storage is built against the camera library, with a flag marking
            /// calibration projects.
            /// </summary>
            public ProjectDomainServices CreateLive(string projectFilePath, PresentationSettings presentationSettings, ComputationSettings computationSettings,
                SceneSetup selectedCameras, bool isCalibrationProject)
            {
                var projectStorage = new ProjectStorage(projectFilePath,
                    presentationSettings, computationSettings, selectedCameras, _cameraLibrary, isCalibrationProject);
                
                return Create(projectStorage);
            }

            /// <summary>
            /// An imported project's storage takes its data from the importer, optionally including
            /// sensor data.
            /// </summary>
            public ProjectDomainServices CreateImported(string projectFilePath, PresentationSettings presentationSettings, ComputationSettings computationSettings,
                SceneSetup selectedCameras, DataImporter importer, bool importSensorDataIfAvailable)
            {
                var projectStorage = new ProjectStorage(projectFilePath,
                    presentationSettings, computationSettings, selectedCameras, importer, importSensorDataIfAvailable);

                return Create(projectStorage);
            }

            public ProjectDomainServices CreateFromFile(string projectFilePath, string xmlFilePath)
            {
                ProjectStorage projectStorage = ObjectSerializer<ProjectStorage>.DeserializeFromFile(xmlFilePath);
                // The project file path is applied to the deserialized storage separately from the
                // XML file it was read from.
                projectStorage.SetValuesOnDeserialized(projectFilePath);

                // We need to let the camera library do its thing so it populates it with the currently available cameras
                projectStorage.TryToCreateCameraSet(_cameraLibrary);

                return Create(projectStorage);
            }

            private ProjectDomainServices Create(ProjectStorage projectStorage)
            {
                // The test manager receives the storage's camera set, which can be null, as the
                // check below shows.
                var testManager = new DomainTestManager(projectStorage, _testRigManager, _deviceManager, projectStorage.CameraSet);

                // One license mapper is read and shared by both managers, so both see the same
                // license state.
                var licenseMapper = RegistrationManager.Instance.CurrentMapper;

                var expressionManager = new ExpressionsLifetimeManager(projectStorage, licenseMapper);
                var filteringManager = new ValueFilteringManager(projectStorage, licenseMapper);
                // The managers are built on the storage and then registered back into it as graph
                // data providers, forming a two-way link.
                projectStorage.SetExternalGraphDataProviders(new IExternalGraphDataProvider[] { expressionManager, filteringManager });

                // When the storage has no camera set, the counter is created with a null frame
                // source instead of failing here.
                var multiFrameSource = projectStorage.CameraSet == null ? null : projectStorage.CameraSet.MultiCamera;
                var fpsCounter = new ProjectFrameRateCounter(projectStorage, multiFrameSource, testManager);

                return new ProjectDomainServices(projectStorage, testManager, expressionManager, filteringManager, fpsCounter);
            }
        }
    }
}
