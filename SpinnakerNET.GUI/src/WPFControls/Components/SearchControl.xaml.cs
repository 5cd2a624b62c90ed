/*
 * Declares the two internal search modes, Instant and Delayed, as an enum.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SpinnakerNET.GUI.WPFControls.Components
{
    internal enum SearchMode
    { 
        Instant,
        Delayed
    }
}
