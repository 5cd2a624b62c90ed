/*
 * Wraps an image drawing control in a window that sizes itself to its content, and exposes camera
 * connect, start, stop, snap and disconnect calls. Each call first checks that the control exists.
 * Start, Stop, Snap and Disconnect also do nothing unless a camera is connected, so calling them
 * before Connect is silently ignored. Connect forwards the camera, two null arguments and true to
 * the control's own Connect and returns its result.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace SpinnakerNET.GUI
{
    public partial class ImageDrawingWindow : Window
    {
        GUI.WPFControls.ImageDrawingControl _imageDrawingControl;

        public ImageDrawingWindow()
        {
            InitializeComponent();
            _imageDrawingControl = new GUI.WPFControls.ImageDrawingControl(false);
            DockPanel dpanel = new DockPanel();
            dpanel.LastChildFill = true;
            dpanel.Children.Add(_imageDrawingControl);
            AddChild(dpanel);
            Title = "Image Drawing Window";
            // WidthAndHeight makes the window grow or shrink to the control's size rather than
            // keep a fixed size.
            SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
        }

        public void Start()
        {
            if (_imageDrawingControl != null)
            {
                if (_imageDrawingControl.IsConnected())
                {
                    _imageDrawingControl.Start();
                }
            }
        }

        public void Stop()
        {
            if(_imageDrawingControl != null)
            {
                if(_imageDrawingControl.IsConnected())
                {
                    _imageDrawingControl.Stop();
                }
            }
        }

        public void Snap()
        {
            if(_imageDrawingControl != null)
            {
                if (_imageDrawingControl.IsConnected())
                {
                    _imageDrawingControl.Snap();
                }
            }
        }

        /// <summary>
        /// Returns false without connecting when no control exists. Otherwise the control's answer
        /// is returned unchanged.
        /// </summary>
        public bool Connect(IManagedCamera camera)
        {
            if (_imageDrawingControl != null)
            {
                return _imageDrawingControl.Connect(camera, null, null, true);
            }
            return false;
        }

        public void Disconnect()
        {
            if (_imageDrawingControl != null)
            {
                if (_imageDrawingControl.IsConnected())
                {
                    _imageDrawingControl.Disconnect();
                }
            }
        }

        public bool IsConnected()
        {
            if (_imageDrawingControl != null)
            {
                return _imageDrawingControl.IsConnected();
            }
            return false;
        }

        /// <summary>
        /// Reports false when there is no control, the same answer as "not streaming".
        /// </summary>
        public bool IsStreaming()
        {
            if (_imageDrawingControl != null)
            {
                return _imageDrawingControl.IsStreaming();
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

        public void ShowModal()
        {
            // Returns at once without showing anything when no control exists. Otherwise
            // ShowDialog blocks until the window closes.
            if (_imageDrawingControl == null)
                return;

            this.ShowDialog();
        }
    }
}
