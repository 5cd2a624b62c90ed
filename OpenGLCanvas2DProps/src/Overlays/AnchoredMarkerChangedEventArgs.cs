/*
 * Immutable drag data: the marker index, the anchor index (-1 when the main marker moved) and both
 * positions, the anchor position being PointF.Empty when there is no anchor.
 */
using System;
using System.Drawing;

namespace OpenGLCanvas2DProps.Overlays
{
    public class AnchoredMarkerChangedEventArgs : EventArgs
    {
        public AnchoredMarkerChangedEventArgs(int markerId, int anchorId, PointF markerPosition, PointF anchorPosition)
        {
            MarkerId = markerId;
            AnchorId = anchorId;
            MarkerPosition = markerPosition;
            AnchorPosition = anchorPosition;
        }

        public int MarkerId { get; private set; }

        public int AnchorId { get; private set; }

        public PointF MarkerPosition { get; private set; }

        public PointF AnchorPosition { get; private set; }
    }
}
