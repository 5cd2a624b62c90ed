/*
 * A small window for entering a displayed frame rate, bound to its own properties through
 * DataContext. Each edit checks the text box as a float to enable or disable OK. Clicking OK or
 * pressing Return in the text box or window sets NewChangesMade before closing, so the opener can
 * tell a confirmed edit from a plain close.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;


namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Interaction logic for DisplayedFPSControl.xaml
    /// </summary>
    public partial class DisplayedFPSControl : Window, INotifyPropertyChanged
    {
        private float      _displayedFPS = 0;
        private bool       _enableFPSControl = false;
        private bool       _newChangesMade = false;

        #region Constructors

        public DisplayedFPSControl()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        #endregion

        /// <summary>
        /// Text is valid when float.TryParse accepts it under the current culture; for example
        /// "30.5" passes and "abc" fails.
        /// </summary>
        static bool IsTextAllowed( string text)
        {
            float temp = 0;

            return float.TryParse(text, out temp);
        }

        public float DisplayedFPS
        {
            get { return _displayedFPS; }
            set
            {
                _displayedFPS = value;
                NotifyPropertyChanged("DisplayedFPS");
            }
        }

        public bool EnableFPSControl
        {
            get { return _enableFPSControl; }
            set
            {
                _enableFPSControl = value;
                NotifyPropertyChanged("EnableFPSControl");
            }
        }

        public bool CanClose
        {
            get { return IsTextAllowed(txt_FPS.Text); }
        }

        public bool NewChangesMade
        {
            get { return _newChangesMade; }
            // Unlike the other setters, this one raises no PropertyChanged.
            set { _newChangesMade = value; }
        }

        #region INotifyPropertyChanged Members
        public void NotifyPropertyChanged( string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged( this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private void TextBox_KeyDown( object sender, KeyEventArgs e)
        {
            if ( e.Key == Key.Return && IsTextAllowed(txt_FPS.Text))
            {
                _newChangesMade = true;
                ((TextBox)(sender)).GetBindingExpression(TextBox.TextProperty).UpdateSource();
                this.Close();
            }
        }
         

        private void Button_Click( object sender, RoutedEventArgs e)
        {
            // Sets the flag without re-checking the text. That check lives in txt_FPS_TextChanged,
            // which disables btn_ok whenever the text does not parse.
            _newChangesMade = true;
            this.Close();
        }

        private void Window_KeyDown( object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && IsTextAllowed(txt_FPS.Text))
            {
                _newChangesMade = true;
                this.Close();
            }
        }

        private void txt_FPS_TextChanged( object sender, TextChangedEventArgs e)
        {
            btn_ok.IsEnabled = IsTextAllowed(txt_FPS.Text);
        }
    }
}
