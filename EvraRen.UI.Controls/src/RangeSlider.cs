/*
 * Turns the slider state into a WinForms control: setters check values against Min–Max, clamp
 * dependent values, raise change events and repaint. MouseDown picks a thumb by its painted bounds
 * or else by nearest value, and MouseMove drags it while the button is held; arrow keys step Value
 * through ProcessCmdKey. An application-wide message filter reports the key release after an arrow
 * step. Resize computes the bar rectangle that painting and both value–pixel conversions depend
 * on.
 */
using System;
using System.Windows.Forms;

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvraRen.UI.Controls
{
    public partial class RangeSlider : UserControl, IMessageFilter
    {
        private const int DefaultControlHeight = 30;
        private const int ThumbHeightOffset = 2;
        private const int SelectionRangeHeight = 15;
        private const int WM_KEYUP = 0x0101;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;
        /// <summary>
        /// Width and height of the value thumb; the width also sizes the boundary arrows and the
        /// margins beside the bar.
        /// </summary>
        private readonly Size _pickerSize;
        /// <summary>
        /// Both paths are built around the origin and are moved, rotated and moved back during each
        /// paint, so they hold their base shape between paints.
        /// </summary>
        private readonly GraphicsPath _arrowPath = new GraphicsPath();
        private readonly GraphicsPath _pickerPath = new GraphicsPath();

        /// <summary>
        /// True between MouseDown and MouseUp; MouseMove changes values only while it is set.
        /// </summary>
        private bool _isValueSelectionActive;
        /// <summary>
        /// Set on every key-down seen by ProcessCmdKey, modifier bits included, and read by
        /// PreFilterMessage on the next key-up.
        /// </summary>
        private Keys _lastPressedKey;
        /// <summary>
        /// Thumb chosen at MouseDown; it stays the drag target even when the pointer leaves its
        /// bounds.
        /// </summary>
        private SelectedPicker _movingPicker;
        private RectangleF _rangeEndPickerBounds;
        /// <summary>
        /// Bar area in client coordinates, assigned only in the Resize handler and used by painting
        /// and both value–pixel conversions.
        /// </summary>
        private Rectangle _rangeSliderRectange;
        private RectangleF _rangeStartPickerBounds;
        /// <summary>
        /// Thumb drawn highlighted: the hovered one, or the dragged one during a drag.
        /// </summary>
        private SelectedPicker _selectedPicker;
        private RectangleF _valuePickerBounds;

        #region Public Events
        [Description("Fired when RangeStart or RangeEnd is changed.")]
        public event EventHandler RangeChanged;

        [Description("Fired when Value is changed.")]
        public event EventHandler ValueChanged;

        [Description("Fired when Value is changed and mouse left button is released.")]
        public event EventHandler ValueChangedOnMouseUp;

        [Description("Fired when Value is changed and modification key is pressed.")]
        public event EventHandler ValueChangedOnKeyPressed;

        [Description("Fired when Value is changed and modification key is released.")]
        public event EventHandler ValueChangedOnKeyUp;
        #endregion

        #region Public Properties
        [Description("Minimum value of the slider.")]
        [DefaultValue(0)]
        public int Min
        {
            get
            {
                return _min;
            }
            set
            {
                // The new bound is stored first so the CheckRange calls inside the dependent
                // setters already test against it. RangeEnd is raised before RangeStart because,
                // with crossing disabled, raising RangeStart first past a lower RangeEnd would
                // clamp it back below Min.
                _min = value;

                if (RangeEnd < _min)
                {
                    RangeEnd = _min;
                }

                if (!ShowRangeStart)
                {
                    RangeStart = _min;
                }

                if (RangeStart < _min)
                {
                    RangeStart = _min;
                }

                if (SubrangeStart < _min)
                {
                    SubrangeStart = _min;
                }

                // Comparing a null mark gives false, so an unset mark is left alone; a mark
                // outside the new bounds is cleared, not moved.
                if (SliderMark < _min)
                {
                    SliderMark = null;
                }

                if (Value < _min)
                {
                    Value = _min;
                }

                Invalidate();
            }
        }

        [Description("Maximum value of the slider.")]
        [DefaultValue(100)]
        public int Max
        {
            get
            {
                return _max;
            }
            set
            {
                // Mirrors Min: RangeStart is lowered first so a later RangeEnd drop is not clamped
                // up to a start above Max, and a hidden end thumb is pinned to Max.
                _max = value;

                if (RangeStart > _max)
                {
                    RangeStart = _max;
                }

                if(!ShowRangeEnd)
                {
                    RangeEnd = _max;
                }

                if (RangeEnd > _max)
                {
                    RangeEnd = _max;
                }

                if (SubrangeEnd > _max)
                {
                    SubrangeEnd = _max;
                }

                if (SliderMark > _max)
                {
                    SliderMark = null;
                }

                if (Value > _max)
                {
                    Value = _max;
                }

                Invalidate();
            }
        }

        [Description("Start value of the selection range.")]
        [DefaultValue(0)]
        public int RangeStart
        {
            get
            {
                return _rangeStart;
            }
            set
            {
                // Out-of-range values throw before anything changes; with crossing disabled an
                // in-range value above RangeEnd is quietly lowered to it.
                CheckRange(value);

                if(!RangeCrossingEnabled && value > RangeEnd)
                {
                    value = RangeEnd;
                }

                // RangeChanged and the repaint happen only on a real change; Refresh repaints at
                // once rather than queueing like Invalidate.
                if (_rangeStart != value)
                {
                    _rangeStart = value;

                    if(RangeChanged != null)
                    {
                        RangeChanged(this, EventArgs.Empty);
                    }

                    Refresh();
                }
            }
        }

        /// <summary>
        /// Shared check for the range, subrange, mark and value setters, using the current Min and
        /// Max.
        /// </summary>
        private void CheckRange(int value)
        {
            if (value < Min || value > Max)
            {
                throw new ArgumentOutOfRangeException("value", "Value must be in the range from Min to Max");
            }
        }

        [Description("Maximum value of the selection range.")]
        [DefaultValue(100)]
        public int RangeEnd
        {
            get
            {
                return _rangeEnd;
            }
            set
            {
                CheckRange(value);

                // Mirrors RangeStart: with crossing disabled a value below RangeStart is raised to
                // it.
                if (!RangeCrossingEnabled && value < RangeStart)
                {
                    value = RangeStart;
                }

                if (_rangeEnd != value)
                {
                    _rangeEnd= value;

                    if (RangeChanged != null)
                    {
                        RangeChanged(this, EventArgs.Empty);
                    }

                    Refresh();
                }
            }
        }

        [Description("Start value of the selection subrange.")]
        [DefaultValue(0)]
        public int SubrangeStart
        {
            get
            {
                return _subrangeStart;
            }
            set
            {
                // Unlike the range boundaries, subrange ends are not ordered against each other
                // and raise no event.
                CheckRange(value);

                if (_subrangeStart != value)
                {
                    _subrangeStart = value;
                    Invalidate();
                }
            }
        }

        [Description("End value of the selection subrange.")]
        [DefaultValue(100)]
        public int SubrangeEnd
        {
            get
            {
                return _subrangeEnd;
            }
            set
            {
                CheckRange(value);               

                if (_subrangeEnd != value)
                {
                    _subrangeEnd = value;
                    Invalidate();
                }
            }
        }

        [Description("Mark value in the range slider.")]
        public int? SliderMark
        {
            get
            {
                return _sliderMark;
            }
            set
            {
                // Null clears the mark unchecked; a number must lie within Min–Max.
                if(value != null)
                {
                    CheckRange((int)value);
                }

                if(_sliderMark != value)
                {
                    _sliderMark = value;
                    Invalidate();
                }
            }
        }

        [Description("Current value.")]
        [DefaultValue(50)]
        public int Value
        {
            get
            {
                return _value;
            }
            set
            {
                CheckRange(value);

                // In this mode Value is the range midpoint and setting it shifts the whole range
                // at a fixed width. Example: Min 0, Max 100, range 20–40 and value 95 give old
                // midpoint 30 and delta 65, limited to 100 - 40 = 60, so the range becomes 80–100.
                if(IsRangeDefinedBySlider == true)
                {
                    int selectionRange = RangeEnd - RangeStart;
                    int oldValue = RangeStart + selectionRange / 2;

                    int delta = value - oldValue;

                    if (delta < 0)
                    {
                        delta = Math.Max(Min, RangeStart + delta) - RangeStart;
                    }

                    if (delta > 0)
                    {
                        delta = Math.Min(Max, RangeEnd + delta) - RangeEnd;
                    }

                    // The leading boundary is moved first; with crossing disabled the other boundary
                    // would otherwise be clamped by its old value, so this order matters.
                    if (delta > 0)
                    {
                        RangeEnd += delta;
                        RangeStart += delta;
                    }
                    else
                    {
                        RangeStart += delta;
                        RangeEnd += delta;
                    }
                    // Value is recomputed from the moved range, so the example above stores 90
                    // rather than 95; each boundary assignment may also fire RangeChanged.
                    value = RangeStart + selectionRange / 2;                    
                }


                if (_value != value)
                {
                    _value = value;

                    if (ValueChanged != null)
                    {
                        ValueChanged(this, EventArgs.Empty);
                    }

                    Refresh();
                }
            }
        }

        [Description("Number of position the slider moves in response to keyboard input (arrow keys).")]
        [DefaultValue(1)]
        public int StepSize
        {
            get
            {
                return _stepSize;
            }
            set
            {
                // Zero or negative steps are rejected; no upper limit is enforced.
                if (value <= 0)
                {
                    throw new ArgumentException("StepSize must be greater than 0.");
                }

                _stepSize = value;
            }
        }

        [Description("Is range defined by slider?"), DefaultValue(false)]
        public bool IsRangeDefinedBySlider{ get; set; }

        [Description("Background color of the range."), 
        DefaultValue(typeof(Color), "White")]
        public Color RangeBackColor
        {
            get
            {
                return _rangeBackgroundBrush.Color;
            }
            set
            {
                // The previous brush is disposed and a new one created; painting reads the field
                // on every paint, so the new colour shows after Invalidate.
                _rangeBackgroundBrush.Dispose();
                _rangeBackgroundBrush = new SolidBrush(value);
                Invalidate();
            }
        }

        [Description("Foreground color of the range."), 
        DefaultValue(typeof(Color), "LightBlue")]
        public Color RangeForeColor
        {
            get
            {
                return _rangeForegroundBrush.Color;
            }
            set
            {
                _rangeForegroundBrush.Dispose();
                _rangeForegroundBrush = new SolidBrush(value);
                Invalidate();
            }
        }

        [Description("Color of the subrange."), DefaultValue(typeof(Color), "GreenYellow")]
        public Color SubrangeColor
        {
            get
            {
                return _subrangeBrush.Color;
            }
            set
            {
                _subrangeBrush.Dispose();
                _subrangeBrush = new SolidBrush(value);

                Invalidate();
            }
        }

        [Description("Color of slider mark."), DefaultValue(typeof(Color), "Red")]
        public Color SliderMarkColor
        {
            get
            {
                return _sliderMarkBrush.Color;
            }
            set
            {
                _sliderMarkBrush.Dispose();
                _sliderMarkBrush = new SolidBrush(value);
                Invalidate();
            }
        }

        [Description("Indicates whether subrange will be shown."), DefaultValue(false)]
        public bool ShowSubrange
        {
            get
            {
                return _showSubrange;
            }
            set
            {
                _showSubrange = value;
                Invalidate();
            }
        }

        [Description("Indicates whether range start thumb modification by mouse will be enabled."), DefaultValue(false)]
        public bool RangeStartFixed
        {
            get
            {
                return _rangeStartFixed;
            }
            set
            {
                _rangeStartFixed = value;
                Invalidate();
            }
        }

        [Description("Indicates whether range maximum thumb modification by mouse will be enabled."), DefaultValue(false)]
        public bool RangeEndFixed
        {
            get
            {
                return _rangeEndFixed;
            }
            set
            {
                _rangeEndFixed = value;
                Invalidate();
            }
        }

        [Description("Indicates whether RangeStart can be larger than RangeEnd."), DefaultValue(false)]
        public bool RangeCrossingEnabled
        {
            get;
            set;
        }

        [Description("Indicates how RangeStart and RangeEnd will be connected."), DefaultValue(RangeBoundariesConnection.Inner)]
        public RangeBoundariesConnection RangeBoundariesConnection
        {
            get;
            set;
        }

        [DefaultValue(true)]
        public bool ShowRangeStart
        {
            get
            {
                return _showRangeStart;
            }
            set
            {
                if(!value)
                {
                    // Hiding the start thumb also fixes it so the mouse cannot grab it; showing it
                    // again leaves RangeStartFixed set.
                    RangeStartFixed = true;                  
                }

                _showRangeStart = value;
                Invalidate();
            }
        }

        [DefaultValue(true)]
        public bool ShowRangeEnd
        {
            get
            {
                return _showRangeEnd;
            }
            set
            {
                if (!value)
                {
                    // Same rule as ShowRangeStart, for the end thumb.
                    RangeEndFixed = true;
                }

                _showRangeEnd = value;
                Invalidate();
            }
        }
        #endregion
      
        protected override Size DefaultSize
        {
            get
            {
                // Keeps the base width and sets the default height to DefaultControlHeight.
                return new Size(base.DefaultSize.Width, DefaultControlHeight);
            }
        }

        public RangeSlider()
        {
            AutoScaleMode = AutoScaleMode.Font;

            // The filter sees messages for the whole application thread, not only this control,
            // and is removed in Dispose.
            Application.AddMessageFilter(this);

            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            _pickerSize = new Size(8, 21);
            // Value thumb outline, 8 by 21 px with its top edge centred on x = 0: straight sides
            // down to y = 16 (21 * 4 / 5 in integer arithmetic), then a point at the bottom
            // centre.
            _pickerPath.AddPolygon(new Point[]
                {
                    new Point(-_pickerSize.Width / 2, 0),
                    new Point(_pickerSize.Width / 2, 0),
                    new Point(_pickerSize.Width / 2, _pickerSize.Height * 4 / 5),
                    new Point(0, _pickerSize.Height),
                    new Point(-_pickerSize.Width / 2, _pickerSize.Height * 4 / 5),
                });

            // Triangle with its base at y = 4 and tip at y = -4, pointing up and centred on the
            // origin so it can be rotated in place.
            _arrowPath.AddPolygon(new Point[]
                {
                    new Point(-_pickerSize.Width / 2, _pickerSize.Width / 2),
                    new Point(_pickerSize.Width / 2, _pickerSize.Width / 2),
                    new Point(0, -_pickerSize.Width / 2),
                });


            RegisterUIEvents();
        }

        public bool PreFilterMessage(ref Message m)
        {
            // Because the filter sees every key-up in the application, the event fires on any key
            // release while the last key this control handled was a plain arrow.
            if(m.Msg == WM_KEYUP)
            {
                Keys key = _lastPressedKey;
                if((key == Keys.Left || key == Keys.Up || key == Keys.Right || key == Keys.Down) && ValueChangedOnKeyUp != null)
                {
                    ValueChangedOnKeyUp(this, EventArgs.Empty);
                }
            }
            // Returning false lets every message continue to its normal target.
            return false;
        }

        #region UI events
        private void RegisterUIEvents()
        {
            Paint += new PaintEventHandler(RangeSlider_Paint);
            MouseDown += new MouseEventHandler(RangeSlider_MouseDown);
            MouseUp += new MouseEventHandler(RangeSlider_MouseUp);
            MouseMove += new MouseEventHandler(RangeSlider_MouseMove);
            MouseLeave += new EventHandler(RangeSlider_MouseLeave);
            Resize += new EventHandler(RangeSlider_Resize);
        }

        private void RangeSlider_MouseDown(object sender, MouseEventArgs e)
        {
            // The value at press time lets MouseUp raise ValueChangedOnMouseUp only when the drag
            // actually changed Value.
            _isValueSelectionActive = true;
            _valueOnMouseDown = Value;

            _movingPicker = GetNearestSelectedPicker(e.Location);
            // Running the move handler at once makes a click jump the chosen thumb to the pointer
            // without waiting for movement.
            RangeSlider_MouseMove(sender, e);      
        }

        private void RangeSlider_MouseUp(object sender, MouseEventArgs e)
        {
            if(_valueOnMouseDown != Value && ValueChangedOnMouseUp != null)
            {
                ValueChangedOnMouseUp(this, EventArgs.Empty);
            }
            _isValueSelectionActive = false;
        }

        private SelectedPicker GetNearestSelectedPicker(Point location)
        {
            SelectedPicker selectedPicker = GetSelectedPicker(location);
            if(selectedPicker == SelectedPicker.None)
            {
                int positionValue = ConvertPxToValue(location.X - _rangeSliderRectange.Location.X);

                int deltaValue = Math.Abs(positionValue - Value);
                int deltaRangeStart = Math.Abs(positionValue - RangeStart);
                int deltaRangeEnd = Math.Abs(positionValue - RangeEnd);

                int minDelta = Math.Min(deltaValue, Math.Min(deltaRangeStart, deltaRangeEnd));

                // Ties go to Value, then RangeMin, then RangeMax, and fixed boundaries are
                // skipped. If the nearest is fixed and nothing ties, the result is None: Value 50,
                // fixed RangeStart 20, RangeEnd 80 and a click at 25 give deltas 25, 5 and 55, so
                // nothing moves.
                if(minDelta == deltaValue)
                {
                    selectedPicker = SelectedPicker.Value;
                }
                else if(!RangeStartFixed && minDelta == deltaRangeStart)
                {
                    selectedPicker = SelectedPicker.RangeMin;
                }
                else if(!RangeEndFixed && minDelta == deltaRangeEnd)
                {
                    selectedPicker = SelectedPicker.RangeMax;
                }
            }

            return selectedPicker;
        }

        private void RangeSlider_MouseMove(object sender, MouseEventArgs e)
        {
            SelectedPicker selectedPicker = GetSelectedPicker(e.Location);
            // The hover highlight is updated on every move, with a repaint queued only when it
            // changes.
            if(selectedPicker != _selectedPicker)
            {
                _selectedPicker = selectedPicker;
                Invalidate();
            }

            if(!_isValueSelectionActive)
            {
                return;
            }
            // During a drag the dragged thumb stays highlighted even outside its bounds.
            _selectedPicker = _movingPicker;

            int newValue = ConvertPxToValue(e.Location.X - _rangeSliderRectange.Location.X);
            if(_movingPicker == SelectedPicker.Value)
            {
                // Pixels beyond the bar convert to values past Min or Max, so each branch clamps
                // before assigning to a setter that would throw.
                Value = Math.Min(Math.Max(newValue, Min), Max);
            }
            else if (!RangeStartFixed && _movingPicker == SelectedPicker.RangeMin)
            {                
                // Without crossing RangeStart cannot pass RangeEnd; with it the start may move
                // anywhere up to Max.
                int maxValue = RangeCrossingEnabled ? Max : RangeEnd;
                RangeStart = Math.Min(Math.Max(newValue, Min), maxValue);
            }
            else if(!RangeEndFixed && _movingPicker == SelectedPicker.RangeMax)
            {
                int minValue = RangeCrossingEnabled ? Min : RangeStart;
                RangeEnd = Math.Min(Math.Max(newValue, minValue), Max);
            }
        }

        private SelectedPicker GetSelectedPicker(Point p)
        {
            SelectedPicker selectedPicker = SelectedPicker.None;

            // Hit priority is value thumb, then end thumb, then start thumb, deciding which wins
            // where thumbs overlap; fixed boundaries are never hit.
            if(_valuePickerBounds.Contains(p.X, p.Y))
            {
                selectedPicker = SelectedPicker.Value;
            }
            else if (!RangeEndFixed && _rangeEndPickerBounds.Contains(p.X, p.Y))
            {
                selectedPicker = SelectedPicker.RangeMax;
            }
            else if (!RangeStartFixed && _rangeStartPickerBounds.Contains(p.X, p.Y))
            {
                selectedPicker = SelectedPicker.RangeMin;
            }

            return selectedPicker;
        }
        private void RangeSlider_Resize(object sender, EventArgs e)
        {
            // The bar leaves one picker width plus one pixel on the left and plus two on the
            // right. A 200 by 30 client area gives a 181 px bar at x 9 and y = 15 - 7 - 2 = 6.
            Size rangeSliderSize = new Size(ClientRectangle.Width - (_pickerSize.Width * 2 + 3), SelectionRangeHeight);


            int x = ClientRectangle.Location.X + _pickerSize.Width + 1;
            int y = ClientRectangle.Height / 2 - SelectionRangeHeight / 2 - ThumbHeightOffset;
            Point rangeSliderLocation = new Point(x, y);
            
            _rangeSliderRectange = new Rectangle(rangeSliderLocation, rangeSliderSize);

            Invalidate();
        }

        private void RangeSlider_MouseLeave(object sender, EventArgs e)
        {
            // The hover highlight is cleared when the pointer leaves the control.
            _selectedPicker = SelectedPicker.None;
            Invalidate();
        }
        #endregion     

        private int ConvertValueToPx(int value)
        {
            int sliderRange = Max - Min;
            if(sliderRange > 0)
            {
                // The integer result truncates: with Min 0, Max 100 and a 200 px bar, value 50
                // maps to 100 px. When Max equals Min every value maps to 0, so there is no
                // division by zero.
                return (value - Min) * _rangeSliderRectange.Width / sliderRange;
            }

            return 0;
        }

        private int ConvertPxToValue(int px)
        {
            // Adding 0.5 before the int cast rounds non-negative offsets to the nearest value: on
            // a 200 px bar over 0–100, px 101 gives 50.5 + 0.5, stored as 51, and px 100 gives
            // 50.5, stored as 50.
            return Min + (int)(((double)px * (Max - Min)) / _rangeSliderRectange.Width + 0.5);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Only key-down messages are handled; keyData carries modifiers, so Shift plus an
            // arrow falls through to the base handler.
            if(msg.Msg == WM_KEYDOWN || msg.Msg == WM_SYSKEYDOWN)
            {
                bool result = false;

                _lastPressedKey = keyData;

                switch (keyData)
                {
                    case Keys.Down:
                    case Keys.Left:
                        // Clamps at Min instead of stepping past it, keeping the request within
                        // what CheckRange accepts; Up and Right clamp at Max the same way.
                        Value = Value - StepSize >= Min? Value - StepSize: Min;
                        result = true;
                        break;

                    case Keys.Up:
                    case Keys.Right:
                        Value = Value + StepSize <= Max? Value + StepSize : Max;
                        result = true;
                        break;
                }

                // Handled arrows are consumed and go no further, and ValueChangedOnKeyPressed
                // fires even when Value was already at the limit and did not change.
                if(result == true)
                {
                    if(ValueChangedOnKeyPressed != null)
                    {
                        ValueChangedOnKeyPressed(this, EventArgs.Empty);
                    }
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                // Releases the paths and current brushes and unregisters the message filter added
                // in the constructor.
                _arrowPath.Dispose();
                _pickerPath.Dispose();
                _subrangeBrush.Dispose();
                _rangeForegroundBrush.Dispose();
                _rangeBackgroundBrush.Dispose();
                _sliderMarkBrush.Dispose();

                Application.RemoveMessageFilter(this);
            }

            base.Dispose(disposing);
        }
    }
}
