using System;
using System.Drawing;
using OpenGLCanvas2DLib;

namespace OpenGLCanvas2DProps.Overlays {

  #region Event arguments

  /// <summary>Holds information about the a change in the rectangle.</summary>
  public class RectangleChangedEventArgs : EventArgs {
    /// <summary>Initializes a new instance of the <see cref="RectangleChangedEventArgs"/> class.</summary>
    /// <param name="rectangleId">The id of rectangle.</param>
    /// <param name="rectanglePosition">The start position of the rectangle marker.</param>
    /// <param name="rectangleWidth">Width of the rectangle.</param>
    /// <param name="rectangleHeight">Height of the rectangle.</param>
    /// <param name="divLineStartPosition">The start position of the divergence line.</param>
    /// <param name="divLineEndPosition">The end position of the divergence line.</param>
    public RectangleChangedEventArgs(int rectangleId, PointF rectanglePosition, float rectangleWidth, float rectangleHeight, PointF divLineStartPosition, PointF divLineEndPosition) {
      // The width and height are stored as given, with no check for sign or zero.
      RectangleId = rectangleId;
      RectanglePosition = rectanglePosition;
      RectangleWidth = rectangleWidth;
      RectangleHeight = rectangleHeight;
      DivLineStartPosition = divLineStartPosition;
      DivLineEndPosition = divLineEndPosition;
    }

    /// <summary>Gets the id of rectangle.</summary>
    public int RectangleId { get; private set; }

    /// <summary>Gets the start position of the rectangle marker.</summary>
    public PointF RectanglePosition { get; private set; }

    /// <summary>Gets the width of the rectangle.</summary>
    public float RectangleWidth { get; private set; }

    /// <summary>Gets the height of the rectangle.</summary>
    public float RectangleHeight { get; private set; }

    /// <summary>Gets the start position of the divergence line.</summary>
    public PointF DivLineStartPosition { get; private set; }

    /// <summary>Gets the end position of the divergence line.</summary>
    public PointF DivLineEndPosition { get; private set; }
  }

  /// <summary>Holds information about the expansion of a rectangle.</summary>
  public class RectangleExpandedEventArgs : EventArgs {
    /// <summary>Initializes a new instance of the <see cref="RectangleExpandedEventArgs"/> class.</summary>
    /// <param name="rectangleId">The id of the rectangle..</param>
    /// <param name="rectangleSize">Size of the rectangle.</param>
    public RectangleExpandedEventArgs(int rectangleId, float rectangleSize) {
      // The constructor takes a single size value, not separate width and height values.
      RectangleId = rectangleId;
      RectangleSize = rectangleSize;
    }

    /// <summary>Gets the id of the rectangle.</summary>
    public int RectangleId { get; private set; }

    /// <summary>Gets the size of the rectangle.</summary>
    public float RectangleSize { get; private set; }
  }

  /// <summary>Holds information about the a change in the rectangle.</summary>
  public class WidthLineChangedEventArgs : EventArgs {
    /// <summary>Initializes a new instance of the <see cref="WidthLineChangedEventArgs"/> class.</summary>
    /// <param name="rectangleId">The id of rectangle.</param>
    /// <param name="widthLineId">The id of the width line.</param>
    /// <param name="startMarkerPosition">The start marker position.</param>
    /// <param name="endMarkerPosition">The end marker position.</param>
    public WidthLineChangedEventArgs(int rectangleId, int widthLineId, PointF startMarkerPosition, PointF endMarkerPosition) {
      // Both ids are stored unchecked. Consumers must match them to their own rectangle and line
      // collections.
      RectangleId = rectangleId;
      WidthLineId = widthLineId;
      StartMarkerPosition = startMarkerPosition;
      EndMarkerPosition = endMarkerPosition;
    }

    /// <summary>Gets the id of rectangle.</summary>
    public int RectangleId { get; private set; }

    /// <summary>Gets the width line id.</summary>
    public int WidthLineId { get; private set; }

    /// <summary>Gets the start position of the rectangle marker.</summary>
    public PointF StartMarkerPosition { get; private set; }

    /// <summary>Gets the end position of the rectangle marker.</summary>
    public PointF EndMarkerPosition { get; private set; }
  }

  /// <summary>Event arguments when a rectangle was selected.</summary>
  public class RectangleSelectedEventArgs : CanvasMouseEventArgs {
    /// <summary>Initializes a new instance of the <see cref="RectangleSelectedEventArgs"/> class.</summary>
    /// <param name="cmea">The base event arguments.</param>
    /// <param name="rectangleId">The id of the rectangle.</param>
    /// <param name="widthLineId">The id of the width line.</param>
    public RectangleSelectedEventArgs(CanvasMouseEventArgs cmea, int rectangleId, int widthLineId)
      : base(cmea.Button, cmea.X, cmea.Y) {
      // The width line id is carried alongside the rectangle id, so a handler can tell which line
      // of the rectangle was selected.
      RectangleId = rectangleId;
      WidthLineId = widthLineId;
    }

    /// <summary>Gets the id of the rectangle.</summary>
    public int RectangleId { get; private set; }

    /// <summary>Gets the width line id.</summary>
    public int WidthLineId { get; private set; }
  }

  #endregion Event arguments
}
