/*
 * Estimates frames per second from a rolling window of frame intervals in milliseconds. The
 * intervals come either from an internal stopwatch started at construction or directly from the
 * caller. Each update adds one interval, trims the window to the sample limit and may recompute
 * the rate as 1000 divided by the mean interval.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace SpinnakerNET.GUI
{
    internal class FrameRateCalculator
    {
        private int frameRateQueueCount = 0;
        private int m_maxNumberOfSamples = 10;
        private double m_frameRate = .1;
        private Stopwatch m_frameRateStopwatch = new Stopwatch();
        private double m_time_now = 0;
        private double m_time_previous = 0;
        private double m_time_difference = 0;
        private Queue<double> frameRateQueue = new Queue<double>();
        private double m_last_framerate_update = 0;
        private double m_framerate_update_interval = 2000; // update with newly calculated rate every 2 seconds



        public FrameRateCalculator()
        {
            m_frameRateStopwatch.Start();
        }

        public FrameRateCalculator(int maxSamples)
        {
            m_maxNumberOfSamples = maxSamples;
            m_frameRateStopwatch.Start();
        }

        public void UpdateFrameRate()
        {
            // On the first call the previous time is seeded with the current time, so the first
            // interval is 0 ms rather than the whole time since construction.
            if (m_time_previous == 0)
            {
                m_time_previous = m_frameRateStopwatch.ElapsedMilliseconds;
            }
            m_time_now = m_frameRateStopwatch.ElapsedMilliseconds;
            m_time_difference = m_time_now - m_time_previous;
            m_time_previous = m_time_now;
            UpdateDisplayedFrameRate(m_time_difference);
        }

        public void UpdateFrameRate(double millisecondsSpan)
        {
            UpdateDisplayedFrameRate(millisecondsSpan);
        }

        public double GetFrameRate()
        {
            return m_frameRate;
        }

        internal double GetElapsedTimeInMilliseconds()
        {
            return m_frameRateStopwatch.Elapsed.TotalMilliseconds;
        }

        private void UpdateDisplayedFrameRate(double milliseconds)
        {
            frameRateQueue.Enqueue(milliseconds);
            // Only the newest samples are kept: with the default limit of 10, the oldest interval
            // is dropped when an 11th arrives.
            while (frameRateQueue.Count > m_maxNumberOfSamples)
            {
                frameRateQueue.Dequeue();
            }
            frameRateQueueCount = frameRateQueue.Count;
            double totalTime = 0;
            foreach (double millis in frameRateQueue)
            {
                totalTime += (double)millis;
            }
            // For the first 2000 ms after start the rate is recomputed on every update. After that
            // it is recomputed at most once per 2000 ms, while samples still enter the window in
            // between.
            if ((m_frameRateStopwatch.ElapsedMilliseconds < m_framerate_update_interval) || 
                (m_frameRateStopwatch.ElapsedMilliseconds - m_last_framerate_update > m_framerate_update_interval)
                )
            {
                // Example: samples of 40, 50 and 60 ms total 150 ms, giving a mean of 50 ms and a
                // rate of 1000 / 50 = 20. A mean of 0, such as a single 0 ms first sample, gives
                // positive infinity.
                m_frameRate = 1000 / (totalTime / frameRateQueueCount);
                m_last_framerate_update = m_frameRateStopwatch.ElapsedMilliseconds;
            }
        }
    }

}
