using System.Collections.Generic;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Presenter.DataTypes
{
    /// <summary>
    /// This class gathers data that can be plotted to graphs.
    /// </summary>
    public class GraphSeriesData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GraphSeriesData"/> class.
        /// </summary>
        /// <param name="graphName">Name of the graph.</param>
        public GraphSeriesData(string graphName)
        {
            // Both value lists start empty, never null; entries at the same index in XValues and
            // YValues form one point.
            GraphName = graphName;
            XValues = new List<GraphDataUnitBase>();
            YValues = new List<GraphDataUnitBase>();
        }

        /// <summary>
        /// Gets the x values.
        /// </summary>
        /// <value>
        /// The x values.
        /// </value>
        public List<GraphDataUnitBase> XValues { get; private set; }

        /// <summary>
        /// Gets the y values.
        /// </summary>
        /// <value>
        /// The y values.
        /// </value>
        public List<GraphDataUnitBase> YValues { get; private set; }

        /// <summary>
        /// Gets the name of the graph.
        /// </summary>
        /// <value>
        /// The name of the graph.
        /// </value>
        public string GraphName { get; private set; }
    }
}
