namespace EvraRen.Presenter.Base
{
    /// <summary>
    /// Window that can be hidden and shown again.
    /// </summary>
    public interface IHideableWindowView : IWindowView
    {
        /// <summary>
        /// If set, closing the window closes it instead of hiding it.
        /// </summary>
        bool CloseNotHide { get; set; }

        /// <summary>
        /// Shows me.
        /// </summary>
        void Show();
    }
}
