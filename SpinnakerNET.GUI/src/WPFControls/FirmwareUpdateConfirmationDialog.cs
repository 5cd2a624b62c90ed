using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>Asks for the firmware file of a device's update; Cancelled unless the user confirms with a file.</summary>
    internal class FirmwareUpdateConfirmationDialog : Window
    {
        private readonly TextBox _path = new TextBox { MinWidth = 300, Margin = new Thickness(4) };

        public FirmwareUpdateConfirmationDialog(DeviceInformation info)
        {
            // Starts true, so any close other than Update with a path reports cancelled.
            Cancelled = true;
            Title = string.Format("Firmware Update - {0} ({1})", info.DeviceModelName, info.DeviceID);
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;

            Button browse = new Button { Content = "Browse...", Margin = new Thickness(4) };
            browse.Click += (s, e) =>
            {
                OpenFileDialog dialog = new OpenFileDialog { Title = "Select firmware file" };
                // ShowDialog returns a nullable bool, and only true means a file was chosen.
                // Otherwise the box keeps its earlier text.
                if (dialog.ShowDialog(this) == true)
                {
                    _path.Text = dialog.FileName;
                }
            };
            Button update = new Button { Content = "Update", Margin = new Thickness(4), IsDefault = true };
            update.Click += (s, e) =>
            {
                // Any non-empty text counts, whether typed or browsed. The file is not checked
                // here.
                Cancelled = string.IsNullOrEmpty(_path.Text);
                Close();
            };
            Button cancel = new Button { Content = "Cancel", Margin = new Thickness(4), IsCancel = true };

            StackPanel file = new StackPanel { Orientation = Orientation.Horizontal };
            file.Children.Add(_path);
            file.Children.Add(browse);
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(update);
            buttons.Children.Add(cancel);
            StackPanel root = new StackPanel { Margin = new Thickness(8) };
            root.Children.Add(new TextBlock { Text = "Firmware file:", Margin = new Thickness(4) });
            root.Children.Add(file);
            root.Children.Add(buttons);
            Content = root;
        }

        public bool Cancelled { get; private set; }

        /// <summary>
        /// Reads the box as it stands now. It is meaningful only when Cancelled is false.
        /// </summary>
        public string FilePath { get { return _path.Text; } }
    }
}
