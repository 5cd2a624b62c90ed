/*
 * Shows a property grid control in a window for browsing a node map or a camera's features.
 * Closing the window does not destroy it: the Closing handler hides it and cancels the close, so
 * the same instance stays connected and can be shown again. Connect, Disconnect and
 * RefreshFeatures forward to the grid after a null check.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using SpinnakerNET.GenApi;

namespace SpinnakerNET.GUI
{
    public partial class PropertyGridWindow : Window
    {
        GUI.WPFControls.PropertyGridControl _propertyGrid;

        public PropertyGridWindow()
        {
            InitializeComponent();
            Title = "NorraTor Property Grid";
            _propertyGrid = new GUI.WPFControls.PropertyGridControl();
            // dockPanel is declared in the XAML, so InitializeComponent must run before this line.
            dockPanel.Children.Add(_propertyGrid);
            this.Closing += new System.ComponentModel.CancelEventHandler(PropertyGridWindow_Closing);
        }

        void PropertyGridWindow_Closing(object sender, CancelEventArgs e)
        {
            Hide();
            // Cancelling keeps the window object reusable, because a closed WPF window cannot be
            // shown again.
            e.Cancel = true;
        }

        public bool Connect(INodeMap nodeMap)
        {
            if (_propertyGrid != null)
            {
                return _propertyGrid.Connect(nodeMap);
            }
            return false;
        }

        public bool IsConnected()
        {
            if (_propertyGrid != null)
            {
                return _propertyGrid.IsConnected();
            }
            return false;
        }

        /// <summary>
        /// Returns the grid's own result, or false when no grid exists.
        /// </summary>
        public bool Connect(IManagedCamera camera)
        {
            if (_propertyGrid != null)
            {
                return _propertyGrid.Connect(camera);
            }
            return false;
        }

        public void SetTitle(string title)
        {
            Title = title;
        }

        public string GetTitle()
        {
            return Title;
        }

        public void Disconnect()
        {
            if (_propertyGrid != null)
            {
                _propertyGrid.Disconnect();
            }
        }

        public void ShowModal()
        {
            if (_propertyGrid == null)
                return;

            this.ShowDialog();
        }

        public void RefreshFeatures()
        {
            if (_propertyGrid != null)
            {
                _propertyGrid.RefreshProperties();
            }
        }
    }
}
