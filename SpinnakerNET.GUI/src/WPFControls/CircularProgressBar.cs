using System.Windows;
using System.Windows.Controls;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>A progress display for long device operations: a message above, the bar, a message below.</summary>
    internal class CircularProgressBar : UserControl
    {
        private readonly TextBlock _top = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(4) };
        private readonly ProgressBar _bar = new ProgressBar { Minimum = 0, Maximum = 100, Width = 200, Height = 16 };
        private readonly TextBlock _bottom = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(4), TextWrapping = TextWrapping.Wrap };

        public CircularProgressBar()
        {
            StackPanel panel = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
            panel.Children.Add(_top);
            panel.Children.Add(_bar);
            panel.Children.Add(_bottom);
            Content = panel;
        }

        /// <summary>Per cent done, 0 to 100.</summary>
        public double Value
        {
            get { return _bar.Value; }
            set { _bar.Value = value; }
        }

        public string TopMessage
        {
            get { return _top.Text; }
            set { _top.Text = value; }
        }

        public string BottomMessage
        {
            get { return _bottom.Text; }
            set { _bottom.Text = value; }
        }
    }
}
