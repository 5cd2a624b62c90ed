/*
 * Reads six integer features from the node map and draws them to scale: the canvas is sized in
 * sensor pixels and the uniform viewbox shrinks it to fit. Connect checks the features and then
 * calls Refresh. Each action writes nodes and ends with Refresh, so the drawing, the text and the
 * button states come from the values the camera accepted. After UnInitializePage the control no
 * longer reaches the camera.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using SpinnakerNET.GenApi;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Draws the sensor and the region of interest (OffsetX, OffsetY, Width, Height against
    /// WidthMax and HeightMax) and moves the region to the sensor's centre or sets it to the whole
    /// sensor. It reports the region as text and whether the two actions can be done now.
    /// </summary>
    internal class ROIControl : UserControl
    {
        public delegate void ImageTextInformationHandler(string position, string dimension);
        public delegate void ButtonStatusHandler(bool status);

        public event ImageTextInformationHandler OnUpdateImageTextInformation;
        public event ButtonStatusHandler OnUpdateMaxImageSizeButton;
        public event ButtonStatusHandler OnUpdateCenterROIButton;

        private INodeMap _nodeMap;
        private readonly Canvas _canvas = new Canvas();
        private readonly Rectangle _sensor = new Rectangle { Fill = Brushes.DimGray };
        private readonly Rectangle _roi = new Rectangle { Stroke = Brushes.Yellow, Fill = new SolidColorBrush(Color.FromArgb(64, 255, 255, 0)) };
        private readonly Viewbox _viewbox = new Viewbox { Stretch = Stretch.Uniform };

        public ROIControl(INodeMap nodeMap)
        {
            _nodeMap = nodeMap;
            _canvas.Children.Add(_sensor);
            _canvas.Children.Add(_roi);
            _viewbox.Child = _canvas;
            Content = _viewbox;
        }

        public int MaxViewboxHeight
        {
            // An unset MaxHeight is infinity, and it is reported as 0.
            get { return double.IsInfinity(_viewbox.MaxHeight) ? 0 : (int)_viewbox.MaxHeight; }
            set { _viewbox.MaxHeight = value; }
        }

        private IInteger Node(string name)
        {
            // Returns null once the node map is dropped; callers other than Connect use the result
            // without checking it.
            return _nodeMap == null ? null : _nodeMap.GetNode<IInteger>(name);
        }

        /// <summary>True when the camera has the six features and they can be read.</summary>
        public bool Connect()
        {
            foreach (string name in new[] { "OffsetX", "OffsetY", "Width", "Height", "WidthMax", "HeightMax" })
            {
                IInteger node = Node(name);
                if (node == null || !node.IsReadable)
                {
                    return false;
                }
            }
            Refresh();
            return true;
        }

        public void Refresh()
        {
            if (_nodeMap == null)
            {
                return;
            }
            // Relies on every node existing, which Connect has checked before its first Refresh.
            long maxW = Node("WidthMax").Value, maxH = Node("HeightMax").Value;
            long x = Node("OffsetX").Value, y = Node("OffsetY").Value, w = Node("Width").Value, h = Node("Height").Value;
            // Sizing the canvas to the sensor lets the viewbox scale the sensor and the region
            // together.
            _canvas.Width = _sensor.Width = maxW;
            _canvas.Height = _sensor.Height = maxH;
            _roi.Width = w;
            _roi.Height = h;
            // Integer division: a 2448 wide sensor gives 2448 / 200 = 12, so the outline stays
            // visible after scaling down. The minimum is 1.
            _roi.StrokeThickness = Math.Max(1, maxW / 200);
            Canvas.SetLeft(_roi, x);
            Canvas.SetTop(_roi, y);
            if (OnUpdateImageTextInformation != null)
            {
                OnUpdateImageTextInformation(string.Format("Position: ({0}, {1})", x, y), string.Format("Dimension: {0} x {1}", w, h));
            }
            bool offsetsWritable = Node("OffsetX").IsWritable && Node("OffsetY").IsWritable;
            if (OnUpdateCenterROIButton != null)
            {
                // Centring is offered only when the region is smaller than the sensor in at least
                // one direction, and both offsets can be written.
                OnUpdateCenterROIButton(offsetsWritable && (w < maxW || h < maxH));
            }
            if (OnUpdateMaxImageSizeButton != null)
            {
                OnUpdateMaxImageSizeButton(offsetsWritable && Node("Width").IsWritable && Node("Height").IsWritable);
            }
        }

        /// <summary>Offsets to zero first, so the larger size is not refused at the old offset.</summary>
        public void SetMaxROI()
        {
            Node("OffsetX").Value = Node("OffsetX").Min;
            Node("OffsetY").Value = Node("OffsetY").Min;
            Node("Width").Value = Node("Width").Max;
            Node("Height").Value = Node("Height").Max;
            Refresh();
        }

        /// <summary>Moves the region to the sensor's centre, on the offsets' increments.</summary>
        public void SetCenterROI()
        {
            Center(Node("OffsetX"), Node("WidthMax").Value - Node("Width").Value);
            Center(Node("OffsetY"), Node("HeightMax").Value - Node("Height").Value);
            Refresh();
        }

        private static void Center(IInteger offset, long room)
        {
            long value = room / 2;
            // Rounds down onto the increment grid that starts at Min. For example, room 1000 gives
            // 500; with Min 0 and Increment 8, 500 % 8 = 4, so the result is 496. The next line
            // then clamps it to Min..Max.
            value -= (value - offset.Min) % offset.Increment;
            offset.Value = Math.Max(offset.Min, Math.Min(offset.Max, value));
        }

        public void UnInitializePage()
        {
            // From here on, Refresh returns at once.
            _nodeMap = null;
        }
    }
}
