/*
 * Shows a modal dialog for entering a loupe's width, height and aspect ratio as text, and uses the
 * window itself as the data context, raising a change notification from each property setter. The
 * OK button is enabled only while all three text boxes parse as doubles. Clicking OK parses the
 * boxes back into the properties and closes with a true dialog result; cancel closes with false.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace SpinnakerNET.GUI.WPFControls
{
    public partial class LoupeControl : Window, INotifyPropertyChanged
    {
        private double _loupeHeight;
        private double _loupeWidth;
        private double _loupeAspectRatio;

        /// <summary>
        /// DataContext is set to the window before the initial values are assigned, so any binding
        /// against this window picks them up through the setters' change notifications.
        /// </summary>
        public LoupeControl(double width, double height, double aspectRatio)
        {
            InitializeComponent();
            DataContext = this;

            LoupeWidth = width;
            LoupeHeight = height;
            LoupeAspectRatio = aspectRatio;
        }

        public double LoupeHeight
        {
            get { return _loupeHeight; }
            set
            {
                _loupeHeight = value;
                NotifyPropertyChanged("LoupeHeight");
            }
        }

        public double LoupeWidth
        {
            get { return _loupeWidth; }
            set
            {
                _loupeWidth = value;
                NotifyPropertyChanged("LoupeWidth");
            }
        }

        public double LoupeAspectRatio
        {
            get { return _loupeAspectRatio; }
            set
            {
                _loupeAspectRatio = value;
                NotifyPropertyChanged("LoupeAspectRatio");
            }
        }

        /// <summary>
        /// The &amp;= keeps every parse running, and the result is true only when all three boxes
        /// hold text that parses as a double; an empty or non-numeric box in any of them makes it
        /// false.
        /// </summary>
        private bool IsTextAllowed()
        {
            double number1;
            double number2;
            double number3;

            bool b = true;
            b &= double.TryParse(m_txt_loupeWidth.Text, out number1);
            b &= double.TryParse(m_txt_loupeHeight.Text, out number2);
            b &= double.TryParse(m_txt_loupeAspectRatio.Text, out number3);
            return b;
        }

        public bool CanClose
        {
            get { return IsTextAllowed(); }
        }

        /// <summary>
        /// Runs on every text change, so the OK button always reflects whether the current input is
        /// valid.
        /// </summary>
        private void txtChanged(object sender, TextChangedEventArgs e)
        {
            btn_ok.IsEnabled = IsTextAllowed();
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// double.Parse here relies on the OK button having been enabled only after IsTextAllowed
        /// succeeded; each setter raises its own notification before the dialog closes.
        /// </summary>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            LoupeHeight = double.Parse(m_txt_loupeHeight.Text);
            LoupeWidth = double.Parse(m_txt_loupeWidth.Text);
            LoupeAspectRatio = double.Parse(m_txt_loupeAspectRatio.Text);
            DialogResult = true;
            Close();
        }

        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
