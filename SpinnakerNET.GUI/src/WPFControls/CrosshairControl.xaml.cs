/*
 * A dialog window for editing a crosshair's stroke thickness, line length and X/Y offsets. Each
 * value is a property that raises PropertyChanged so the XAML bindings follow it. The constructor
 * seeds the values, and every text edit re-checks the boxes to enable or disable OK. OK parses the
 * boxes and slider back into the properties and closes with DialogResult true. Cancel closes with
 * false and leaves the seeded values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Interaction logic for CrosshairControl.xaml
    /// </summary>
    public partial class CrosshairControl : Window, INotifyPropertyChanged
    {
        private int      _offsetX;
        private int      _offsetY;
        private uint      _length;
        private uint      _thickness;

        public CrosshairControl( uint length, uint thickness, int offsetX = 0, int offsetY = 0)
        {
            this.InitializeComponent();
            // DataContext is set before the properties are assigned, so the bindings are already
            // listening when the seeding setters raise PropertyChanged.
            this.DataContext = this;


            OffsetX = offsetX;
            OffsetY = offsetY;
            LineLength = length;
            StrokeThickness = thickness;
        }

        public int OffsetX
        {
            get { return _offsetX; }
            set
            {
                _offsetX = value;
                NotifyPropertyChanged("OffsetX");
            }
        }

        public int OffsetY
        {
            get { return _offsetY; }
            set
            {
                _offsetY = value;
                NotifyPropertyChanged("OffsetY");
            }
        }

        public uint LineLength
        {
            get { return _length; }
            set
            {
                _length = value;
                NotifyPropertyChanged("LineLength");
            }
        }

        public uint StrokeThickness
        {
            get { return _thickness; }
            set
            {
                _thickness = value;
                NotifyPropertyChanged("StrokeThickness");
            }
        }

        private bool IsTextAllowed()
        {
            uint       uintVar;
            int        intVar;
            bool result = true;

            // Using &= rather than && makes all three boxes parse every time, and the result is
            // true only if each one succeeds. Thickness must fit an unsigned value, so "-5" fails
            // here, while "-5" is a valid offset below.
            result &= UInt32.TryParse(m_txt_strokeThickness.Text, out uintVar);
            result &= Int32.TryParse(m_txt_xOffset.Text, out intVar);
            // intVar is reused because only the success flags count; the parsed numbers are thrown
            // away.
            result &= Int32.TryParse(m_txt_yOffset.Text, out intVar);

            return result;
        }

        public bool CanClose
        {
            get { return IsTextAllowed(); }
        }

        private void txtChanged(object sender, TextChangedEventArgs e)
        {
            btn_ok.IsEnabled = IsTextAllowed();
        }

        #region INotifyPropertyChanged Members
        public void NotifyPropertyChanged( string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private void OnButtonClick( object sender, RoutedEventArgs e)
        {
            // Parse throws on text that TryParse rejects, so this handler depends on txtChanged
            // enabling btn_ok only while IsTextAllowed holds. Length comes from the slider, and
            // the uint cast truncates its double value, so 12.7 becomes 12.
            this.StrokeThickness    = UInt32.Parse(this.m_txt_strokeThickness.Text);
            this.LineLength         = (uint)this.m_slider_lineLength.Value;
            this.OffsetX            = Int32.Parse(this.m_txt_xOffset.Text);
            this.OffsetY            = Int32.Parse(this.m_txt_yOffset.Text);

            this.DialogResult = true;
            this.Close();
        }

        private void OnButtonCancelClick( object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
