using System;

namespace EvraRen.UI.Charts.Annotations
{
    /// <summary>
    /// Common interface for all draggable annotation lines.
    /// </summary>
    public interface IDraggableAnnotationLine : IChartAnnotation
    {
        /// <summary>
        /// Position of an annotation (e.g. value of point it points).
        /// </summary>
        double Position { get; set; }

        /// <summary>
        /// Lowest position the annotation may take.
        /// </summary>
        double? Min { get; set; }

        /// <summary>
        /// Highest position the annotation may take.
        /// </summary>
        double? Max { get; set; }

        /// <summary>
        /// Whenever to show text.
        /// </summary>
        bool ShowText { get; set; }

        /// <summary>
        /// Enables annotation's dragging.
        /// </summary>
        bool IsDraggingEnabled { get; set; }

        /// <summary>
        /// Shows or hides the annotation on the chart.
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// Raised when Position changes to a value inside the Min and Max limits.
        /// </summary>
        event EventHandler PositionChanged;
    }
}
