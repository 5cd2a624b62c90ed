/*
 * Adds to marker selection data the index of the clicked anchor, -1 when the main marker was
 * clicked.
 */
using OpenGLCanvas2DLib;

namespace OpenGLCanvas2DProps.Overlays
{
    public class AnchoredMarkerSelectedEventArgs : MarkerSelectedEventArgs
    {
        public AnchoredMarkerSelectedEventArgs(CanvasMouseEventArgs cmea, int markerId, int anchorId)
            : base(cmea, markerId)
        {
            AnchorId = anchorId;
        }

        public int AnchorId { get; private set; }
    }
}
