using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.IO;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Workflow;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using System;
using System.Linq;

namespace EvraRen.Presenter.Base.Services.IO
{
    /// <summary>
    /// Represents an abstract base class for any input or output service accessible from the application.
    /// </summary>
    public abstract class IOServiceBase<TParams> : SingleDisposeObject, IService, IUiProjectLifetimeEventListener where TParams : ServiceParametersBase
    {
        /// <summary>
        /// Returns true if the service is currently running.
        /// Overridden implementations must provide proper logic so that States other than Running and Stopped can also appear.
        /// </summary>
        /// <value>True if the service is currently running, false otherwise.</value>
        public abstract bool IsRunning { get; }

        /// <summary>
        /// Starts the service.
        /// </summary>
        public abstract void Start();

        /// <summary>
        /// Stops the service.
        /// </summary>
        public abstract void Stop();

        /// <summary>
        /// Registers this instance for the project lifetime events.
        /// </summary>
        private readonly ProjectRegistrationDisposableHelper _projectHelper;

        /// <summary>
        /// Called when a project storage computed data are set - this is the main time to send data to the output port.
        /// In other words, the main job of any service happens here.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="FramesEventArgs"/> instance containing the event data.</param>
        protected abstract void OnProjectStorageComputedDataSet(object sender, FramesEventArgs e);

        /// <summary>
        /// Handles the TestStateChanging event of the TestManager instance.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TestStateEventArgs"/> instance containing the event data.</param>
        protected abstract void OnTestStateChanged(object sender, TestStateEventArgs e);

        /// <summary>
        /// Called just before a workflow (such as trigger on, trigger off, continuous
        /// test start, continuous test stop, snapshot) starts or stops.
        /// </summary>
        /// <param name="state">The state of the workflow.</param>
        protected abstract void OnWorkflowStateChanging(UiTestManager.WorkflowState state);

        /// <summary>
        /// May return null; then nothing is added to the output values storage, but the settings
        /// are still committed.
        /// </summary>
        protected abstract ServiceValuesBase CreateServiceOutputValues();

        /// <summary>
        /// Initializes a new instance of the <see cref="IOServiceBase&lt;TParams&gt;" /> class.
        /// </summary>
        /// <param name="concreteServiceParameters">The concrete service parameters.</param>
        /// <param name="projectProvider">The project provider.</param>
        /// <exception cref="System.ArgumentNullException">concreteServiceParameters is null.</exception>
        protected IOServiceBase(TParams concreteServiceParameters, IUiProjectLifetimeEventProvider projectProvider)
        {
            if (concreteServiceParameters == null)
                throw new ArgumentNullException("concreteServiceParameters");
            
            ConcreteServiceParameters = concreteServiceParameters;
            // The helper registers this instance as a project lifetime listener; it is disposed in
            // DisposeManagedResources, so derived overrides must call the base last.
            _projectHelper = new ProjectRegistrationDisposableHelper(projectProvider, this);
        }

        /// <summary>
        /// Written from send handlers and read and reset by GetAndResetDataCounter without locking.
        /// </summary>
        protected int _dataCounter;

        /// <summary>
        /// The services of the currently opened project or null.
        /// </summary>
        protected ProjectUiServices _projectServicesOrNull;

        /// <summary>
        /// The ProjectStorage instance of the currently opened project or null.
        /// </summary>
        protected ProjectStorage ProjectStorageOrNull
        {
            get
            {
                if (_projectServicesOrNull == null)
                    return null;
                return _projectServicesOrNull.ProjectStorage;
            }
        }

        /// <summary>
        /// The <see cref="UiTestManager"/> instance of the currently opened project or null.
        /// </summary>
        protected UiTestManager TestManagerOrNull
        {
            get
            {
                if (_projectServicesOrNull == null)
                    return null;
                return _projectServicesOrNull.TestManager;
            }
        }

        /// <summary>
        /// Gets the concrete service parameters object.
        /// </summary>
        /// <value>The concrete service parameters.</value>
        protected TParams ConcreteServiceParameters { get; private set; }
        /// <summary>
        /// Gets a textual description of this service.
        /// The description is used within GUI.
        /// </summary>
        /// <value>The description.</value>
        public abstract string Description { get; }

        /// <summary>
        /// Gets the service state.
        /// </summary>
        /// <value>The service state.</value>
        public ServiceState ServiceState { get; private set; }

        /// <summary>
        /// The last error message of the service, if any
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Occurs when the state of the service changes.
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// Returns the parameter the service is currently initialized with.
        /// </summary>
        /// <value>The service parameters.</value>
        public ServiceParametersBase ServiceParameters
        {
            get { return ConcreteServiceParameters; }
        }

        /// <summary>
        /// Gets the id of the service.
        /// </summary>
        /// <value>The id.</value>
        public int Id
        {
            get { return ServiceParameters.ServiceId; }
        }

        /// <summary>
        /// Sets the service with the new initialization parameters.
        /// The service is stopped, the parameters are replaced and the service is started again.
        /// </summary>
        /// <param name="pars">The pars.</param>
        public void ChangeServiceParameters(ServiceParametersBase pars)
        {
            // Throws InvalidCastException when the parameters are not of this service's TParams
            // type.
            ChangeServiceParameters((TParams)pars);
        }

        /// <summary>
        /// Gets and resets the data counter.
        /// It is used for debugging purposes only.
        /// Attention: Currently implemented in a thread-unsafe way!
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetAndResetDataCounter()
        {
            int counterValue = _dataCounter;
            _dataCounter = 0;
            return counterValue;
        }

        void IUiProjectLifetimeEventListener.OnProjectOpened(ProjectUiServices services)
        {
            _projectServicesOrNull = services;

            // Subscription order is mirrored in reverse in OnProjectClosing; the handlers use
            // ProjectStorageOrNull and TestManagerOrNull without null checks and rely on this
            // window.
            ProjectStorageOrNull.ComputedDataSet += OnProjectStorageComputedDataSet;
            TestManagerOrNull.TestStateChanging += OnTestStateChanged;
            TestManagerOrNull.WorkflowStateChanging += OnWorkflowStateChanging;
            
            // Runs after _projectServicesOrNull is set, because the method returns early while it
            // is null.
            AddServiceValuesToStorageIfMissing();
        }

        void IUiProjectLifetimeEventListener.OnProjectClosing()
        {
            TestManagerOrNull.WorkflowStateChanging -= OnWorkflowStateChanging;
            TestManagerOrNull.TestStateChanging -= OnTestStateChanged;
            ProjectStorageOrNull.ComputedDataSet -= OnProjectStorageComputedDataSet;

            // Cleared after unsubscribing, since the unsubscribe lines read the storage and test
            // manager through this field.
            _projectServicesOrNull = null;
        }

        /// <summary>
        /// Sets the service with the new initialization parameters.
        /// The service is stopped, the parameters are replaced and the service is started again.
        /// </summary>
        /// <param name="pars">The new parameters.</param>
        public void ChangeServiceParameters(TParams pars)
        {
            if (pars == null)
                throw new ArgumentNullException("pars");

            // Stop runs first so the old connection is closed before the parameters it was opened
            // with are replaced; Start failures only show as CommError.
            Stop();
            ConcreteServiceParameters = pars;
            Start();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return Description;
        }

        /// <summary>
        /// Changes the state of the service to the specified one.
        /// Also sets the errorMessage property.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="errorMessage">The error message.</param>
        protected void ChangeServiceState(ServiceState state, string errorMessage = "")
        {
            // Repeated calls with the same state do nothing, so the error message of an ongoing
            // CommError is kept and StateChanged fires only on real changes.
            if (ServiceState == state)
                return;

            ServiceState = state;
            ErrorMessage = errorMessage;
            StateChanged.SafeInvoke(this);
        }

        private void AddServiceValuesToStorageIfMissing()
        {
            if (_projectServicesOrNull == null)
                return;

            IOServiceOutputValuesStorage serviceOutputs =
                SettingsLocator.Instance.GetSettings<ComputationSettings>().
                                IOServiceOutputValuesStorage;

            // Output values are created only once per service id; existing entries, with any user
            // selection, are kept across project openings.
            if (serviceOutputs.GetOutputValues(ServiceParameters.ServiceId) == null)
            {
                ServiceValuesBase outputValues = CreateServiceOutputValues();

                if (outputValues != null)
                {
                    serviceOutputs.ServiceValues.Add(outputValues);
                }

                SettingsLocator.Instance.CommitChangesInSettings<ComputationSettings>();
            }
        }

        protected override void DisposeManagedResources()
        {
            _projectHelper.Dispose();
        }
    }
}
