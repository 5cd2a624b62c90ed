/*
 * Builds a UiProjectManager from the message reporter, view factory, domain services, UI state
 * manager and project services factory it is given.
 */
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base.Services.UiStates;

namespace EvraRen.Presenter.Base.Services
{
    /// <summary>
    /// Factory for default <see cref="UiProjectManager" />.
    /// </summary>
    public interface IUiProjectManagerFactory
    {
        UiProjectManager Create(IMessageReporter msgReporter, IViewFactory viewFactory, ApplicationDomainServices appDomainServices, UiStateManager uiStateManager, ProjectUiServices.Factory projectServicesFactory);
    }
}
