/*
 * Holds one nullable average per value type, and a missing key reads as null.
 */
namespace EvraRen.Domain.DataTypes
{
  using System.Runtime.Serialization;

  [DataContract( Name = "ToA" )]
  public class TableOfAverages : TableOfResultsBase<double?>
  {
      protected override double? Default => null;
  }
}
