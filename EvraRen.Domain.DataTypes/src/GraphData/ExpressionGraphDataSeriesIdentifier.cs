/*
 * Identifies an expression series by name and physical unit, and keeps its display text in
 * _string. The internal constructor and the post-deserialization hook both rebuild that text
 * through RefreshCache, because _string is not a data member and is empty after deserialization
 * until the hook runs.
 */
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Properties;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.GraphData
{
	/// <summary>
	/// Used to homogeneously identify expression series
	/// </summary>
	[DataContract]
	public sealed class ExpressionGraphDataSeriesIdentifier : GraphDataSeriesIdentifier
	{
		private string _string;

		/// <summary>
		/// Used by serializers; _string stays null until OnValuesDeserialized runs.
		/// </summary>
		public ExpressionGraphDataSeriesIdentifier()
		{ }

		internal ExpressionGraphDataSeriesIdentifier(string expressionName, GraphPhysicalUnit physicalUnit) : base(physicalUnit)
		{
			ExpressionName = expressionName;
			RefreshCache();
		}

		[DataMember]
		public string ExpressionName { get; set; }


		public override string OriginalName
		{
			get { return _string; } 
		}


		[OnDeserialized]
		public void OnValuesDeserialized(StreamingContext context)
		{
			SetValuesOnDeserialized();
		}


		internal override void SetValuesOnDeserialized()
		{
			base.SetValuesOnDeserialized();
			RefreshCache();	
		}


		protected override void RefreshCache()
		{
			// The text is the expression name, then the unit's description, then the localized
			// short expression tag in parentheses.
			_string = string.Format("{0} {1} ({2})", ExpressionName, PhysicalUnit.GetDescription(), Properties.DataTypes.expressionShort);
		}
	}
}
