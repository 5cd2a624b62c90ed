using System.Windows.Forms;
using EvraRen.Utilities;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// Orientation of this compound component consisting of 2 numeric up down.
    /// </summary>
    public enum RangeBoundariesConnection
    {
        Inner, // Left up-down is lower and right up-down is upper boundary
        /// <summary>
        /// Swaps which up-down holds the upper bound compared with Inner.
        /// </summary>
        Outer // Left up-down is upper and right up-down is lower boundary
    }
}
