using System;
using EvraRen.Domain.DataTypes.IO;
using EvraRen.Presenter.Base.Panels.Views;
using EvraRen.Presenter.Base.Services.IO;

namespace EvraRen.Presenter.Base.Panels
{
    /// <summary>
    /// Presenter of the IO services panel: adds, deletes, starts and stops the services of the
    /// application's <see cref="IIOServiceManager" /> and keeps the panel's list in step with them.
    /// </summary>
    public class IOServicesPanelPresenter : PresenterBase
    {
        private readonly IOServicesPanelView _view;

        /// <summary>
        /// A null view is refused here, so every other member can use _view without a check.
        /// </summary>
        protected IOServicesPanelPresenter(ApplicationUiServices appServices, IOServicesPanelView view)
            : base(appServices)
        {
            if (view == null)
                throw new ArgumentNullException("view");
            _view = view;
        }

        private IIOServiceManager ServiceManager
        {
            get { return _appUiServices.IOServiceManager; }
        }

        public bool IsApiServiceAlreadyPresent
        {
            get { return ServiceManager.IsApiServiceAlreadyPresent; }
        }

        public bool CheckServiceParametersUniqueness(ServiceParametersBase serviceParameters)
        {
            return ServiceManager.CheckServiceParametersUniqueness(serviceParameters);
        }

        /// <summary>
        /// The service is started only after the manager has added it.
        /// </summary>
        public void AddAndStartNewService(ServiceParametersBase serviceParameters)
        {
            StartService(ServiceManager.AddService(serviceParameters));
        }

        public void UpdateServiceList()
        {
            // ServiceManager.Services is read inside the queued action, so the list shows the
            // state when the UI thread runs it.
            _view.RunOnUiThread(() => _view.UpdateUIServiceList(ServiceManager.Services));
        }

        /// <summary>
        /// Stops the service and starts it with its (edited) parameters.
        /// </summary>
        public void RestartService(IService service)
        {
            // Services that are not runnable are left as they are. Stop comes before Start, so the
            // restart uses the edited parameters.
            var runnableService = service as IRunnableService;
            if (runnableService == null)
                return;
            runnableService.Stop();
            runnableService.Start();
        }

        public void DeleteService(IService service)
        {
            ServiceManager.DeleteService(service);
        }

        public void StartService(IService service)
        {
            var runnableService = service as IRunnableService;
            if (runnableService != null)
                runnableService.Start();
        }

        public void StopService(IService service)
        {
            var runnableService = service as IRunnableService;
            if (runnableService != null)
                runnableService.Stop();
        }

        public bool CanCalibrateOutput(IService service)
        {
            var calibratableService = service as ICalibratableAnalogService;
            return calibratableService != null && calibratableService.CalibrationSupported;
        }

        /// <summary>
        /// Subscribing before the first list update keeps a change made in between from being
        /// missed.
        /// </summary>
        protected override void OnWindowOpen()
        {
            SetInitialized();
            ServiceManager.ServiceStateChanged += ServiceManager_ServiceStateChanged;
            ServiceManager.ServiceDeleted += ServiceManager_ServiceDeleted;
            UpdateServiceList();
        }

        protected override void OnWindowClose()
        {
            // Unsubscribing before SetReleased keeps the manager from calling into a released
            // presenter.
            ServiceManager.ServiceStateChanged -= ServiceManager_ServiceStateChanged;
            ServiceManager.ServiceDeleted -= ServiceManager_ServiceDeleted;
            SetReleased();
        }

        private void ServiceManager_ServiceStateChanged(object sender, EventArgs e)
        {
            // A state change only invalidates the existing list, while a deletion rebuilds it from
            // ServiceManager.Services.
            _view.RunOnUiThread(() => {
                _view.InvalidateUIServiceList();
                _view.UpdateStartStopButton();
            });
        }

        private void ServiceManager_ServiceDeleted(object sender, EventArgs e)
        {
            UpdateServiceList();
            _view.RunOnUiThread(_view.UpdateStartStopButton);
        }
    }
}
