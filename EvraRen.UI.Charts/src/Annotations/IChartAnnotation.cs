using OxyPlot.Annotations;

namespace EvraRen.UI.Charts.Annotations
{
    /// <summary>
    /// Common interface for all chart's annotations.
    /// </summary>
    public interface IChartAnnotation
    {
        /// <summary>
        /// Returns anonnotation in OxyPlot form, that can be addded to the OxyPlot plot.
        /// </summary>
        /// <returns></returns>
        Annotation Annotation { get; }
    }
}
