/*
 * Adapts the Windows Forms timer to IHeartBeatTimer: the explicit interface members forward Start,
 * Stop and Tick to the base timer, and IntervalMs maps to Interval.
 */
using System;
using System.Windows.Forms;

namespace EvraRen.Utilities
{
    public class UiHeartBeatTimer : Timer, IHeartBeatTimer
    {
        public int AccuracyMs
        {
            get { return 55; }
        }

        public int IntervalMs
        {
            get { return Interval; }
            set { Interval = value; }
        }

        void IHeartBeatTimer.Start()
        {
            Start();
        }

        void IHeartBeatTimer.Stop()
        {
            Stop();
        }

        event EventHandler IHeartBeatTimer.Tick
        {
            add { Tick += value; }
            remove { Tick -= value; }
        }
    }
}
