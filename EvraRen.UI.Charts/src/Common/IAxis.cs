namespace EvraRen.UI.Charts.Common
{
    /// <summary>
    /// Axis type enumeration (used in IAxis interface)
    /// </summary>
    public enum AxisType
    {
       Linear,
       Logarithmic,
       Category
    }

    /// <summary>
    /// Common interface for axes so chart users can change parameters of axes in a unified way.
    /// </summary>
    public interface IAxis
    {
        /// <summary>
        /// Axis title text.
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Bounds actually shown, which can differ from the set Minimum and Maximum after zoom or
        /// auto-scaling.
        /// </summary>
        double ActualMinimum { get; }
        double ActualMaximum { get; }

        double Minimum { get; set; }
        double Maximum { get; set; }

        double MajorStep { get; set; }
        double MinorStep { get; set; }

        /// <summary>
        /// Format string used for axis labels.
        /// </summary>
        string StringFormat { get; set; }
        bool UseSuperExponentialFormat { get; set; }

        void SetAxisType(AxisType type);
        /// <summary>
        /// Labels for a category axis.
        /// </summary>
        void AddAxisLabels(string[] labels);
    }
}
