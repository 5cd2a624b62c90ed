/*
 * Holds a filtered value that wraps its source unit. It copies the source's category and wraps the
 * source's identifier with the filter name.
 */
namespace EvraRen.Domain.DataTypes.GraphData
{
	public class FilteredGraphDataUnit : GraphDataUnitBase
	{
		private readonly FilteredGraphDataSeriesIdentifier _identifier;
		private readonly GraphDataUnitBase _source;

		public FilteredGraphDataUnit(double? dataValue, GraphDataUnitBase source, string filterName)
			: base(dataValue, source.Category)
		{
			_identifier = new FilteredGraphDataSeriesIdentifier(source.SeriesIdentifier, filterName);
			_source = source;
		}

		public override GraphDataSeriesIdentifier SeriesIdentifier
		{
			get { return _identifier; }
		}

		public override bool Enabled
		{
			// Read through the source on each call, so the filtered unit is enabled exactly when
			// its source is.
			get { return _source.Enabled; }
		}

		public GraphDataUnitBase Source
		{
			get { return _source; }
		}
	}
}
