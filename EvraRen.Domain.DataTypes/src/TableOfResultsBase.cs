/*
 * Keeps an ordered list of key/value pairs keyed by value type, with each key at most once, and
 * shares it through a single lock. Entries keep their insertion order, so the arrays from
 * GetValueTypes and GetResults line up by index. Get falls back to the subclass's Default when a
 * key is absent, and only the list is serialized.
 */
namespace EvraRen.Domain.DataTypes
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Runtime.Serialization;
  using EvraRen.Domain.DataTypes.GraphData;
  using EvraRen.Utilities;

  [DataContract( Name = "ToR" )]
  public abstract class TableOfResultsBase<T>
  {
      [CollectionDataContract( Name = "LoR", ItemName = "I" )]
      private class ListOfResults : LinkedList<KeyValuePair<GraphDataValueType, T>>
      {}

      protected abstract T Default { get; }

      [DataMember( Name = "L" )]
      private ListOfResults _list = new ListOfResults();
      private object _lock = new object();

      protected TableOfResultsBase()
      {}

      protected TableOfResultsBase(TableOfResultsBase<T> src)
      {
        foreach( var item in src._list )
          this.Add( item.Key, item.Value );
      }

      /// <summary>
      /// The data contract serializer does not run field initializers, so without this the lock
      /// object would be null after deserialization.
      /// </summary>
      [OnDeserializing]
      private void OnValuesDeserializing( StreamingContext context )
      { _lock = new object(); }


      public void Add( GraphDataValueType key, T value )
      {
        lock( _lock )
        {
          // Linear scan; a second Add with the same key throws instead of overwriting, so callers
          // that replace a value call Remove first.
          if( _list.Any( item => item.Key == key ) )
            throw new ArgumentException( "An item with the specified key already exists!" );
          _list.AddLast( new KeyValuePair<GraphDataValueType,T>( key, value ) );
        }
      }

      public void Remove( GraphDataValueType key )
      {
        lock( _lock )
          _list.Where( x => x.Key == key ).ToArray().ForEach( item => _list.Remove( item ) );
      }
    
      public T Get( GraphDataValueType key )
      {
        lock( _lock )
        {
          var pair = _list.Where( x => x.Key == key ).ToArray();
          if( pair.Length > 0 )
            return pair[0].Value;
          else
            return this.Default;
        }
      }

      public GraphDataValueType[] GetValueTypes()
      { lock( _lock ) return _list.Select( item => item.Key ).ToArray(); }

      public T[] GetResults()
      { lock( _lock ) return _list.Select( item => item.Value ).ToArray(); }

      public void Clear()
      { lock( _lock ) _list.Clear(); }
  }
}
