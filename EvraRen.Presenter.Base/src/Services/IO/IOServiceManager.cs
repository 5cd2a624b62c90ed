using EvraRen.Domain.DataTypes.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base.Services.UiStates;
using EvraRen.Domain.Testers;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Base.Services.IO
{
    /// <summary>
    /// A service manager handles I/O data based on service parameters.
    /// </summary>
    public sealed class IOServiceManager : SingleDisposeThreadInstanceObject, IIOServiceManager, IIOServiceStorage
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly List<IService> _services = new List<IService>();

        private readonly IMessageReporter _messageReporter;
        private readonly UiProjectManager _projectManager;
        private readonly IUiProjectLifetimeEventProvider _projectProvider;
        private readonly TestRigManager _testRigManager;
        private readonly UiStateManager _uiStateManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="IOServiceManager" /> class.
        /// </summary>
        /// <param name="msgRep">The messages reporter.</param>
        /// <param name="uiStateManager">The user interface state manager.</param>
        /// <param name="ioServiceParamsOrNull">The service parameters or null.</param>
        /// <param name="testRigManager">Test rig manager service.</param>
        /// <param name="projectProvider">The project provider.</param>
        /// <param name="projectManager">The project manager</param>
        /// <exception cref="System.ArgumentNullException">Any argument other than ioServiceParamsOrNull is null.</exception>
        public IOServiceManager(IMessageReporter msgRep, UiStateManager uiStateManager, IOServiceParameters ioServiceParamsOrNull, TestRigManager testRigManager, IUiProjectLifetimeEventProvider projectProvider, UiProjectManager projectManager)
            : base(ThreadAccessCheckerMode.Enabled)
        {
            if (msgRep == null)
                throw new ArgumentNullException("msgRep");
            if (uiStateManager == null)
                throw new ArgumentNullException("uiStateManager");
            if (projectProvider == null)
                throw new ArgumentNullException("projectProvider");
            if (testRigManager == null)
                throw new ArgumentNullException("testRigManager");
            if (projectManager == null)
                throw new ArgumentNullException("projectManager");

            _testRigManager = testRigManager;
            _messageReporter = msgRep;
            _uiStateManager = uiStateManager;
            _projectProvider = projectProvider;
            _projectManager = projectManager;

            if (ioServiceParamsOrNull != null)
            {
                // Runs in the constructor, so services marked as running before the application
                // closed are restarted while the manager is being built.
                CreateServicesFromParams(ioServiceParamsOrNull.ServiceParametersList);
            }
        }
        /// <summary>
        /// Adds a service by using its <see cref="ServiceParametersBase"/> object.
        /// </summary>
        /// <param name="serviceParameters">The service parameters object.</param>
        /// <returns>The created service.</returns>
        public IService AddService(ServiceParametersBase serviceParameters)
        {
            IService service = CreateServiceFromParams(serviceParameters);
            // Subscribed before the service is stored so that its state changes are forwarded
            // while it is in the list; DeleteService removes the subscription.
            service.StateChanged += OnServiceStateChanged;
            _services.Add(service);

            return service;
        }
        /// <summary>
        /// Deletes the service properly.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <exception cref="System.ArgumentNullException">service is null.</exception>
        public void DeleteService(IService service)
        {
            if (service == null)
                throw new ArgumentNullException("service");

            service.StateChanged -= OnServiceStateChanged;
            _services.Remove(service);

            // Services that are not disposable are only removed from the list.
            var disposableService = service as IDisposable;
            if (disposableService != null)
                disposableService.Dispose();

            ServiceDeleted.SafeInvoke(this);
        }

        /// <summary>
        /// Checks whether the service parameters are unique from the ones of services currently configured.
        /// </summary>
        /// <param name="serviceParameters">The service parameters object to check.</param>
        /// <returns><b>true</b> if the service parameters object are unique, <b>false</b> otherwise.</returns>
        public bool CheckServiceParametersUniqueness(ServiceParametersBase serviceParameters)
        {
            // Throws NullReferenceException when serviceParameters is null.
            string toSearchFor = serviceParameters.UniqueIdentifier;

            foreach (IService service in _services)
            {
                // Reference comparison skips the service that owns these very parameters, so
                // editing a service does not report a clash with itself.
                if (service.ServiceParameters == serviceParameters)
                    continue;

                string identifier = service.ServiceParameters.UniqueIdentifier;

                // Identifiers are compared ignoring case, so "COM1" and "com1" count as the same
                // port.
                if (toSearchFor.Equals(identifier, StringComparison.OrdinalIgnoreCase))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the list of currently configured services.
        /// </summary>
        /// <value>The services.</value>
        public IReadOnlyList<IService> Services { get { return _services; } }

        /// <summary>
        /// Occurs when the state of any of the service changes.
        /// </summary>
        public event EventHandler ServiceStateChanged;

        /// <summary>
        /// Occurs when a service is deleted.
        /// </summary>
        public event EventHandler ServiceDeleted;

        private void OnServiceStateChanged(object sender, EventArgs e)
        {
            ServiceStateChanged.SafeInvoke(sender);
        }

        /// <summary>
        /// Creates all services from the specified parameters.
        /// </summary>
        /// <param name="serviceParametersList">The collection of service parameters objects.</param>
        private void CreateServicesFromParams(IEnumerable<ServiceParametersBase> serviceParametersList)
        {
            // If a service couldn't be loaded, another service will continue to be loaded..
            foreach (ServiceParametersBase pars in serviceParametersList)
            {
                // A failure while creating or starting one service is only logged; the remaining
                // parameters are still processed.
                try
                {
                    IService service = AddService(pars);
                    // Only services that implement IRunnableService can be started here; for
                    // others the flag has no effect.
                    if (pars.RanBeforeAppClosing)
                    {
                        var runnableService = service as IRunnableService;
                        if (runnableService != null)
                            runnableService.Start();
                    }
                }
                catch (Exception exc)
                {
                    _log.Warn(exc.Message);
                }
            }
        }

        /// <summary>
        /// Creates a service from its parameters.
        /// </summary>
        /// <param name="serviceParameters">The service parameters.</param>
        /// <returns>The service created.</returns>
        private IService CreateServiceFromParams(ServiceParametersBase serviceParameters)
        {
            // The first matching parameters type wins, so a type derived from two of these would
            // get the earlier service.
            var analogOutputServiceParameters = serviceParameters as AnalogOutputServiceParameters;
            if (analogOutputServiceParameters != null)
                return new AnalogOutputService(analogOutputServiceParameters, _projectProvider);
            var apiServiceParameters = serviceParameters as ApiServiceParameters;
            if (apiServiceParameters != null)
                return new ApiService(apiServiceParameters, _messageReporter, _uiStateManager, _projectProvider, _projectManager);
            var doliSerialServiceParameters = serviceParameters as DoliSerialServiceParameters;
            if (doliSerialServiceParameters != null)
                return new DoliSerialService(doliSerialServiceParameters, _projectProvider);
            var digitalOutputServiceParameters = serviceParameters as DigitalOutputServiceParameters;
            if (digitalOutputServiceParameters != null)
                return new DigitalOutputService(digitalOutputServiceParameters, _projectProvider);
            var rtssNgServiceParameters = serviceParameters as RtssNgServiceParameters;
            if (rtssNgServiceParameters != null)
                return new RtssNgService(rtssNgServiceParameters, _projectProvider);
            var testRigOutputServiceParameters = serviceParameters as TestRigOutputServiceParameters;
            if (testRigOutputServiceParameters != null)
                return new TestRigOutputService(testRigOutputServiceParameters, _testRigManager, _projectProvider);

            // Thrown for unknown parameter types; during startup it is caught and logged per
            // service.
            throw new NotSupportedException("Service parameters " + serviceParameters.GetType().FullName + " do not have assigned any service!");
        }

        protected override void DisposeManagedResources()
        {
            // A copy is iterated because DeleteService removes items from the list being walked.
            foreach (var service in Services.ToList())
            {
                DeleteService(service);
            }
        }

        /// <summary>
        /// True if any service is based on the <see cref="ApiService"/> class.
        /// </summary>
        public bool IsApiServiceAlreadyPresent
        {
            get
            {
                return _services.Any(item => item is ApiService);
            }
        }
    }
}
