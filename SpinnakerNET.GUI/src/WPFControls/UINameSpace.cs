/*
 * Node namespaces: gentl, genicam, stream, viewerctrl, or undefined.
 */
namespace SpinnakerNET.GUI.WPFControls
{
    public enum UINameSpace
    {
        gentl,
        genicam,
        stream,
        viewerctrl,
        undefined
    }
}
