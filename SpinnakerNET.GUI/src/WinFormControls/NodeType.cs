namespace SpinnakerNET.GUI.WinFormControls
{
    //
    // Summary:
    //     Used to ease the GenApi data type value handling
    internal enum NodeType
    {
        //
        // Summary:
        //     For integer value type
        IIntegerNode,
        //
        // Summary:
        //     For float value type
        IFloatNode
    }
}
