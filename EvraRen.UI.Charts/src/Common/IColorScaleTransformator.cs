namespace EvraRen.UI.Charts.Common
{
    /// <summary>
    /// Base interface for color scale transformators.
    /// </summary>
    internal interface IColorScaleTransformator
    {
        /// <summary>
        /// Maps a fraction of the colour scale to a value between minimum and maximum.
        /// </summary>
        double Transform(double minimum, double maximum, double fraction);
        /// <summary>
        /// Maps a value back to a colour index out of colorCount colours.
        /// </summary>
        int InverseTransform(double value, double minimum, double maximum, int colorCount);
    }
}
