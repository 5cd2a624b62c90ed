namespace EvraRen.Presenter.Base
{
    /// <summary>
    /// Window that may refuse to be closed.
    /// </summary>
    public interface ICloseableWindowView : IWindowView
    {
        /// <summary>
        /// Returns <c>true</c> if the window can be closed now.
        /// </summary>
        bool CanClose();
    }
}
