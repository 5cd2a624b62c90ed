namespace EvraRen.Presenter.Base.DataTypes
{
    /// <summary>
    /// Gives the displayed chart as a Base64 string rather than a Bitmap, unlike
    /// IDisplayedCanvasImageProvider.
    /// </summary>
    public interface IDisplayedChartImageProvider
    {
        /// <summary>
        /// Gets an image in Base64 format of displayed chart.
        /// </summary>
        string AcquireDisplayedImage();
    }
}
