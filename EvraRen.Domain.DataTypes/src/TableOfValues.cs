/*
 * Holds an array of nullable doubles per value type, writes it to and reads it from a binary
 * stream, and derives per-key averages and ranges. Both derived tables keep the key order of this
 * table. They ignore nulls and infinities, and a key with no usable value gets the empty default
 * of the target table.
 */
namespace EvraRen.Domain.DataTypes
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.IO;
  using System.Runtime.Serialization;
  using EvraRen.Domain.DataTypes.GraphData;
  using EvraRen.Utilities;

  [DataContract( Name = "ToVa" )]
  public class TableOfValues: TableOfResultsBase<double?[]>, IBinaryExportable
  {
      protected override double?[] Default => new double?[0];
        
      /// <summary>
      /// Layout: an Int32 entry count, then for each entry an Int32 key, an Int32 element count and
      /// one Double per element.
      /// </summary>
      public void SaveData( BinaryWriter writer )
      {
        var keys = this.GetValueTypes();
        var valuesArrays = this.GetResults();
        var count = keys.Length;
        writer.Write( count );
        for( var i = 0; i < count; i++ )
        {
          writer.Write( (int)keys[i] );
          var elements = valuesArrays[i].Length;
          writer.Write( elements );
          for( var e = 0; e < elements; e++ )
          {
            var value = valuesArrays[i][e];
            // A null is written as NaN, so an actual NaN value is read back by LoadData as null
            // too.
            writer.Write( value.HasValue ? value.GetValueOrDefault() : Double.NaN );
          }
        }
      }
      public void LoadData( BinaryReader reader, bool useLegacyFormat )
      {
        // The stream replaces any current content, and a key that repeats in the stream makes Add
        // throw.
        this.Clear();
        var count = reader.ReadInt32();
        for( var i = 0; i < count; i++ )
        {
          GraphDataValueType key;
          if( useLegacyFormat )
          {
            // The legacy layout stores each key as an Int64 of the old enum and maps it through
            // the update table to the current key.
            var legacyKey = (LegacyGraphDataValueType)reader.ReadInt64();
            key = GraphDataValueTypeExtensions.LegacyGraphDataValueTypeUpdate[legacyKey];
          }
          else
          {
            key = (GraphDataValueType)reader.ReadInt32();
          }
          var elements = reader.ReadInt32();
          // Without this check a negative count would just skip the loop and quietly give an empty
          // array, with the stream no longer lined up.
          if( elements < 0 )
            throw new InvalidDataException( "Invalid element count." );
          var valuesList = new List<double?>();
          for( var e = 0; e < elements; e++ )
          {
            var tmpValue = reader.ReadDouble();
            var value = Double.IsNaN( tmpValue ) ? null : new double?( tmpValue );
            valuesList.Add( value );
          }
          this.Add( key, valuesList.ToArray() );
        }
      }

      public TableOfAverages ComputeTableOfAverages()
      {
        var tableOfAverages = new TableOfAverages();
        var tableOfValuesKeys = this.GetValueTypes();
        var tableOfValuesValues = this.GetResults();
        for( var i = 0; i < tableOfValuesValues.Length; ++i )
        {
          // Example: {1, null, +∞, 3} keeps 1 and 3 and averages to 2; an array of only nulls
          // gives a null average.
          var values = tableOfValuesValues[i]
            .Where( value => value.HasValue && !Double.IsInfinity( value.Value ) )
            .Select( value => value.Value )
            .ToArray();
          if( values.Length > 0 )
            tableOfAverages.Add( tableOfValuesKeys[i], values.Average() );
          else
            tableOfAverages.Add( tableOfValuesKeys[i], null );
        }
        return tableOfAverages;
      }

      public TableOfRanges ComputeTableOfRanges()
      {
        var tableOfRanges = new TableOfRanges();
        var tableOfValuesKeys = this.GetValueTypes();
        var tableOfValuesValues = this.GetResults();
        for( var i = 0; i < tableOfValuesValues.Length; ++i )
        {
          var values = tableOfValuesValues[i]
            .Where( value => value.HasValue && !Double.IsInfinity( value.Value ) )
            .Select( value => value.Value )
            .ToArray();
          if( values.Length > 0 )
            tableOfRanges.Add( tableOfValuesKeys[i], new RangeF( (Single)values.Min(), (Single)values.Max() ) );
          else
            tableOfRanges.Add( tableOfValuesKeys[i], new RangeF() );
        }
        return tableOfRanges;
      }
  }
}
