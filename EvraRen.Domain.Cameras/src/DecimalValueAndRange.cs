using System.Collections.Generic;

namespace EvraRen.Domain.Cameras
{
    /// <summary>
    /// A camera property's value with the range the camera accepts.
    /// </summary>
    public struct DecimalValueAndRange
    {
        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; }
        public decimal Value { get; set; }
    }

    /// <summary>
    /// A camera property's value with the discrete values the camera accepts.
    /// </summary>
    public struct DecimalValueAndRangeItems
    {
        public decimal Value { get; set; }
        public List<decimal> RangeItems { get; set; }
    }
}
