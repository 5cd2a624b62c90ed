/*
 * A horizontal draggable line whose Position is the line's Y value; dragging maps the cursor to a
 * data Y and assigns it through the bounded Position setter.
 */
using OxyPlot;
using OxyPlot.Annotations;

namespace EvraRen.UI.Charts.Annotations {
    public class DraggableHAnnotationLine : DraggableAnnotationLine {
        public DraggableHAnnotationLine()
            : base(new LineAnnotation { Type = LineAnnotationType.Horizontal }) {
            _lineAnnotation.MouseMove += (s, e) => {
                Position = _lineAnnotation.InverseTransform(e.Position).Y;
                UpdateText(Position);
                _lineAnnotation.PlotModel.InvalidatePlot(false);
                e.Handled = true;
            };
        }

        public override double Position {
            get { return _lineAnnotation.Y; }
            set {
                // Values outside Min or Max are dropped silently: with Max 10, a drag to 12 leaves
                // the line at its last accepted Y and raises no event.
                if ((Max.HasValue && value > Max.Value) || (Min.HasValue && value < Min.Value)) {
                    return;
                }

                UpdateText(value);
                _lineAnnotation.Y = value;
                if (_lineAnnotation.PlotModel != null) {
                    _lineAnnotation.PlotModel.InvalidatePlot(false);
                }

                OnPositionChanged();
            }
        }
    }
}
