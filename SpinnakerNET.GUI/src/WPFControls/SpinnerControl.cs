using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Up and down buttons that step Value by Change within Minimum and Maximum and raise
    /// ValueChanged with the old and new value.
    /// </summary>
    public class SpinnerControl : UserControl
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(decimal), typeof(SpinnerControl),
                new FrameworkPropertyMetadata(0m, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public SpinnerControl()
        {
            Minimum = decimal.MinValue;
            Maximum = decimal.MaxValue;
            Change = 1;
            // A RepeatButton keeps raising Click while held, so holding a button steps repeatedly.
            RepeatButton up = new RepeatButton { Content = "\u25B2", FontSize = 6, Padding = new Thickness(0) };
            RepeatButton down = new RepeatButton { Content = "\u25BC", FontSize = 6, Padding = new Thickness(0) };
            // Clamping happens only on these steps. Example: Value 9.5, Change 1, Maximum 10 gives
            // 10. Setting Value directly or through a binding is not clamped.
            up.Click += (s, e) => Value = Math.Min(Maximum, Value + Change);
            down.Click += (s, e) => Value = Math.Max(Minimum, Value - Change);
            StackPanel panel = new StackPanel { Width = 14 };
            panel.Children.Add(up);
            panel.Children.Add(down);
            Content = panel;
        }

        public decimal Value
        {
            get { return (decimal)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; }
        public decimal Change { get; set; }

        public event RoutedPropertyChangedEventHandler<decimal> ValueChanged;

        /// <summary>
        /// WPF calls this only when the value really changes, so setting the same value raises no
        /// ValueChanged.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SpinnerControl spinner = (SpinnerControl)d;
            if (spinner.ValueChanged != null)
            {
                spinner.ValueChanged(spinner, new RoutedPropertyChangedEventArgs<decimal>((decimal)e.OldValue, (decimal)e.NewValue));
            }
        }
    }
}
