using System;
using System.Windows.Controls;
using SpinnakerNET.GenApi;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>The camera feature tree as a control: it hosts the property grid and connects it.</summary>
    public class PropertyGridControl : UserControl
    {
        private readonly PropertyGridInternal _grid = new PropertyGridInternal();
        private bool _connected;

        public PropertyGridControl()
        {
            // With LastChildFill, the grid takes the whole control.
            DockPanel dock = new DockPanel { LastChildFill = true };
            dock.Children.Add(_grid);
            Content = dock;
        }

        public bool Connect(IManagedCamera camera)
        {
            // Holds the result of the latest Connect. A failed Connect marks the control
            // disconnected even after an earlier success.
            _connected = _grid.Connect(camera);
            return _connected;
        }

        public bool Connect(INodeMap nodeMap)
        {
            _connected = _grid.Connect(nodeMap);
            return _connected;
        }

        public bool IsConnected()
        {
            return _connected;
        }

        public void Disconnect()
        {
            _grid.Disconnect();
            // Cleared whatever the grid did.
            _connected = false;
        }

        public void RefreshProperties()
        {
            _grid.RefreshProperties();
        }
    }
}
