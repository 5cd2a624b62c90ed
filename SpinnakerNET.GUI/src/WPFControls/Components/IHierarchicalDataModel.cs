/*
 * Describes a tree of untyped objects, so callers can test whether a parent has children or
 * enumerate them.
 */
using System.Collections;
using System.Collections.Generic;

namespace SpinnakerNET.GUI.WPFControls.Components
{
    internal interface IHierarchicalDataModel
    {
        IEnumerable GetChildren(object parent);
        bool HasChildren(object parent);
    }
}
