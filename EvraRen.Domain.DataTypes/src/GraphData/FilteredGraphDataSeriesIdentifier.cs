/*
 * Identifies a series made by filtering another series. It keeps the source identifier and the
 * filter name and takes the source's physical unit.
 */
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Properties;

namespace EvraRen.Domain.DataTypes.GraphData
{
	[DataContract]
	public class FilteredGraphDataSeriesIdentifier : GraphDataSeriesIdentifier
	{

		public FilteredGraphDataSeriesIdentifier()
		{}

		/// <summary>
		/// The source must not be null, because its PhysicalUnit is read for the base constructor.
		/// </summary>
		internal FilteredGraphDataSeriesIdentifier(GraphDataSeriesIdentifier source, string filterName) : base(source.PhysicalUnit)
		{
			Source = source;
			FilterName = filterName;
		}

		[DataMember]
		public GraphDataSeriesIdentifier Source { get; set; }
		
		[DataMember]
		public string FilterName { get; set; }

		public override string OriginalName
		{
			// Built again on each read from the source's ToString text.
			get { return string.Format("{0} ({1} {2})", Source, FilterName, Properties.DataTypes.filter); }
		}
	}
}
