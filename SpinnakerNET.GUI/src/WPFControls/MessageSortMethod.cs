/*
 * Keys for sorting log messages, such as priority, timestamp or logger.
 */
namespace SpinnakerNET.GUI.WPFControls
{
    public enum MessageSortMethod
    {
        Priority,
        Timestamp,
        Logger,
        Component,
        Message,
        Exception
    }
}
