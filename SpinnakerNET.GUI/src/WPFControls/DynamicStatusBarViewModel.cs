using System.ComponentModel;
using System.Windows;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// One item of the image view's status bar: a camera feature shown through a label control,
    /// or a viewer value (cursor, zoom, frame rate...) set by the view. Text is what the status
    /// bar and its menu show; TextVisibility follows IsVisible.
    /// </summary>
    public class DynamicStatusBarViewModel : INotifyPropertyChanged
    {
        private string _name = string.Empty;
        private string _value = string.Empty;
        private bool _isVisible;
        private LabelControl _geniCamLabelControl;

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public DynamicStatusBarItemTypes ItemType { get; set; } = DynamicStatusBarItemTypes.undefined;
        public UINameSpace UINamespace { get; set; } = UINameSpace.undefined;
        public string ToolTip { get; set; }

        public string Name
        {
            get { return _name; }
            set { _name = value; NotifyPropertyChanged("Name"); NotifyPropertyChanged("Text"); }
        }

        public string Value
        {
            get { return _value; }
            set { _value = value; NotifyPropertyChanged("Value"); NotifyPropertyChanged("Text"); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; NotifyPropertyChanged("IsVisible"); NotifyPropertyChanged("TextVisibility"); }
        }

        public Visibility TextVisibility
        {
            get { return _isVisible ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>The label bound to the camera feature; its name and content make the text.</summary>
        public LabelControl GeniCamLabelControl
        {
            get { return _geniCamLabelControl; }
            set
            {
                if (_geniCamLabelControl != null)
                {
                    _geniCamLabelControl.PropertyChanged -= Label_PropertyChanged;
                }
                _geniCamLabelControl = value;
                if (_geniCamLabelControl != null)
                {
                    _geniCamLabelControl.PropertyChanged += Label_PropertyChanged;
                }
                NotifyPropertyChanged("Text");
            }
        }

        /// <summary>"Name: value" for a camera feature, "Name: value" or the name alone for a viewer value.</summary>
        public string Text
        {
            get
            {
                if (_geniCamLabelControl != null)
                {
                    return _geniCamLabelControl.ControlNameLabel + ": " + _geniCamLabelControl.ContentLabel;
                }
                return string.IsNullOrEmpty(_value) ? _name : _name + ": " + _value;
            }
        }

        private void Label_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ContentLabel" || e.PropertyName == "ControlNameLabel")
            {
                NotifyPropertyChanged("Text");
            }
        }

        /// <summary>Lets go of the feature's label.</summary>
        public void Disconnect()
        {
            if (_geniCamLabelControl != null)
            {
                _geniCamLabelControl.Disconnect();
                GeniCamLabelControl = null;
            }
        }
    }
}
