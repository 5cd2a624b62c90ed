/*
 * Base for states that need the open project: it keeps the project services handed in on opening
 * and drops them on closing. ProjectStorage and TestManager check for these services on each read
 * and throw InvalidOperationException when no project is open, so derived getters may be read only
 * between those two events.
 */
using System;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Workflow;

namespace EvraRen.Presenter.Base.Services.UiStates
{
    public abstract class UiStateForOpenedProject
        : UiStateBase
        , IDomainProjectLifetimeEventListener
    {
        private ProjectDomainServices _servicesOrNull;

        protected ProjectStorage ProjectStorage
        {
            get
            {
                CheckProjectOpen();
                return _servicesOrNull.ProjectStorage;
            }
        }

        protected DomainTestManager TestManager
        {
            get
            {
                CheckProjectOpen();
                return _servicesOrNull.TestManager;
            }
        }

        /// <summary>
        /// These are explicit interface members, reachable only through an
        /// IDomainProjectLifetimeEventListener reference.
        /// </summary>
        void IDomainProjectLifetimeEventListener.OnProjectOpened(ProjectDomainServices services)
        {
            _servicesOrNull = services;
        }

        void IDomainProjectLifetimeEventListener.OnProjectClosing(ProjectDomainServices services)
        {
            _servicesOrNull = null;
        }

        private void CheckProjectOpen()
        {
            if (_servicesOrNull == null)
            {
                throw new InvalidOperationException("Project must be open for this state.");
            }
        }
    }
}
