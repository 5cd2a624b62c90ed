/*
 * Holds one float range per value type, and can widen its ranges in place with those of another
 * table.
 */
namespace EvraRen.Domain.DataTypes
{
  using System;
  using System.Runtime.Serialization;
  using EvraRen.Utilities;

  [DataContract( Name = "ToR" )]
  public class TableOfRanges : TableOfResultsBase<RangeF>
  {
      protected override RangeF Default => new RangeF();

      /// <summary>
      /// Each key of other gets the smaller Min and the larger Max of the two ranges; keys only in
      /// this table are left as they are.
      /// </summary>
      public void Merge( TableOfRanges other )
      {
        var dataTypes = other.GetValueTypes();
        var ranges = other.GetResults();
        for( var i = 0; i < ranges.Length; ++i )
        {
          // For a key that is not stored here, Get returns a new RangeF(), so that default range
          // takes part in the Min/Max.
          var range = this.Get( dataTypes[i] );
          var newRange = ranges[i];
          // Add throws on a duplicate key, so the old entry must go first; the merged entry ends
          // up at the end of the list.
          this.Remove( dataTypes[i] );
          this.Add( dataTypes[i], new RangeF( Math.Min( range.Min, newRange.Min ), Math.Max( range.Max, newRange.Max ) ) );
        }
      }
  }
}
