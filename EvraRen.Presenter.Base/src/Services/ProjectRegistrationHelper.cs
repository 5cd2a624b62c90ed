/*
 * Connects a project lifetime event provider to a listener so that the listener is told about the
 * project that is currently open. Initialize subscribes to ProjectOpened and ProjectClosing and
 * forwards a project that is already open. From then on the events drive OnProjectOpened and
 * OnProjectClosing, and the registered services are tracked so that openings and closings pair up.
 * Release sends a closing for a project that is still registered, then unsubscribes. The sealed
 * subclass ties Initialize to construction and Release to Dispose.
 */
using System;
using EvraRen.Domain.Cameras;

namespace EvraRen.Presenter.Base.Services
{
    public class ProjectRegistrationHelper
    {
        private bool _initialized;
        private IUiProjectLifetimeEventListener _projectEventListener;
        private IUiProjectLifetimeEventProvider _projectManager;
        /// <summary>
        /// Holds the services last passed to OnProjectOpened, or null when no project is
        /// registered. This is what pairs each closing with one opening.
        /// </summary>
        private ProjectUiServices _projectServicesOrNull;

        private void SetAndCheckInjectedObjects(IUiProjectLifetimeEventProvider projectManager,
            IUiProjectLifetimeEventListener projectEventListener)
        {
            if (projectManager == null) { throw new ArgumentNullException("projectManager"); }
            if (projectEventListener == null) { throw new ArgumentNullException("projectEventListener"); }

            _projectManager = projectManager;
            _projectEventListener = projectEventListener;
        }

        public void Initialize(IUiProjectLifetimeEventProvider projectManager,
            IUiProjectLifetimeEventListener projectEventListener)
        {
            // Initialize and Release must alternate: a second Initialize throws until Release is
            // called, and Release without Initialize throws.
            if (_initialized) { throw new InvalidOperationException("Already initialized."); }

            SetAndCheckInjectedObjects(projectManager, projectEventListener);

            _projectManager.ProjectOpened += ProjectManager_ProjectOpened;
            _projectManager.ProjectClosing += ProjectManager_ProjectClosing;

            var currentProject = _projectManager.ProjectUiServicesOrNull;
            // A project opened before this helper exists still reaches the listener here, since no
            // ProjectOpened event reports it afterwards.
            if (currentProject != null) { RegisterProjectServices(currentProject); }

            _initialized = true;
        }

        public void Release()
        {
            if (!_initialized) { throw new InvalidOperationException("Not initialized."); }

            // The listener receives OnProjectClosing for a still-open project before the handlers
            // are removed.
            if (_projectServicesOrNull != null) { UnregisterProjectServices(); }

            _projectManager.ProjectOpened -= ProjectManager_ProjectOpened;
            _projectManager.ProjectClosing -= ProjectManager_ProjectClosing;
            _initialized = false;
        }

        private void RegisterProjectServices(ProjectUiServices services)
        {
            if (services == null) { throw new ArgumentNullException("services"); }
            // Two openings without a closing in between throw here instead of replacing the first
            // project.
            if (_projectServicesOrNull != null)
            { throw new InvalidOperationException(@"UnregisterProjectServices() must be called first."); }

            _projectServicesOrNull = services;
            _projectEventListener.OnProjectOpened(services);
        }

        private void UnregisterProjectServices()
        {
            if (_projectServicesOrNull == null)
            { throw new InvalidOperationException(@"RegisterProjectServices() must be called first."); }

            _projectEventListener.OnProjectClosing();
            // The field is cleared only after the listener call, so if OnProjectClosing throws,
            // the services stay registered.
            _projectServicesOrNull = null;
        }

        private void ProjectManager_ProjectOpened(object sender, ProjectLifetimeEventArgs e)
        {
            RegisterProjectServices(e.ProjectUiServices);
        }

        private void ProjectManager_ProjectClosing(object sender, ProjectLifetimeEventArgs e)
        {
            // A scene window closed by an earlier listener of this same event has already released
            // its presenter (and unregistered it); the event still reaches the released helper.
            if (_projectServicesOrNull != null) { UnregisterProjectServices(); }
        }
    }

    public sealed class ProjectRegistrationDisposableHelper : ProjectRegistrationHelper, IDisposable
    {
        public ProjectRegistrationDisposableHelper(IUiProjectLifetimeEventProvider projectManager,
            IUiProjectLifetimeEventListener projectEventListener)
        {
            Initialize(projectManager, projectEventListener);
        }

        public void Dispose()
        {
            // Release throws when not initialized, so disposing twice throws
            // InvalidOperationException.
            Release();
        }
    }
}
