/*
 * Ordering choices: alphabetical, selector-based, or in the order of the XML.
 */
namespace SpinnakerNET.GUI.WPFControls
{
    public enum SortMethods
    {
        Alphabetical,
        SelectorBased,
        XML,
    }
}
