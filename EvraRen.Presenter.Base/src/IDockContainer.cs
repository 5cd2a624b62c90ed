namespace EvraRen.Presenter.Base
{
    /// <summary>
    /// View that hosts docked windows.
    /// </summary>
    public interface IDockContainer : IView
    {
        /// <summary>
        /// Gets the underlying container object the windows are docked into.
        /// </summary>
        object DockContainer { get; }
    }
}
