/*
 * Holds the slider's backing state: the Min–Max bounds, the range and subrange boundaries, the
 * current value, keyboard step and optional mark, the show and fixed flags for the boundary
 * thumbs, and the brushes that painting fills with.
 */
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvraRen.UI.Controls
{
    partial class RangeSlider
    {
        /// <summary>
        /// Names which thumb the pointer is over or dragging; None means no thumb is hit.
        /// </summary>
        private enum SelectedPicker
        {
            None,
            Value,
            RangeMin,
            RangeMax
        }

        private int _min;
        private int _max = 100;

        private int _rangeStart;
        private int _rangeEnd = 100;

        private int _subrangeStart;
        private int _subrangeEnd = 100;

        private int _value = 50;
        private int _stepSize = 1;
        private int? _sliderMark;

        private int _valueOnMouseDown;

        private bool _showSubrange;
        private bool _rangeStartFixed;
        private bool _rangeEndFixed;
        private bool _showRangeStart = true;
        private bool _showRangeEnd = true;

        private SolidBrush _rangeBackgroundBrush = new SolidBrush(Color.White);
        private SolidBrush _rangeForegroundBrush = new SolidBrush(Color.LightBlue);
        private SolidBrush _subrangeBrush = new SolidBrush(Color.GreenYellow);
        private SolidBrush _sliderMarkBrush = new SolidBrush(Color.Red);
    }
}
