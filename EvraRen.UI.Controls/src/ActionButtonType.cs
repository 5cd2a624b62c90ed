using System;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Type of action of the button.
    /// </summary>
    public enum ActionButtonType
    {
        None,
        /// <summary>
        /// Lets a button act when Enter is pressed as the default action.
        /// </summary>
        AcceptOnEnterDefault,
        /// <summary>
        /// Lets a button act when Escape is pressed.
        /// </summary>
        CancelOnEsc,
    }
}
