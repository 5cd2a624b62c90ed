/*
 * Maps each value type to a range type, and any key that is not stored reads as the range type
 * passed to the constructor.
 */
namespace EvraRen.Domain.DataTypes
{
  using System.Runtime.Serialization;
  using EvraRen.Domain.DataTypes.GraphData;

  [DataContract( Name = "ToRT" )]
  public class TableOfRangeTypes : TableOfResultsBase<DataRangeType>
  {
      protected override DataRangeType Default { get; }

      public TableOfRangeTypes( DataRangeType defaultRangeType )
      { this.Default = defaultRangeType; }
  }
}
