/*
 * Extension methods that forward project-opened and project-closing notifications to a listener
 * and throw ArgumentNullException when the listener is null, while passing services through
 * unchecked.
 */
using System;
namespace EvraRen.Domain.Workflow
{
    /// <summary>
    /// Provides convenient domain project lifetime event listener methods and extensions methods.
    /// </summary>
    public static class DomainProjectLifetimeEventListenerExtensions
    {
        /// <summary>
        /// Because the check runs first, a null receiver raises ArgumentNullException naming the
        /// listener, not a NullReferenceException.
        /// </summary>
        public static void PropagateDomainProjectOpened(this IDomainProjectLifetimeEventListener listener, ProjectDomainServices services)
        {
            if (listener == null) throw new ArgumentNullException("listener");
            listener.OnProjectOpened(services);
        }

        public static void PropagateDomainProjectClosing(this IDomainProjectLifetimeEventListener listener, ProjectDomainServices services)
        {
            if (listener == null) throw new ArgumentNullException("listener");
            listener.OnProjectClosing(services);
        }
    }
}
