namespace EvraRen.UI.Panels
{
    using System;

    /// <summary>
    /// Markers for the combo box entries of the 3D graph's context menu.
    /// </summary>
    [Flags()]
    enum Graph3DContextMenuComboBoxType
    {
        /// <summary>
        /// Distinct bits let both combo boxes be tested with a single mask; None clears them.
        /// </summary>
        None                        = 0,

        [LocalizedDescription("viewRotationPivot")]
        ViewRotationPivot           = 1 << 0,

        [LocalizedDescription("displayedValue")]
        DisplayedValue              = 1 << 1,
    }
}
