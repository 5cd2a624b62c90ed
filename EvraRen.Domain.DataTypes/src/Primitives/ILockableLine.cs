namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface ILockableLine : IFixableLine
    {
        // It could be named IsLengthLocked, but that would have any meaning if the line is
        // invalid.

        bool IsLengthAndRotationLocked { get; set; }
    }
}
