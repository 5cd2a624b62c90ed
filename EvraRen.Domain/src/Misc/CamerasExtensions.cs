using System;
using System.Runtime.CompilerServices;
using DigitalImageCorrelation;
using Qualato.Geometry;
using EvraRen.Domain.Cameras;

namespace EvraRen.Domain.Misc
{
    /// <summary>
    /// Extensions for <see cref="CameraFrameData"/>.
    /// </summary>
    public static class CamerasExtensions
    {
        /// <summary>
        /// Used for caching DIC images
        /// </summary>
        private static readonly ConditionalWeakTable<CameraFrameData, DicImage> _dicImages = new ConditionalWeakTable<CameraFrameData, DicImage>();

        /// <summary>
        /// Used to synchronize cache changes
        /// </summary>
        private static readonly object _dicImagesSyncRoot = new object();

        /// <summary>
        /// Gets the DIC image corresponding to this camera frame data.
        /// </summary>
        /// <param name="cameraFrameData">The camera frame data.</param>
        /// <returns></returns>
        public static DicImage GetDicImage(this CameraFrameData cameraFrameData)
        {            
            // One lock guards both lookup and insert so two threads cannot build and register
            // separate images for the same frame.
            lock (_dicImagesSyncRoot)
            {
                DicImage dicImage;
                if (_dicImages.TryGetValue(cameraFrameData, out dicImage))
                    return dicImage;

                // One DicImage is built per frame and cached; the weak table lets the entry go
                // when the frame is collected.
                dicImage = new DicImage(cameraFrameData.Width, cameraFrameData.Height, cameraFrameData.Data);
                _dicImages.Add(cameraFrameData, dicImage);

                // The handler is attached only when the image is created, so each frame is
                // subscribed once.
                cameraFrameData.Disposing += cameraFrameData_Disposing;
                
                return dicImage;
            }            
        }

        /// <summary>
        /// Gets the image as a matrix.
        /// </summary>
        /// <param name="cameraFrameData">The camera frame data.</param>
        /// <returns></returns>
        public static Matrix<byte> AsMatrix(this CameraFrameData cameraFrameData)
        {
            // The matrix is given rows as height and columns as width over the frame's data.
            return new Matrix<byte>(cameraFrameData.Height, cameraFrameData.Width, cameraFrameData.Data, false);
        }

        /// <summary>
        /// Handles the Disposing event of the cameraFrameData control. - removes a cached DIC image if the frame was disposed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        /// <exception cref="System.InvalidOperationException">This should not happen.</exception>
        private static void cameraFrameData_Disposing(object sender, EventArgs e)
        {
            lock (_dicImagesSyncRoot)
            {
                var frameData = (CameraFrameData) sender;

                DicImage dicImage;
                // Each subscribed frame has a cache entry, so a missing entry means the cache and
                // subscriptions fell out of step.
                if (!_dicImages.TryGetValue(frameData, out dicImage))
                    throw new InvalidOperationException("This should not happen.");

                frameData.Disposing -= cameraFrameData_Disposing;

                // The cached image is disposed together with its frame and then dropped, so a
                // later call would build a new one.
                dicImage.Dispose();
                _dicImages.Remove(frameData);
            }
        }
    }
}
