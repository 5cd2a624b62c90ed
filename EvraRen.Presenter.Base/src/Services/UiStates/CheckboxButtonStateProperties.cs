using System.Drawing;

namespace EvraRen.Presenter.Base.Services.UiStates
{
    /// <summary>
    ///     Infonnation where Checked/Unchecked button
    ///     should be set. E.g. in Applied to Run Test runTitleCheckbox.
    ///     Visual representation of pressed and unpressed button.
    /// </summary>
    public struct CheckboxButtonStateProperties
    {
        /// <summary>
        /// Drives the toggle button's pressed look. The states use checked only while the matching
        /// operation is active or paused.
        /// </summary>
        public bool ButtonIsChecked { get; internal set; }
        /// <summary>
        /// Background colour for the button in this state, e.g. LightCoral while checked and a
        /// per-button colour while unchecked.
        /// </summary>
        public Color BackColor { get; internal set; }
    }
}
