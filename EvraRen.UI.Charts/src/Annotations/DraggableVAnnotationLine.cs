/*
 * Keeps a vertical OxyPlot line annotation at an X position that mouse drags or code can set,
 * turning pointer pixels into data values and redrawing after each move.
 */
using System;
using EvraRen.UI.Charts.Annotations;
using OxyPlot.Annotations;
using OxyPlot.Series;

namespace EvraRen.UI.Charts.Annotations
{
    /// <summary>
    /// Vertical draggable line for annotating a plot
    /// </summary>
    public class DraggableVAnnotationLine : DraggableAnnotationLine
    {
        public DraggableVAnnotationLine()
            :base(new LineAnnotation { Type = LineAnnotationType.Vertical })
        {
            //Register mouse move event
            _lineAnnotation.MouseMove += (s, e) =>
            {
                // Going through Position applies the Min/Max check, so a drag past either bound
                // leaves the line where it was.
                Position = _lineAnnotation.InverseTransform(e.Position).X;
                UpdateText(Position);
                _lineAnnotation.PlotModel.InvalidatePlot(false);
                e.Handled = true;
            };
        }

        /// <summary>
        /// Including draggable line updaing
        /// </summary>
        public override double Position
        {
            get { return _lineAnnotation.X; }
            set
            {
                // Out-of-range values are ignored, not clamped: with Max 10, setting 12 keeps the
                // old X and raises no PositionChanged.
                if ((Max.HasValue && value > Max.GetValueOrDefault()) || (Min.HasValue && value < Min.GetValueOrDefault()))
                    return;

                UpdateText(value);

                _lineAnnotation.X = value;
                // The annotation may not belong to a plot yet, so the redraw is skipped then.
                if(_lineAnnotation.PlotModel != null)
                    _lineAnnotation.PlotModel.InvalidatePlot(false);

                OnPositionChanged();
            }
        }
    }
}
