using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Utilities.Contracts;


namespace EvraRen.Utilities
{
    /// <summary>
    /// Walks a fixed ring of preallocated items. One slot is always kept unused so that head ==
    /// tail can mean empty rather than full.
    /// </summary>
    public sealed class CircularBufferIterator<T> where T : class
    {
        
        
        public CircularBufferIterator(IReadOnlyList<T> buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            
            // Two items are the minimum because one slot is reserved, which leaves a capacity of
            // at least 1.
            LegacyContract.Requires<ArgumentException>(buffer.Count >= 2, "At least 2 items are needed.");
            LegacyContract.Requires<ArgumentNullException>(buffer.All(a => a != null), "All items must be non-null.");

            _buffer = buffer;
            // Head and tail start at the same index, so the walker starts empty.
            _headIndex = _tailIndex = buffer.Count - 1;
        }



        public int Capacity
        {
            // One slot less than the buffer size; see the class comment.
            get { return _buffer.Count - 1; }
        }
        public int Count
        {
            get
            {
                // This is the distance from tail to head around the ring. With 4 items, tail 3 and
                // head 0, the difference is -3, so the count is 4 - 3 = 1.
                int difference = _headIndex - _tailIndex;
                if (difference < 0) return _buffer.Count + difference;
                else return difference;
            }
        }

        /// <returns>The object being referred to by the pointer before moving to the next object, that is, for a pointer after having its position incremented using MoveNext method, the object it was pointing before incrementing its position. Or null if the pointer hasn't moved since its creation.</returns>
        public T Current
        {
            get
            {
                if (Count == 0) return null;

                return _buffer[_headIndex];
            }
        }

        /// <returns>The last added object if such exists or null.</returns>
        public T Last
        {
            get
            {
                if (Count == 0) return null;

                // The oldest item still held sits one step past the tail.
                int indexOfLastAdded = CircularIncrement(_tailIndex);

                return _buffer[indexOfLastAdded];
            }
        }

        /// <returns>Whether there was an object to move to.</returns>
        public bool MoveNext()
        {
            // Refuses to advance when full, so head never laps the tail and the empty and full
            // states stay distinct.
            if (Count == Capacity) return false;

            _headIndex = CircularIncrement(_headIndex);
            
            return true;
        }
        /// <returns>Whether the last object has been actually removed, that is, whether there was an object to remove.</returns>
        public bool PopLast()
        {
            if (Count == 0) return false;
            
            // Moving the tail forward drops the oldest item. The item stays in the list and is
            // only no longer counted.
            _tailIndex = CircularIncrement(_tailIndex);

            return true;
        }



        private int CircularIncrement(int index)
        {
            // The modulo wraps the last index back to 0.
            return (index + 1) % _buffer.Count;
        }



        private readonly IReadOnlyList<T> _buffer;
        
        private int _headIndex;
        private int _tailIndex;
    }
}
