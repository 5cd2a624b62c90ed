/*
 * Toggles a Direction: Horizontal becomes Vertical, and every other value becomes Horizontal.
 */
using EvraRen.Domain.DataTypes.TrackedData;

namespace EvraRen.Domain.Computation.Trackers
{
    public static class DirectionExtensions
    {
        public static Direction Rotate(this Direction direction)
        {
            return direction == Direction.Horizontal ? Direction.Vertical : Direction.Horizontal;
        }
    }
}
