namespace EvraRen.Presenter.Base
{
    /// <summary>
    /// Window that can be shown docked in a <see cref="IDockContainer" />.
    /// </summary>
    public interface IDockableWindowView : IWindowView
    {
        /// <summary>
        /// Shows the window docked in the given container.
        /// </summary>
        void ShowDocked(IDockContainer parentWhereWindowWillBeDocked);
    }
}
