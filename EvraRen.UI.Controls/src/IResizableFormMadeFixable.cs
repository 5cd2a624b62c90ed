namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Interface for anything that is resizable but can be locked to a fixed size as well.
    /// </summary>
    public interface IResizableFormMadeFixable
    {
        /// <summary>
        /// Tells whether the ability to resize is enable or disabled.
        /// 
        /// While disabled, the size of the window remains to one that was last time recorded.
        /// 
        /// </summary>
        bool ResizeEnabled { get; }

        /// <summary>
        /// Enables or disables the ability to perform resize.
        /// 
        /// Intended to implement some fixed-size forms in the application, for example help dialog, should always be able to be made
        /// fixed-size.
        /// 
        /// When resize is disabled, pressing maximize and minimize buttons is disabled as well.
        /// </summary>
        /// <param name="enable">If set to <c>true</c> then the abilty to resize is to be enabled otherwise the ability to resize is
        ///               to be disabled.</param>
        void SetResizeEnabled(bool enable);
    }
}
