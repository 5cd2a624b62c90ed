/*
 * Holds the text shown in an image viewer's status display, all as preformatted strings: cursor
 * position, pixel value, zoom, sizes, several frame rates, time, image format, frame ID and
 * timestamp. Each string setter stores the value and raises PropertyChanged with the property's
 * name, so bound controls refresh as soon as a caller assigns new text. The default constructor
 * fills the fields with caption or empty text. The copy constructor copies the string properties
 * from another instance. NodeMap is a plain holder and raises no change notification.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;
using SpinnakerNET.GenApi;

namespace SpinnakerNET.GUI
{
    internal class ImageStreamInformation : INotifyPropertyChanged
    {
        /// <summary>
        /// Unlike the string fields, this one is exposed through a property that does not notify
        /// bindings, so a change to it is not shown until something else refreshes.
        /// </summary>
        private SpinnakerNET.GenApi.NodeMap _nodeMap = null;
        private string _CursorPosition;
        private string _pixelValue;
        private string _ZoomLevel;
        private string _DisplaySize;
        private string _ProcessedFPS;
        private string _DisplayedFPS;
        private string _RequestedFPS;
        private string _ReceivedFPS;
        private string _Seconds;
        private string _Milliseconds;
        private string _Height;
        private string _Width;
        private string _PixelFormat;
        private string _BPP;
        private string _frameID;
        private string _timestamp;

        public NodeMap NodeMap
        {
            get { return _nodeMap; }
            set { _nodeMap = value; }
        }

        public string CursorPosition
        {
            get { return _CursorPosition; }
            // This setter and each one below raise PropertyChanged even when the new value equals
            // the old one.
            set
            {
                _CursorPosition = value;
                // The name passed must match the property name exactly, or controls bound to it
                // will not refresh.
                NotifyPropertyChanged("CursorPosition");
            }
        }

        public string PixelValue
        {
            get { return _pixelValue; }
            set
            {
                _pixelValue = value;
                NotifyPropertyChanged("PixelValue");
            }
        }

        public string ZoomLevel
        {
            get { return _ZoomLevel; }
            set
            {
                _ZoomLevel = value;
                NotifyPropertyChanged("ZoomLevel");
            }
        }

        public string DisplaySize
        {
            get { return _DisplaySize; }
            set
            {
                _DisplaySize = value;
                NotifyPropertyChanged("DisplaySize");
            }
        }

        public string ProcessedFPS
        {
            get { return _ProcessedFPS; }
            set
            {
                _ProcessedFPS = value;
                NotifyPropertyChanged("ProcessedFPS");

            }
        }

        public string DisplayedFPS
        {
            get { return _DisplayedFPS; }
            set
            {
                _DisplayedFPS = value;
                NotifyPropertyChanged("DisplayedFPS");
            }
        }

        public string RequestedFPS
        {
            get { return _RequestedFPS; }
            set
            {
                _RequestedFPS = value;
                NotifyPropertyChanged("RequestedFPS");
            }
        }

        public string ReceivedFPS
        {
            get { return _ReceivedFPS; }
            set
            {
                _ReceivedFPS = value;
                NotifyPropertyChanged("ReceivedFPS");
            }
        }

        public string Seconds
        {
            get { return _Seconds; }
            set
            {
                _Seconds = value;
                NotifyPropertyChanged("Seconds");
            }
        }

        public string Milliseconds
        {
            get { return _Milliseconds; }
            set
            {
                _Milliseconds = value;
                NotifyPropertyChanged("Milliseconds");
            }
        }

        public string Height
        {
            get { return _Height; }
            set
            {
                _Height = value;
                NotifyPropertyChanged("Height");
            }
        }

        public string Width
        {
            get { return _Width; }
            set
            {
                _Width = value;
                NotifyPropertyChanged("Width");
            }
        }

        public string PixelFormat
        {
            get { return _PixelFormat; }
            set
            {
                _PixelFormat = value;
                NotifyPropertyChanged("PixelFormat");
            }
        }

        public string BPP
        {
            get { return _BPP; }
            set
            {
                _BPP = value;
                NotifyPropertyChanged("BPP");
            }
        }

        public string FrameID
        {
            get { return _frameID; }
            set
            {
                _frameID = value;
                NotifyPropertyChanged("FrameID");
            }
        }
        public string Timestamp
        {
            get { return _timestamp; }
            set
            {
                _timestamp = value;
                NotifyPropertyChanged("Timestamp");
            }
        }

        /// <summary>
        /// The properties raise PropertyChanged during construction, but no handler can be attached
        /// yet, so nothing is notified.
        /// </summary>
        public ImageStreamInformation()
        {
            // Caption text rather than a value, so these two show their label until a real value
            // is assigned.
            CursorPosition = "Cursor Position";
            PixelValue = "Pixel Value";
            ZoomLevel = string.Empty;
            DisplaySize = string.Empty;
            // ProcessedFPS is not assigned here, so it starts as null while the other text fields
            // start empty.
            DisplayedFPS = string.Empty;
            RequestedFPS = string.Empty;
            ReceivedFPS = string.Empty;
            Seconds = string.Empty;
            Milliseconds = string.Empty;
            Height = string.Empty;
            Width = string.Empty;
            PixelFormat = string.Empty;
            BPP = string.Empty;
            FrameID = string.Empty;
            Timestamp = string.Empty;
        }

        /// <summary>
        /// Copies the strings but not NodeMap and not any PropertyChanged subscribers, so the copy
        /// starts with no listeners. Info must be non-null, or the first read throws
        /// NullReferenceException.
        /// </summary>
        public ImageStreamInformation(ImageStreamInformation Info)
        {
            BPP = Info.BPP;
            CursorPosition = Info.CursorPosition;
            PixelValue = Info.PixelValue;
            DisplayedFPS = Info.DisplayedFPS;
            DisplaySize = Info.DisplaySize;
            Height = Info.Height;
            Milliseconds = Info.Milliseconds;
            PixelFormat = Info.PixelFormat;
            ProcessedFPS = Info.ProcessedFPS;
            ReceivedFPS = Info.ReceivedFPS;
            RequestedFPS = Info.RequestedFPS;
            Seconds = Info.Seconds;
            Width = Info.Width;
            ZoomLevel = Info.ZoomLevel;
            FrameID = Info.FrameID;
            Timestamp = Info.Timestamp;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Passing the name lets a binding update only the one field that changed.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            // With no subscribers the event field is null, and invoking it would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
