using System;

namespace EvraRen.Presenter.Base
{
    /// <summary>
    /// Link between a view and the UI thread of its window.
    /// </summary>
    public interface IUserInterfaceLink
    {
        /// <summary>
        /// The window this link belongs to.
        /// </summary>
        IWindowView Window { get; }

        /// <summary>
        /// Tells whether application events are processed while the window closes.
        /// </summary>
        bool ProcessApplicationEventsWhenClosing { get; set; }

        /// <summary>
        /// Runs an event handler through the window's UI thread.
        /// </summary>
        void RunEventHandler(Action handler);

        /// <summary>
        /// Runs the method and blocks until it finishes.
        /// </summary>
        void RunBlocking(Action method);
    }
}
