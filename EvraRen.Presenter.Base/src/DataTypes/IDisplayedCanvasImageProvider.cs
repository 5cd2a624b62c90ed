using System.Drawing;

namespace EvraRen.Presenter.Base.DataTypes
{
    /// <summary>
    /// Provides <see cref="Bitmap"/> of data displayed by a service in window.
    /// </summary>
    public interface IDisplayedCanvasImageProvider
    {
        // ============= Methods =======================

        /// <remarks>
        /// If the data being displayed do not have a size,
        /// <see cref="Size.Zero"/> should be returned from this method.
        /// </remarks>
        Size GetDisplayedImageSize { get; }

        /// <summary>
        /// Gets an image of the displayed data.
        /// </summary>
        Bitmap AcquireDisplayedImage(bool includeAlphaChannelToRGB);
    }
}
