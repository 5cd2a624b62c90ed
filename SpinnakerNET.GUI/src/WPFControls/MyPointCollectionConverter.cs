/*
 * Turns the ObservableCollection<Point> from a binding into a new WPF PointCollection, copying the
 * points in order; conversion works in one direction only.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows;
using System.Globalization;

namespace SpinnakerNET.GUI.WPFControls
{
    public class MyPointCollectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var points = new PointCollection();
            // The cast throws if the bound value is not an ObservableCollection<Point>.
            ObservableCollection<Point> col = (ObservableCollection<Point>)value;
            foreach (var p in col)
                points.Add(p);
            return points;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back always gives null.
            return null;
        }
    }
}
