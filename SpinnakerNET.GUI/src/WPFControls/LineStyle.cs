namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Defines the type of line between points.
    /// </summary>
    public enum LineStyle
    {
        // All the points in the same line will be blended together, drawing a bezier curve.
        Free,
        // Lineal types.
        Linear,
        // Defines a line that will pass through all the points in a perfecly round and smooth curve. 
        Spline
    }
}
