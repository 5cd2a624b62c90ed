/*
 * Draws a 3D axes overlay around the scene's bounding box: grid planes, axis lines with numeric
 * tick labels and axis names, all issued through RenderService. DoRender first snaps the
 * interactive bounding box outward to whole numbers and pads it by 10% on each side. It then sizes
 * labels from the extreme values and projects box points into the window, so
 * ComputeApproximateNumberOfCuts can decide how many divisions fit on screen along each edge. With
 * AxesLockedAtZero set, three grids and three axes pass through the world origin; otherwise the
 * camera's position picks which faces get grids and which edges get labeled axis lines. Only
 * AxesLockedAtZero triggers a refresh when changed, and it also makes CalculateBoundingBox return
 * an empty default box.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using OpenGLCanvas3DLib;
using OpenGLCanvasBase;

namespace OpenGLCanvas3DProps.Overlays
{
  /// <summary>
  /// Keeps no per-frame state: each DoRender call recomputes boxes, projections and cut counts from
  /// UserInteractive and RenderService, so output follows the current camera and scene extent.
  /// </summary>
  public class AxesOverlay : GLSceneOverlayBase
  {
    /// <summary>
    /// Sets every style property to its default; the text margin of 16 by 8 is added to each
    /// measured label before counting how many labels fit on an edge.
    /// </summary>
    public AxesOverlay(IUserInteractive userInteraction, bool autoRefresh)
      : base(userInteraction, autoRefresh)
    {
      AxisLineColor = DefaultAxisLineColor;
      GridLineColor = DefaultGridLineColor;
      TextColor = DefaultTextColor;
      AxisNameColor = DefaultAxisNameColor;
      AxisLineWidth = 5.0f;
      GridLineWidth = 1.0f;
      TextMargin = new SizeF(16.0f, 8.0f);
      // The chained assignment gives all three label multipliers the value 1.
      YLabelMultiplier = ZLabelMultiplier = XLabelMultiplier = 1.0f;
    }

    public static readonly Color DefaultAxisLineColor = Color.Lime;

    public static readonly Color DefaultGridLineColor = Color.LightGray;

    public static readonly Color DefaultTextColor = Color.DarkGreen;

    public static readonly Color DefaultAxisNameColor = Color.Red;

    /// <summary>
    /// One static font is shared by every instance, both for measuring labels and for drawing them.
    /// </summary>
    public static readonly Font FontType = new Font("Verdana", 12.0f, FontStyle.Bold);

    /// <summary>
    /// Upper bound on divisions per edge, however long the edge appears on screen.
    /// </summary>
    public const int MaxNumCuts = 10;

    /// <summary>
    /// Fixed-point with three decimals; ComputeApproximateNumberOfCuts scales spans by 1000 to work
    /// at the same thousandths resolution.
    /// </summary>
    public const string LabelFormat = "F3";

    private bool _axesLockedAtZero;
    /// <summary>
    /// Switches DoRender between the origin-centred layout and the camera-dependent box layout.
    /// </summary>
    public bool AxesLockedAtZero
    {
      get
      {
        return _axesLockedAtZero;
      }
      set
      {
        // Skipping equal values avoids a redundant window refresh.
        if (_axesLockedAtZero == value)
          return;
        _axesLockedAtZero = value;
        AutoRefreshWindow();
      }
    }

    /// <summary>
    /// Plain auto-properties: changing them does not refresh the window, so new values appear only
    /// on the next render.
    /// </summary>
    public Color AxisLineColor { get; set; }

    public Color GridLineColor { get; set; }

    public Color TextColor { get; set; }

    public Color AxisNameColor { get; set; }

    public float AxisLineWidth { get; set; }

    public float GridLineWidth { get; set; }

    public SizeF TextMargin { get; set; }

    /// <summary>
    /// Passed unchanged to RenderLabeledAxisLine for the matching axis in both layouts.
    /// </summary>
    public float XLabelMultiplier { get; set; }

    public float YLabelMultiplier { get; set; }

    public float ZLabelMultiplier { get; set; }

    /// <summary>
    /// Returns the larger width and larger height of the two labels plus TextMargin; e.g. widths 40
    /// and 52 with margin 16 give 68.
    /// </summary>
    private SizeF GetMaxLabelSize(string label1, string label2)
    {
      var textSize1 = RenderService.GetTextSize(FontType, label1);
      var textSize2 = RenderService.GetTextSize(FontType, label2);
      return new SizeF(
        Math.Max(textSize1.Width, textSize2.Width) + TextMargin.Width,
        Math.Max(textSize1.Height, textSize2.Height) + TextMargin.Height);
    }

    /// <summary>
    /// Projects a world point to normalized device coordinates, then maps it to window coordinates.
    /// </summary>
    private PointF TransformVertexToScreenCoords(PointF3D point)
    {
      return UserInteractive.GetWindowCoords(RenderService.TransformPointToNDC(point));
    }

    /// <summary>
    /// isRight adds SizeX, isTop adds SizeY and isNear adds SizeZ, so all-false is the minimum
    /// corner; callers name results t_xyz in that same order.
    /// </summary>
    private PointF TransformBoundingBoxVertexToScreenCoords(RectangleF3D bb, bool isRight, bool isTop, bool isNear)
    {
      return TransformVertexToScreenCoords(new PointF3D(
        bb.X + (isRight ? bb.SizeX : 0.0f),
        bb.Y + (isTop ? bb.SizeY : 0.0f),
        bb.Z + (isNear ? bb.SizeZ : 0.0f)));
    }

    /// <summary>
    /// Estimates how many labeled divisions fit along the projected segment from point1 to point2,
    /// then lowers the count until it divides the value span evenly in thousandths.
    /// </summary>
    private int ComputeApproximateNumberOfCuts(SizeF labelSize, PointF point1, PointF point2, float valueSpan)
    {
      var dx = Math.Abs(point1.X - point2.X);
      var dy = Math.Abs(point1.Y - point2.Y);
      // Uses whichever of the horizontal or vertical fit is larger, so a steep edge is judged by
      // label height; e.g. dx 300 over width 68 gives 4, dy 50 over height 30 gives 1, result 4.
      var numCuts = Math.Min(Math.Max((int)Math.Floor(dx / labelSize.Width), (int)Math.Floor(dy / labelSize.Height)), MaxNumCuts);

      // For example, a span of 0.007 scales to 7; 4, 3 and 2 leave remainders, so the count drops
      // to 1; a span of 3 scales to 3000 and keeps 4.
      while (numCuts > 0 && (int)(valueSpan * 1000) % numCuts != 0)
        numCuts--;

      // Zero only when not even one label fits; any starting count of 1 or more ends at 1 or
      // above, since every integer is divisible by 1.
      return numCuts;
    }

    /// <summary>
    /// Computes a snapped box and a padded box, picks division counts from projected edge lengths,
    /// then draws grids before axis lines for either the origin layout or the camera-facing faces
    /// of the box.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    protected override void DoRender()
    {
      var bb = UserInteractive.BoundingBox;
      // Floors the minimum and extends the size to cover the original maximum; e.g. X 0.3 with
      // SizeX 2.5 becomes X 0 with SizeX ceil(2.8) = 3.
      bb = new RectangleF3D(
        (float)Math.Floor(bb.X),
        (float)Math.Floor(bb.Y),
        (float)Math.Floor(bb.Z),
        (float)Math.Ceiling(bb.SizeX + (bb.X - Math.Floor(bb.X))),
        (float)Math.Ceiling(bb.SizeY + (bb.Y - Math.Floor(bb.Y))),
        (float)Math.Ceiling(bb.SizeZ + (bb.Z - Math.Floor(bb.Z))));
      // Pads 10% on every side; e.g. X 0 with SizeX 3 becomes X -0.3 with SizeX 3.6. Lines span
      // this padded box while labels cover only the snapped range.
      var correctedBB = new RectangleF3D(bb.X - bb.SizeX * 0.1f, bb.Y - bb.SizeY * 0.1f, bb.Z - bb.SizeZ * 0.1f, bb.SizeX * 1.2f, bb.SizeY * 1.2f, bb.SizeZ * 1.2f);

      // Only the two end values are measured, so label width assumes no intermediate value prints
      // wider.
      var maxLabelSizeX = GetMaxLabelSize(bb.X.ToString(LabelFormat),
        (bb.X + bb.SizeX).ToString(LabelFormat));
      var maxLabelSizeY = GetMaxLabelSize(bb.Y.ToString(LabelFormat),
        (bb.Y + bb.SizeY).ToString(LabelFormat));
      var maxLabelSizeZ = GetMaxLabelSize(bb.Z.ToString(LabelFormat),
        (bb.Z + bb.SizeZ).ToString(LabelFormat));

      // Origin layout: every grid and axis passes through zero, independent of camera position.
      if (AxesLockedAtZero)
      {
        // Endpoints of each axis segment through the origin, projected so their screen length
        // decides that axis's division count.
        var t_11 = TransformVertexToScreenCoords(new PointF3D(bb.X, 0.0f, 0.0f));
        var t_21 = TransformVertexToScreenCoords(new PointF3D(bb.X + bb.SizeX, 0.0f, 0.0f));
        var t_12 = TransformVertexToScreenCoords(new PointF3D(0.0f, bb.Y, 0.0f));
        var t_22 = TransformVertexToScreenCoords(new PointF3D(0.0f, bb.Y + bb.SizeY, 0.0f));
        var t_13 = TransformVertexToScreenCoords(new PointF3D(0.0f, 0.0f, bb.Z));
        var t_23 = TransformVertexToScreenCoords(new PointF3D(0.0f, 0.0f, bb.Z + bb.SizeZ));

        var n1 = ComputeApproximateNumberOfCuts(maxLabelSizeX, t_11, t_21, bb.SizeX);
        var n2 = ComputeApproximateNumberOfCuts(maxLabelSizeY, t_12, t_22, bb.SizeY);
        var n3 = ComputeApproximateNumberOfCuts(maxLabelSizeZ, t_13, t_23, bb.SizeZ);

        // Each grid sits in a coordinate plane through the origin and uses the cut counts of the
        // two axes that span that plane.
        RenderService.RenderXAlignedGrid(new PointF3D(0.0f, bb.Y, bb.Z), bb,
          correctedBB.SizeY, n2, correctedBB.SizeZ, n3, GridLineColor, GridLineWidth, true);
        RenderService.RenderYAlignedGrid(new PointF3D(bb.X, 0.0f, bb.Z), bb,
          correctedBB.SizeX, n1, correctedBB.SizeZ, n3, GridLineColor, GridLineWidth, true);
        RenderService.RenderZAlignedGrid(new PointF3D(bb.X, bb.Y, 0.0f), bb,
          correctedBB.SizeX, n1, correctedBB.SizeY, n2, GridLineColor, GridLineWidth, true);

        // The line runs the padded length; labels start at the snapped minimum and cover SizeX
        // with n1 divisions.
        RenderService.RenderLabeledAxisLine(new PointF3D(correctedBB.X, 0.0f, 0.0f), correctedBB.SizeX,
          new PointF3D(bb.X, 0.0f, 0.0f), bb.SizeX, new PointF3D(1, 0.0f, 0.0f),
          n1, AxisLineColor, AxisLineWidth, TextColor, FontType, "X",
          AxisNameColor, false, true, XLabelMultiplier, LabelFormat);
        RenderService.RenderLabeledAxisLine(new PointF3D(0.0f, correctedBB.Y, 0.0f), correctedBB.SizeY,
          new PointF3D(0.0f, bb.Y, 0.0f), bb.SizeY, new PointF3D(0.0f, 1.0f, 0.0f),
          n2, AxisLineColor, AxisLineWidth, TextColor, FontType, "Y",
          AxisNameColor, false, true, YLabelMultiplier, LabelFormat);
        RenderService.RenderLabeledAxisLine(new PointF3D(0.0f, 0.0f, correctedBB.Z), correctedBB.SizeZ,
          new PointF3D(0.0f, 0.0f, bb.Z), bb.SizeZ, new PointF3D(0.0f, 0.0f, 1.0f),
          n3, AxisLineColor, AxisLineWidth, TextColor, FontType, "Z",
          AxisNameColor, false, true, ZLabelMultiplier, LabelFormat);

        // The shared origin gets a single "0" instead of a label on each axis.
        if (!RenderService.HideLabels)
          RenderService.RenderText(new PointF3D(0.0f, 0.0f, 0.0f), AxisNameColor, FontType, "0");
        // Returning here keeps the camera-dependent faces and edges from also being drawn.
        return;
      }
      // Each flag pair compares one camera coordinate with the snapped box minimum on that axis;
      // both are true only when the camera lies exactly on that plane. camLeft/camRight choose the
      // x==min or x==max grid face, camNear/camFar the y faces and camBottom/camTop the z faces. A
      // labeled axis line is drawn on each edge shared by two chosen faces, so a camera on no such
      // plane gets three grids and three axis lines.
      var camPos = RenderService.GetCameraPositionInWorldCoords();
      var camLeft = camPos.X - bb.X >= 0.0f;
      var camRight = bb.X - camPos.X >= 0.0f;
      var camNear = camPos.Y - bb.Y >= 0.0f;
      var camFar = bb.Y - camPos.Y >= 0.0f;
      var camBottom = camPos.Z - bb.Z >= 0.0f;
      var camTop = bb.Z - camPos.Z >= 0.0f;

      // Render BB vertices in order to determine number of cuts

      var t_000 = TransformBoundingBoxVertexToScreenCoords(bb, false, false, false);
      // All eight snapped-box corners, named t_xyz with 1 meaning that coordinate is at its
      // maximum.
      var t_100 = TransformBoundingBoxVertexToScreenCoords(bb, true, false, false);
      var t_010 = TransformBoundingBoxVertexToScreenCoords(bb, false, true, false);
      var t_001 = TransformBoundingBoxVertexToScreenCoords(bb, false, false, true);
      var t_110 = TransformBoundingBoxVertexToScreenCoords(bb, true, true, false);
      var t_011 = TransformBoundingBoxVertexToScreenCoords(bb, false, true, true);
      var t_101 = TransformBoundingBoxVertexToScreenCoords(bb, true, false, true);
      var t_111 = TransformBoundingBoxVertexToScreenCoords(bb, true, true, true);

      // xNCuts
      var x_00 = ComputeApproximateNumberOfCuts(maxLabelSizeX, t_000, t_100, bb.SizeX);
      // x_ab is the cut count for the X-parallel edge at y index a and z index b; each grid takes
      // its counts from an edge lying on its own face, chosen by the camera flags.
      var x_01 = ComputeApproximateNumberOfCuts(maxLabelSizeX, t_001, t_101, bb.SizeX);
      var x_10 = ComputeApproximateNumberOfCuts(maxLabelSizeX, t_010, t_110, bb.SizeX);
      var x_11 = ComputeApproximateNumberOfCuts(maxLabelSizeX, t_011, t_111, bb.SizeX);

      // yNCuts
      var y_00 = ComputeApproximateNumberOfCuts(maxLabelSizeY, t_000, t_010, bb.SizeY);
      // y_ab is the Y-parallel edge at x index a and z index b.
      var y_01 = ComputeApproximateNumberOfCuts(maxLabelSizeY, t_001, t_011, bb.SizeY);
      var y_10 = ComputeApproximateNumberOfCuts(maxLabelSizeY, t_100, t_110, bb.SizeY);
      var y_11 = ComputeApproximateNumberOfCuts(maxLabelSizeY, t_101, t_111, bb.SizeY);

      // zNCuts
      var z_00 = ComputeApproximateNumberOfCuts(maxLabelSizeZ, t_000, t_001, bb.SizeZ);
      // z_ab is the Z-parallel edge at x index a and y index b.
      var z_01 = ComputeApproximateNumberOfCuts(maxLabelSizeZ, t_010, t_011, bb.SizeZ);
      var z_10 = ComputeApproximateNumberOfCuts(maxLabelSizeZ, t_100, t_101, bb.SizeZ);
      var z_11 = ComputeApproximateNumberOfCuts(maxLabelSizeZ, t_110, t_111, bb.SizeZ);

      // yz grid, x==min
      if (camLeft)
        RenderService.RenderXAlignedGrid(new PointF3D(correctedBB.X, correctedBB.Y, correctedBB.Z), bb,
          correctedBB.SizeY, camBottom ? y_00 : y_01, correctedBB.SizeZ, camNear ? z_00 : z_01, GridLineColor, GridLineWidth, false);
      // yz grid, x==max
      if (camRight)
        RenderService.RenderXAlignedGrid(new PointF3D(correctedBB.X + correctedBB.SizeX, correctedBB.Y, correctedBB.Z), bb,
          correctedBB.SizeY, camBottom ? y_10 : y_11, correctedBB.SizeZ, camNear ? z_10 : z_11, GridLineColor, GridLineWidth, false);

      // xz grid, y==min
      if (camNear)
        RenderService.RenderYAlignedGrid(new PointF3D(correctedBB.X, correctedBB.Y, correctedBB.Z), bb,
          correctedBB.SizeX, camBottom ? x_00 : x_01, correctedBB.SizeZ, camLeft ? z_00 : z_10, GridLineColor, GridLineWidth, false);
      // xz grid, y==max
      if (camFar)
        RenderService.RenderYAlignedGrid(new PointF3D(correctedBB.X, correctedBB.Y + correctedBB.SizeY, correctedBB.Z), bb,
          correctedBB.SizeX, camBottom ? x_10 : x_11, correctedBB.SizeZ, camLeft ? z_01 : z_11, GridLineColor, GridLineWidth, false);

      // xy grid, z==min
      if (camBottom)
        RenderService.RenderZAlignedGrid(new PointF3D(correctedBB.X, correctedBB.Y, correctedBB.Z), bb,
          correctedBB.SizeX, camNear ? x_00 : x_10, correctedBB.SizeY, camLeft ? y_00 : y_10, GridLineColor, GridLineWidth, false);
      // xy grid, z==max
      if (camTop)
        RenderService.RenderZAlignedGrid(new PointF3D(correctedBB.X, correctedBB.Y, correctedBB.Z + correctedBB.SizeZ), bb,
          correctedBB.SizeX, camNear ? x_01 : x_11, correctedBB.SizeY, camLeft ? y_01 : y_11, GridLineColor, GridLineWidth, false);

      // x==min, y==min
      if (camLeft && camNear)
        RenderService.RenderLabeledAxisLine(new PointF3D(correctedBB.X, correctedBB.Y, correctedBB.Z), correctedBB.SizeZ,
          new PointF3D(correctedBB.X, correctedBB.Y, bb.Z), bb.SizeZ, new PointF3D(0.0f, 0.0f, 1.0f),
          z_00, AxisLineColor, AxisLineWidth, TextColor, FontType, "Z",
          AxisNameColor, camTop, false, ZLabelMultiplier, LabelFormat);
      // x==min, y==max
      if (camLeft && camFar)
        RenderService.RenderLabeledAxisLine(new PointF3D(correctedBB.X,
          correctedBB.Y + correctedBB.SizeY, correctedBB.Z), correctedBB.SizeZ,
          new PointF3D(correctedBB.X, correctedBB.Y + correctedBB.SizeY, bb.Z), bb.SizeZ,
          new PointF3D(0.0f, 0.0f, 1.0f), z_01, AxisLineColor, AxisLineWidth,
          TextColor, FontType, "Z", AxisNameColor, camTop, false,
          ZLabelMultiplier, LabelFormat);
      // x==min, z==min
      if (camLeft && camBottom)
        RenderService.RenderLabeledAxisLine(new PointF3D(correctedBB.X, correctedBB.Y, correctedBB.Z), correctedBB.SizeY,
          new PointF3D(correctedBB.X, bb.Y, correctedBB.Z), bb.SizeY, new PointF3D(0.0f, 1.0f, 0.0f),
          y_00, AxisLineColor, AxisLineWidth, TextColor, FontType, "Y",
          AxisNameColor, camFar, false, YLabelMultiplier, LabelFormat);
      // x==min, z==max
      if (camLeft && camTop)
        RenderService.RenderLabeledAxisLine(new PointF3D(correctedBB.X, correctedBB.Y, correctedBB.Z + correctedBB.SizeZ), correctedBB.SizeY,
          new PointF3D(correctedBB.X, bb.Y, correctedBB.Z + correctedBB.SizeZ), bb.SizeY, new PointF3D(0.0f, 1.0f, 0.0f),
          y_01, AxisLineColor, AxisLineWidth, TextColor, FontType, "Y",
          AxisNameColor, camFar, false, YLabelMultiplier, LabelFormat);
      // x==max, y==min
      if (camRight && camNear)
        RenderService.RenderLabeledAxisLine(new PointF3D(correctedBB.X + correctedBB.SizeX, correctedBB.Y, correctedBB.Z), correctedBB.SizeZ,
          new PointF3D(correctedBB.X + correctedBB.SizeX, correctedBB.Y, bb.Z), bb.SizeZ, new PointF3D(0.0f, 0.0f, 1.0f),
          z_10, AxisLineColor, AxisLineWidth, TextColor, FontType, "Z",
          AxisNameColor, camTop, false, ZLabelMultiplier, LabelFormat);
      // x==max, y==max
      if (camRight && camFar)
        RenderService.RenderLabeledAxisLine(new PointF3D(correctedBB.X + correctedBB.SizeX, correctedBB.Y + correctedBB.SizeY, correctedBB.Z), correctedBB.SizeZ,
          new PointF3D(correctedBB.X + correctedBB.SizeX, correctedBB.Y + correctedBB.SizeY, bb.Z), bb.SizeZ, new PointF3D(0.0f, 0.0f, 1.0f),
          z_11, AxisLineColor, AxisLineWidth, TextColor, FontType, "Z",
          AxisNameColor, camTop, false, ZLabelMultiplier, LabelFormat);
      // x==max, z==min
      if (camRight && camBottom)
        RenderService.RenderLabeledAxisLine(new PointF3D(correctedBB.X + correctedBB.SizeX, correctedBB.Y, correctedBB.Z), correctedBB.SizeY,
          new PointF3D(correctedBB.X + correctedBB.SizeX, bb.Y, correctedBB.Z), bb.SizeY,
          new PointF3D(0.0f, 1.0f, 0.0f), y_10, AxisLineColor,
          AxisLineWidth, TextColor, FontType, "Y", AxisNameColor, camFar,
          false, YLabelMultiplier, LabelFormat);
      // x==max, z==max
      if (camRight && camTop)
        RenderService.RenderLabeledAxisLine(new PointF3D(correctedBB.X + correctedBB.SizeX, correctedBB.Y, correctedBB.Z + correctedBB.SizeZ), correctedBB.SizeY,
          new PointF3D(correctedBB.X + correctedBB.SizeX, bb.Y, correctedBB.Z + correctedBB.SizeZ), bb.SizeY,
          new PointF3D(0.0f, 1.0f, 0.0f), y_11, AxisLineColor,
          AxisLineWidth, TextColor, FontType, "Y", AxisNameColor, camFar,
          false, YLabelMultiplier, LabelFormat);
      // y==min, z==min
      if (camNear && camBottom)
        RenderService.RenderLabeledAxisLine(new PointF3D(correctedBB.X, correctedBB.Y, correctedBB.Z), correctedBB.SizeX,
          new PointF3D(bb.X, correctedBB.Y, correctedBB.Z), bb.SizeX, new PointF3D(1.0f, 0.0f, 0.0f),
          x_00, AxisLineColor, AxisLineWidth, TextColor, FontType,
          "X", AxisNameColor, camRight, false, XLabelMultiplier, LabelFormat);
      // y==min, z==max
      if (camNear && camTop)
        RenderService.RenderLabeledAxisLine(new PointF3D(correctedBB.X, correctedBB.Y, correctedBB.Z + correctedBB.SizeZ), correctedBB.SizeX,
          new PointF3D(bb.X, correctedBB.Y, correctedBB.Z + correctedBB.SizeZ), bb.SizeX,
          new PointF3D(1.0f, 0.0f, 0.0f), x_01, AxisLineColor, AxisLineWidth, TextColor,
          FontType, "X", AxisNameColor, camRight, false, XLabelMultiplier, LabelFormat);
      // y==max, z==min
      if (camFar && camBottom)
        RenderService.RenderLabeledAxisLine(new PointF3D(correctedBB.X, correctedBB.Y + correctedBB.SizeY, correctedBB.Z), correctedBB.SizeX,
          new PointF3D(bb.X, correctedBB.Y + correctedBB.SizeY, correctedBB.Z), bb.SizeX, new PointF3D(1.0f, 0.0f, 0.0f),
          x_10, AxisLineColor, AxisLineWidth, TextColor, FontType, "X",
          AxisNameColor, camRight, false, XLabelMultiplier, LabelFormat);
      // y==max, z==max
      if (camFar && camTop)
        RenderService.RenderLabeledAxisLine(new PointF3D(correctedBB.X, correctedBB.Y + correctedBB.SizeY, correctedBB.Z + correctedBB.SizeZ), correctedBB.SizeX,
          new PointF3D(bb.X, correctedBB.Y + correctedBB.SizeY, correctedBB.Z + correctedBB.SizeZ), bb.SizeX, new PointF3D(1.0f, 0.0f, 0.0f),
          x_11, AxisLineColor, AxisLineWidth, TextColor, FontType, "X",
          AxisNameColor, camRight, false, XLabelMultiplier, LabelFormat);
    }

    /// <summary>
    /// In the origin layout this returns a default-constructed box instead of the base result;
    /// otherwise it defers to the base.
    /// </summary>
    public override RectangleF3D? CalculateBoundingBox()
    {
      if (AxesLockedAtZero)
        return new RectangleF3D();
      else
        return base.CalculateBoundingBox();
    }

    /// <summary>
    /// Empty override: the overlay holds no per-instance resources to release.
    /// </summary>
    protected override void Destroy()
    {
    }
  }
}
