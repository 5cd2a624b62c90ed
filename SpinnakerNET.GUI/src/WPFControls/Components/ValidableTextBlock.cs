using System.Windows;
using System.Windows.Controls;

namespace SpinnakerNET.GUI.WPFControls.Components
{
}
