/*
 * Holds an array of 3D points per value type and writes it to and reads it from a binary stream.
 * Each point carries a validity flag, and only valid points store their coordinates. Loading
 * clears the table first and then adds each entry in stream order.
 */
namespace EvraRen.Domain.DataTypes
{
  using System.Collections.Generic;
  using System.IO;
  using System.Runtime.Serialization;
  using EvraRen.Domain.DataTypes.GraphData;
  using EvraRen.Domain.DataTypes.Geometry;
  using EvraRen.Utilities;

  [DataContract( Name = "ToVe" )]
  public class TableOfVectors: TableOfResultsBase<DoublePoint[]>, IBinaryExportable
  {
      protected override DoublePoint[] Default => new DoublePoint[0];

      /// <summary>
      /// Layout: an Int32 entry count, then for each entry an Int32 key, an Int32 point count and,
      /// per point, a Boolean flag followed by three Doubles X, Y, Z only when the flag is true.
      /// </summary>
      public void SaveData( BinaryWriter writer )
      {
        var keys = this.GetValueTypes();
        var vectorRings = this.GetResults();
        var count = keys.Length;
        writer.Write( count );
        for( var i = 0; i < count; i++ )
        {
          writer.Write( (int)keys[i] );
          var vectors = vectorRings[i].Length;
          writer.Write( vectors );
          for( var v = 0; v < vectors; v++ )
          {
            var vector = vectorRings[i][v];
            // An invalid point takes one byte in the stream against 25 for a valid one.
            writer.Write( vector.IsValid );
            if( vector.IsValid )
            {
              writer.Write( vector.X );
              writer.Write( vector.Y );
              writer.Write( vector.Z );
            }
          }
        }
      }

      public void LoadData( BinaryReader reader, bool useLegacyFormat )
      {
        this.Clear();
        var count = reader.ReadInt32();
        for( var i = 0; i < count; i++ )
        {
          GraphDataValueType key;
          if( useLegacyFormat )
          {
            // Legacy keys are Int64 values of the old enum, mapped through the update table to the
            // current key.
            var legacyKey = (LegacyGraphDataValueType)reader.ReadInt64();
            key = GraphDataValueTypeExtensions.LegacyGraphDataValueTypeUpdate[legacyKey];
          }
          else
          {
            key = (GraphDataValueType)reader.ReadInt32();
          }
          var vectors = reader.ReadInt32();
          // Without this check a negative count would give an empty array and leave the stream out
          // of line with the next key.
          if( vectors < 0 )
            throw new InvalidDataException( "Invalid vector count." );
          var vectorRing = new List<DoublePoint>();
          for( var v = 0; v < vectors; v++ )
          {
            var vectorValid = reader.ReadBoolean();
            if( vectorValid )
            {
              var x = reader.ReadDouble();
              var y = reader.ReadDouble();
              var z = reader.ReadDouble();
              vectorRing.Add( new DoublePoint( x, y, z ) );
            }
            else
            {
              // An invalid point is restored as default(DoublePoint), so its place in the array is
              // kept and the indices match those that were saved.
              vectorRing.Add( default( DoublePoint ) );
            }
          }
          this.Add( key, vectorRing.ToArray() );
        }
      }
  }
}
