/*
 * Event data carrying a marker's id and its position, set once in the constructor and read-only
 * afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;

namespace OpenGLCanvas2DProps.Overlays {
	public class PerspectiveChangedEventArgs : EventArgs {
		public int MarkerId { get; private set; }
		public PointF MarkerPosition { get; private set; }
		public PerspectiveChangedEventArgs(
			int markerId,
			PointF markerPosition
		) {
			MarkerId = markerId;
			MarkerPosition = markerPosition;
		}
	}
}
