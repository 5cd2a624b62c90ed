/*
 * Adds separate fixed flags for a line's start and end points.
 */
namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IFixableLine : ILine, IValidity
    {
        //Points                 
        bool IsStartPointFixed { get; set; }
        bool IsEndPointFixed { get; set; }
    }
}
