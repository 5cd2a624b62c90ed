using System.Collections;
using System.Collections.Generic;

namespace SpinnakerNET.GUI.Display
{
    /// <summary>
    /// A first-in first-out queue that one thread fills and another empties (the recorder's
    /// frames); each call locks it.
    /// </summary>
    internal class QueueSet<T> : IEnumerable<T>
    {
        private readonly Queue<T> _queue = new Queue<T>();

        public int Count
        {
            get { lock (_queue) return _queue.Count; }
        }

        public void Enqueue(T item)
        {
            lock (_queue) _queue.Enqueue(item);
        }

        public T Dequeue()
        {
            lock (_queue) return _queue.Dequeue();
        }

        public void Clear()
        {
            lock (_queue) _queue.Clear();
        }

        /// <summary>Enumerates a snapshot, so the queue may change meanwhile.</summary>
        public IEnumerator<T> GetEnumerator()
        {
            lock (_queue) return new List<T>(_queue).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
