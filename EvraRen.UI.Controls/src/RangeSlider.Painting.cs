/*
 * Draws the slider back to front on each Paint: bar background, range fill, optional subrange,
 * border, boundary thumbs, mark, and last the value thumb so it sits on top. Thumbs are drawn by
 * moving two shared GraphicsPath shapes, centred on the origin, into place, filling them and
 * moving them back, so each shape must be restored after every use. The bounds of each painted
 * thumb are stored in fields that the mouse code hit-tests, so hit areas follow whatever was drawn
 * last.
 */
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Drawing2D;

namespace EvraRen.UI.Controls
{
    partial class RangeSlider
    {
        private void RangeSlider_Paint(object sender, PaintEventArgs e)
        {
            FillRangeSliderBackground(e.Graphics);

            PaintRange(e);

            if(ShowSubrange)
            {
                PaintSubrange(e);
            }

            PaintRangeBorder(e.Graphics);

            if(ShowRangeStart)
            {
                bool isSelected = _selectedPicker == SelectedPicker.RangeMin;
                if(RangeStartFixed)
                {
                    // Bounds are recorded for fixed boundaries too; the hit-test code skips them
                    // while the boundary is fixed.
                    _rangeStartPickerBounds = PaintReadOnlyPicker(e.Graphics, RangeStart, isSelected);
                }
                else
                {
                    _rangeStartPickerBounds = PaintMovablePicker(e.Graphics, RangeStart, isSelected);
                }
            }

            if(ShowRangeEnd)
            {
                bool isSelected = _selectedPicker == SelectedPicker.RangeMax;

                if(RangeEndFixed)
                {
                    _rangeEndPickerBounds = PaintReadOnlyPicker(e.Graphics, RangeEnd, isSelected);
                }
                else
                {
                    _rangeEndPickerBounds = PaintMovablePicker(e.Graphics, RangeEnd, isSelected);
                }
            }

            if(SliderMark != null)
            {
                PaintMark(e.Graphics, (int)SliderMark, _sliderMarkBrush);
            }

            // GetSelectedPicker tests these bounds before the boundary thumbs, matching the value
            // thumb being drawn on top of them.
            _valuePickerBounds = PaintValuePicker(e.Graphics);                      
        }

        private void PaintRange(PaintEventArgs e)
        {
            // With Outer connection and a crossed range the fill wraps around the ends: Min 0, Max
            // 100, RangeStart 70, RangeEnd 30 fills 0–30 and 70–100. Otherwise the span between
            // the boundaries is filled in either order, since PaintRectangle swaps them.
            if (RangeStart > RangeEnd && RangeBoundariesConnection == RangeBoundariesConnection.Outer)
            {
                PaintRectangle(e.Graphics, _rangeForegroundBrush, Min, RangeEnd);
                PaintRectangle(e.Graphics, _rangeForegroundBrush, RangeStart, Max);
            }
            else
            {
                PaintRectangle(e.Graphics, _rangeForegroundBrush, RangeStart, RangeEnd);
            }
        }

        private void PaintSubrange(PaintEventArgs e)
        {
            // Same wrap-around rule as PaintRange, applied to the subrange ends.
            if (SubrangeStart > SubrangeEnd && RangeBoundariesConnection == RangeBoundariesConnection.Outer)
            {
                PaintRectangle(e.Graphics, _subrangeBrush, Min, SubrangeEnd);
                PaintRectangle(e.Graphics, _subrangeBrush, SubrangeStart, Max);
            }
            else
            {
                PaintRectangle(e.Graphics, _subrangeBrush, SubrangeStart, SubrangeEnd);
            }
        }

        private void PaintRectangle(Graphics g, Brush brush, int fromValue, int toValue)
        {
            // Equal ends paint nothing, so an empty span leaves only the background.
            if (fromValue != toValue)
            {
                if (fromValue > toValue)
                {
                    int t = toValue;
                    toValue = fromValue;
                    fromValue = t;
                }

                int xLocation = _rangeSliderRectange.Location.X;
                int yLocation = _rangeSliderRectange.Location.Y;
                int rangeStartX = ConvertValueToPx(fromValue);
                // The +1 makes the fill include the pixel column of the end value: on a 200 px bar
                // over 0–100, values 10 to 20 give x 20 and width 40 - 20 + 1 = 21.
                int rangeWidth = ConvertValueToPx(toValue) - rangeStartX + 1;
                int rangeHeight = _rangeSliderRectange.Height;

                Rectangle foregroundRectangle = new Rectangle(rangeStartX + xLocation, yLocation, rangeWidth, rangeHeight);

                // A disabled control fills with the system control colour instead of the
                // configured brush.
                g.FillRectangle(Enabled ? brush : SystemBrushes.Control, foregroundRectangle);
            }
        }

        private void PaintMark(Graphics g, int markValue, SolidBrush brush)
        {
            int xMark = ConvertValueToPx(markValue);
            int xLocation = _rangeSliderRectange.Location.X;

            // A 3 px strip centred on the mark's pixel, covering the rows between the top and
            // bottom border lines.
            g.FillRectangle(brush, xMark + xLocation - 1, _rangeSliderRectange.Location.Y + 1, 3, _rangeSliderRectange.Height - 1);
        }

        private void FillRangeSliderBackground(Graphics g)
        {
            g.FillRectangle(Enabled ? _rangeBackgroundBrush : SystemBrushes.ScrollBar,
                _rangeSliderRectange.Location.X, _rangeSliderRectange.Location.Y,
                _rangeSliderRectange.Width, _rangeSliderRectange.Height);
        }

        private void PaintRangeBorder(Graphics g)
        {
            g.DrawRectangle(Enabled ? Pens.Black : SystemPens.ScrollBar,
                _rangeSliderRectange.Location.X, _rangeSliderRectange.Location.Y,
                _rangeSliderRectange.Width, _rangeSliderRectange.Height);
        }

        private RectangleF PaintReadOnlyPicker(Graphics g, int xValue, bool isSelected)
        {
            int xLocation = _rangeSliderRectange.Location.X;
            int x = ConvertValueToPx(xValue);
            // The arrow centre sits half a picker width below the bar, so its tip at local y -4
            // lands on the bar's bottom edge.
            int y = _rangeSliderRectange.Location.Y + _rangeSliderRectange.Height + _pickerSize.Width / 2;

            Brush fillBrush = isSelected ? Brushes.LightGray : Brushes.Gray;

            // The path is moved into place only for this fill and moved back by the opposite
            // offset, leaving it centred on the origin for the next thumb.
            RectangleF pickerBounds = TranslatePath(_arrowPath, x + xLocation, y);
            FillAndDrawPath(g, _arrowPath, fillBrush);
            TranslatePath(_arrowPath, -(x + xLocation), -y);

            PaintLineAtPosition(g, Pens.Black, xValue);

            return pickerBounds;
        }

        private RectangleF PaintMovablePicker(Graphics g, int xValue, bool isSelected)
        {
            int x = ConvertValueToPx(xValue);
            int y = _rangeSliderRectange.Location.Y + _rangeSliderRectange.Height + _pickerSize.Width / 2;

            Brush fillBrush = isSelected ? Brushes.LightGray : Brushes.Gray;

            // The left arrow is centred half a picker width left of the boundary; the right one
            // below is centred half a width right of it.
            int xHorizontalLocation = _rangeSliderRectange.Location.X - _pickerSize.Width / 2;

            // Rotating right turns the upward tip to point right, toward the boundary line; the
            // rotation is undone only after the move is reversed, because rotation is about the
            // origin.
            RotatePathRight(_arrowPath);
            RectangleF boundsLeft = TranslatePath(_arrowPath, x + xHorizontalLocation, y);
            FillAndDrawPath(g, _arrowPath, fillBrush);
            TranslatePath(_arrowPath, -(x + xHorizontalLocation), -y);
            RotatePathLeft(_arrowPath);

            xHorizontalLocation = _rangeSliderRectange.Location.X + _pickerSize.Width / 2;

            // Rotating left makes this arrow point left, toward the boundary from the right side.
            RotatePathLeft(_arrowPath);
            RectangleF boundsRight = TranslatePath(_arrowPath, x + xHorizontalLocation, y);
            FillAndDrawPath(g, _arrowPath, fillBrush);
            TranslatePath(_arrowPath, -(x + xHorizontalLocation), -y);
            RotatePathRight(_arrowPath);

            PaintLineAtPosition(g, Pens.Black, xValue);

            // Both arrows form one hit area, so grabbing either side drags the boundary.
            return RectangleF.Union(boundsLeft, boundsRight);
        }

        private RectangleF PaintValuePicker(Graphics g)
        {
            int xLocation = _rangeSliderRectange.Location.X;
            int xOffset = ConvertValueToPx(Value);
            // The thumb's top edge starts ThumbHeightOffset (2 px) above the bar and, being 21 px
            // tall, its tip ends below the 15 px bar.
            int y = _rangeSliderRectange.Location.Y - ThumbHeightOffset;

            Brush fillBrush = _selectedPicker == SelectedPicker.Value ? Brushes.LightGray : Brushes.Gray;
            // When Value sits exactly on the mark the thumb takes the mark colour, overriding the
            // hover highlight.
            fillBrush = !SliderMark.HasValue || Value != SliderMark.Value ? fillBrush : _sliderMarkBrush;

            RectangleF pickerBounds = TranslatePath(_pickerPath, xOffset + xLocation, y);
            FillAndDrawPath(g, _pickerPath, fillBrush);
            TranslatePath(_pickerPath, -(xOffset + xLocation), -y);                        

            return pickerBounds;
        }

        private void PaintLineAtPosition(Graphics g, Pen pen, int xPosition)
        {
            int xOffset = ConvertValueToPx(xPosition);
            int yLength = _rangeSliderRectange.Height;
            int xLocation = _rangeSliderRectange.Location.X;
            int yLocation = _rangeSliderRectange.Location.Y;

            g.DrawLine(Enabled ? pen : SystemPens.ScrollBar, xOffset + xLocation, yLocation,
                xOffset + xLocation, yLength + yLocation);
        }

        /// <summary>
        /// Changes the path in place and returns its bounds after the move, which callers keep in
        /// client coordinates for hit-testing.
        /// </summary>
        private RectangleF TranslatePath(GraphicsPath path, int translateX, int translateY)
        {
            RectangleF result;
            using (Matrix matrix = new Matrix())
            {
                matrix.Translate(translateX, translateY);
                path.Transform(matrix);
                result = path.GetBounds();
            }

            return result;
        }

        private void RotatePathLeft(GraphicsPath path)
        {
            // Matrix (0,-1,1,0) maps (x,y) to (y,-x): the arrow tip at (0,-4) goes to (-4,0),
            // pointing left.
            using (Matrix matrix = new Matrix(0, -1, 1, 0, 0, 0))
            {
                path.Transform(matrix);
            }
        }

        private void RotatePathRight(GraphicsPath path)
        {
            // Maps (x,y) to (-y,x), undoing RotatePathLeft: tip (0,-4) goes to (4,0), pointing
            // right.
            using (Matrix matrix = new Matrix(0, 1, -1, 0, 0, 0))
            {
                path.Transform(matrix);
            }
        }

        private void FillAndDrawPath(Graphics g, GraphicsPath path, Brush fillBrush)
        {
            // Antialiasing is switched on only for thumb shapes and the caller's mode is put back,
            // so later rectangles and lines are drawn in the caller's mode.
            SmoothingMode previousSmoothingMode = g.SmoothingMode;

            g.SmoothingMode = SmoothingMode.HighQuality;
            g.FillPath(Enabled ? fillBrush : SystemBrushes.ControlLight, path);
            g.DrawPath(Enabled ? Pens.Black : SystemPens.ScrollBar, path);

            g.SmoothingMode = previousSmoothingMode;
        }
    }
}
