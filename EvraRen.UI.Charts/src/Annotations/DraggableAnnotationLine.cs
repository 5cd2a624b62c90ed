/*
 * Wraps an OxyPlot line annotation as a draggable red line whose visibility is stored in its
 * stroke thickness: 2 when shown and 0 when hidden. A left press while dragging is enabled
 * thickens the line as a highlight, and the release thins it again. Subclasses supply Position,
 * check it against Min and Max, and refresh the label through UpdateText.
 */
using System;
using EvraRen.Utilities;
using OxyPlot;
using OxyPlot.Annotations;

namespace EvraRen.UI.Charts.Annotations {
    public abstract class DraggableAnnotationLine : IDraggableAnnotationLine, IChartAnnotation {
        protected const int LineThickness = 2;
        protected const int Highlighting = 2;
        protected readonly LineAnnotation _lineAnnotation;

        protected DraggableAnnotationLine(LineAnnotation annotation) {
            _lineAnnotation = annotation;
            IsDraggingEnabled = true;
            ShowText = true;

            _lineAnnotation.StrokeThickness = LineThickness;
            _lineAnnotation.Color = OxyColors.Red;

            _lineAnnotation.MouseDown += (s, e) => {
                if (IsDraggingEnabled && Visible && e.ChangedButton == OxyMouseButton.Left) {
                    // The thickness goes from 2 to 4 while the button is held.
                    _lineAnnotation.StrokeThickness += Highlighting;
                    _lineAnnotation.PlotModel.InvalidatePlot(false);
                    e.Handled = true;
                }
            };

            _lineAnnotation.MouseUp += (s, e) => {
                _lineAnnotation.StrokeThickness -= Highlighting;
                _lineAnnotation.PlotModel.InvalidatePlot(false);
                e.Handled = true;
            };
        }

        public Annotation Annotation { get { return _lineAnnotation; } }

        public bool ShowText { get; set; }

        public bool IsDraggingEnabled { get; set; }

        public abstract double Position { get; set; }

        public bool Visible {
            get { return _lineAnnotation.StrokeThickness > 0; }
            set {
                // Returns early when the thickness already matches the requested state, so no text
                // update or redraw happens without a change.
                if (Math.Abs(_lineAnnotation.StrokeThickness - (value ? LineThickness : 0)) < double.Epsilon) return;
                _lineAnnotation.StrokeThickness = value ? LineThickness : 0;
                UpdateText(Position);
                if (_lineAnnotation.PlotModel != null) _lineAnnotation.PlotModel.InvalidatePlot(false);
            }
        }

        public event EventHandler PositionChanged;

        public double? Min { get; set; }

        public double? Max { get; set; }

        protected void UpdateText(double position) {
            // Three decimals are shown, so 1.23456 reads "1.235"; the label is cleared when text
            // is off or the line is hidden.
            _lineAnnotation.Text = ShowText && Visible ? string.Format("{0:0.000}", position) : null;
        }

        protected void OnPositionChanged() {
            PositionChanged.SafeInvoke(this);
        }
    }
}
