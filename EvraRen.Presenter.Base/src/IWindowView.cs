namespace EvraRen.Presenter.Base
{
    /// <summary>
    /// Methods and properties which every derived class @window (also from form or user control derived)
    /// should support for show/hide purposes. Methods could be called from main thread or from subscribed
    /// background thread, which synchronizes result on window's foreground UI thread.
    /// </summary>
    public interface IWindowView : IView
    {
        /// <summary>
        /// Window caption text.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Closes me.
        /// </summary>
        void Close();
        /// <summary>
        /// Hides me.
        /// </summary>
        void Hide();
        /// <summary>
        /// Makes me foreground window for user.
        /// </summary>
        void Activate();
    }
}
