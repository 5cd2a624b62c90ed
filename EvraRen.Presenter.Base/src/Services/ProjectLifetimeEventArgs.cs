/*
 * Hands the project's UI services to handlers of project open and close events, and refuses to be
 * built without them.
 */
using System;

namespace EvraRen.Presenter.Base.Services
{
    public class ProjectLifetimeEventArgs : EventArgs
    {
        internal ProjectLifetimeEventArgs(ProjectUiServices services)
        {
            if (services == null)
                throw new ArgumentNullException("services");

            ProjectUiServices = services;
        }
        
        public ProjectUiServices ProjectUiServices { get; private set; }
    }
}
