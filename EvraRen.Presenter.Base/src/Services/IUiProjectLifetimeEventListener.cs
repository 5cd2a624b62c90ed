namespace EvraRen.Presenter.Base.Services
{
    /// <summary><para>
    /// MVP library interfaces for communication with <see cref="ProjectStorage" /> lifetime event producer,
    /// e.g. window that creates/opens/decorates with project storage object.
    /// </para><para>
    /// If IProjectLifetime implementer, is also implements desired view interface (IProjectLifetimeAwarePresenter),
    /// it will be registered to <see cref="ProjectUiServices" /> for event delivery.
    /// </para></summary>
    /// <example>
    /// GUI presenters handling projects:
    /// <code>
    /// <para>public class ProjectExplorerPresenter : PresenterBase&lt;IProjectExplorerPanel&gt;, IProjectExplorerPanelView,</para>
    /// <para>    <font color="Red">IProjectLifetimeAware</font> {  ... impl with view that is injected to presenter ... }</para>
    /// 
    /// <para>}</para>
    /// </code></example>
    public interface IUiProjectLifetimeEventListener
    {
        /// <summary>
        /// Called when a project opens, with the services of that project.
        /// </summary>
        void OnProjectOpened(ProjectUiServices services);
        /// <summary>
        /// Called before the project closes, while its services are still available.
        /// </summary>
        void OnProjectClosing();
    }
}
