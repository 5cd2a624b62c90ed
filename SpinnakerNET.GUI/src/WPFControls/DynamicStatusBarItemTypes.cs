/*
 * Names what a status bar item can show, such as cursor position, frame rates, image size or frame
 * ID, ending with undefined.
 */
namespace SpinnakerNET.GUI.WPFControls
{
    public enum DynamicStatusBarItemTypes
    {
        cursorposition,
        pixelvalue,
        zoomlevel,
        displaysize,
        processedfps,
        displayfps,
        receivedfps,
        seconds,
        millisecond,
        width,
        height,
        pixelformat,
        bpp,
        frameid,
        timestamp,

        undefined
    }
}
