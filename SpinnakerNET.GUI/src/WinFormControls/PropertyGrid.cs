using System;

namespace SpinnakerNET.GUI.WinFormControls
{
    //
    // Summary:
    //     Delegate used to throw event when value changed in the PropertyGrid component
    //
    // Parameters:
    //   sender:
    //     This instance.
    //
    //   e:
    //     PropertySpecEventArgs parameters.
    internal delegate void PropertySpecEventHandler(object sender, PropertySpecEventArgs e);
}
