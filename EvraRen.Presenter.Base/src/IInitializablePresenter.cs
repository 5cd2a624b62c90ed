namespace EvraRen.Presenter.Base
{
    /// <summary>
    /// Presenter that is initialized when its view is first shown and released when the view is closing.
    /// </summary>
    public interface IInitializablePresenter
    {
        /// <summary>
        /// True once InitializeOnFirstShow has run.
        /// </summary>
        bool Initialized { get; }

        /// <summary>
        /// Called when the view is first shown, not in the constructor, so the view already exists.
        /// </summary>
        void InitializeOnFirstShow();

        /// <summary>
        /// Releases what initialization acquired when the view is closing.
        /// </summary>
        void ReleaseOnClosing();
    }
}
