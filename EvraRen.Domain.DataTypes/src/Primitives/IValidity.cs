/*
 * Root contract that ILine, IPoint, IQuad and IPrimitive build on: one read-only validity flag.
 */
namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IValidity
    {
        bool IsValid { get; }
    }
}
