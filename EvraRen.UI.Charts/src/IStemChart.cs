namespace EvraRen.UI.Charts
{
    /// <summary>
    /// Interface for stem charts.
    /// </summary>
    public interface IStemChart : IDataPointSeriesChart
    {
        /// <summary>
        /// Setts base isoline of stem chart (specially essential for stress plot where is 0.02 percent of deformation setted as 0 by convention). 
        /// If used in stress plot it need to be called before series and lines adding.
        /// </summary>
        double BaseValue { get; set; }

    }
}
