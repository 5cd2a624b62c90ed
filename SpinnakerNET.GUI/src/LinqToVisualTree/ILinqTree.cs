using System.Collections.Generic;

namespace SpinnakerNET.GUI.LinqToVisualTree
{
    //
    // Summary:
    //     Provides a Children method.
    public interface ILinqTree<T>
    {
        //
        // Summary:
        //     Gets the parent
        T Parent { get; }

        //
        // Summary:
        //     Returns an IEnumerable{T} of the children.
        //
        // Returns:
        //     Returns an IEnumerable{T} of the children.
        IEnumerable<T> Children();
    }
}
