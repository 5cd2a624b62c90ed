/*
 * Dequeues n items into a new array in queue order. With fewer than n queued it throws before
 * removing any, so the queue is left unchanged.
 */
using System;
using System.Collections.Generic;

namespace EvraRen.Utilities
{
    public static class QueueExtensions
    {
        public static IList<T> DequeueN<T>(this Queue<T> queue, int n)
        {
            if (queue.Count < n)
                throw new InvalidOperationException("queue is too small");

            T[] dequeued = new T[n];
            for (int i = 0; i < n; i++)
                dequeued[i] = queue.Dequeue();

            return dequeued;
        }
    }
}
