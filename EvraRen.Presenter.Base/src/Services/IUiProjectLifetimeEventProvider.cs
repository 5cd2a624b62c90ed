/*
 * Exposes the current project's UI services, which may be null, and events raised when a project
 * opens or begins closing.
 */
using System;
using EvraRen.Utilities.DomainTools.Multithreading;

namespace EvraRen.Presenter.Base.Services
{
    /// <summary>
    /// Infrastructure code for <see cref="IUiProjectLifetimeEventListener" />.
    /// </summary>
    public interface IUiProjectLifetimeEventProvider
    {
        ProjectUiServices ProjectUiServicesOrNull { get; }
        event EventHandler<ProjectLifetimeEventArgs> ProjectOpened;
        event EventHandler<ProjectLifetimeEventArgs> ProjectClosing;
    }
}
