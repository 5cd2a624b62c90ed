/*
 * Carries the range type and the new minimum and maximum of a changed scale to event handlers, set
 * once in the constructor and read-only afterwards.
 */
using System;

namespace OpenGLCanvas3DProps.HUDs
{
    public class ScaleChangedEventArgs : EventArgs
    {
        public ScaleRangeType RangeType { get; private set; }

        public float MinValue { get; private set; }
        public float MaxValue { get; private set; }

        public ScaleChangedEventArgs(ScaleRangeType rangeType, float minValue, float maxValue)
        {
            RangeType = rangeType;
            MinValue = minValue;
            MaxValue = maxValue;
        }
    }
}
