/*
 * Lists the control kinds that CreateControlBasedOnControlType takes and
 * DetermineControlTypeFromNodeName returns, with undefined as the last member.
 */
namespace SpinnakerNET.GUI.WPFControls
{
    enum ControlType
    {
        tab,
        table,
        stackpanel,
        slider,
        checkbox,
        editbox,
        combobox,
        label,
        lut,
        button,
        radiobutton,
        customimage,
        selector,
        rangeslider,
        logslider,
        console,
        fileaccess,

        
        undefined
    }
}
