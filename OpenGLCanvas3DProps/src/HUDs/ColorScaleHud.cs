/*
 * Draws a screen-space color legend. It shows a background box, a horizontal quad shaded through a
 * color-scale texture between MinValue and MaxValue, numeric labels alternating below and above,
 * an optional title and, when ControlEnabled, two draggable end markers. DoRender recomputes
 * layout each frame in a fixed order (range, margins, label spacing, position) because
 * AbsoluteSize reads _backgroundSize and _labelStep. The mouse handlers share
 * UserInteractive.MovementLock with other overlays: a press on the box or a marker takes the lock,
 * moves either drag the box or rescale one end, and release frees it. Range edits and Global/Local
 * toggles raise ScaleChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenGLCanvas3DLib;
using OpenGLCanvas3DProps.Components;
using OpenGLCanvasBase;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;

namespace OpenGLCanvas3DProps.HUDs
{
    public sealed class ColorScaleHud : GLScreenOverlayBase
    {
        public static readonly Color DefaultTitleColor = Color.White;
        public static readonly Color DefaultLabelColor = Color.Gold;
        public static readonly Color DefaultCorrectMinMaxColor = Color.LimeGreen;
        public static readonly Color DefaultIncorrectMinMaxColor = Color.Red;
        /// <summary>
        /// Shared by all instances. Every text measurement and label uses it, so changing it
        /// changes the layout sizes.
        /// </summary>
        public static readonly Font FontType = new Font("Verdana", 12f, FontStyle.Bold);

        public const AnchorStyles DefaultAnchor = AnchorStyles.Bottom;
        public const float DefaultOffset = 10f;
        public const float DefaultScaleThickness = 20f;
        /// <summary>
        /// Widens the range on each side, so 0..1 becomes -0.0001..1.0001 and the exact end values
        /// fall inside it.
        /// </summary>
        public const float MinMaxOffset = 0.0001f;

        /// <summary>
        /// Owned by this HUD. PositionControlMarkers places them during DoRender, so hit tests use
        /// where they were last drawn.
        /// </summary>
        private readonly HudMarker _minControlMarker = new HudMarker();
        private readonly HudMarker _maxControlMarker = new HudMarker();
        /// <summary>
        /// Holds the marker grabbed at mouse-down. It is null while the whole box is dragged or
        /// nothing is held, and mouse-up clears it.
        /// </summary>
        private GLComponentBase _hitComponent;
        /// <summary>
        /// Last pointer location already applied during a drag. Each move applies only the
        /// difference from it.
        /// </summary>
        private Point _lastPoint;
        /// <summary>
        /// Set when a marker drag changes a value. OnMouseClick skips the Global/Local toggle while
        /// it is set, and mouse-up clears it.
        /// </summary>
        private bool _minMaxModified;
        /// <summary>
        /// Margin around the scale quad on each side: Width is the horizontal padding per side and
        /// Height the vertical padding per side.
        /// </summary>
        private SizeF _backgroundSize;
        /// <summary>
        /// Spacing between labels in color-index units, chosen by UpdateLabelStep.
        /// </summary>
        private float _labelStep;

        private CountedRef<ManagedTexture> _colorScaleTexture;

        public ColorScaleHud(IUserInteractive userInteraction, bool autoRefresh) : base(userInteraction, autoRefresh)
        {
            BackgroundColor = Color.FromArgb(100, 0, 0, 0);
            LabelColor = DefaultLabelColor;

            Anchor = DefaultAnchor;
            Offset = DefaultOffset;
            TitleColor = DefaultTitleColor;
            CorrectMinMaxColor = DefaultCorrectMinMaxColor;
            IncorrectMinMaxColor = DefaultIncorrectMinMaxColor;
            ScaleThickness = DefaultScaleThickness;
        }

        public Color BackgroundColor { get; set; }
        public Color LabelColor { get; set; }
        public Color TitleColor { get; set; }
        public Color CorrectMinMaxColor { get; set; }
        public Color IncorrectMinMaxColor { get; set; }

        public float Offset { get; set; }
        public AnchorStyles Anchor { get; set; }
        public PointF Position { get; set; }

        public bool ControlEnabled { get; set; }

        public string Title { get; set; }
        /// <summary>
        /// The displayed range. AdjustMinMaxValues overwrites it from the Global or Local pair,
        /// except in Custom mode or with controls disabled.
        /// </summary>
        public float MinValue { get; set; }
        public float MaxValue { get; set; }
        public float LocalMin { get; set; }
        public float LocalMax { get; set; }
        public float GlobalMin { get; set; }
        public float GlobalMax { get; set; }

        public float ScaleThickness { get; set; }
        public ScaleRangeType RangeType { get; set; }

        private string RangeTypeString
        {
            // Local gives "local", so the marker labels read "local min" and "local max".
            get { return RangeType.ToString().ToLower(); }
        }

        private string MinTypeString
        {
            get { return RangeTypeString + " min"; }
        }

        private string MaxTypeString
        {
            get { return RangeTypeString + " max"; }
        }

        public CountedRef<ManagedTexture> ColorScaleTexture
        {
            get { return _colorScaleTexture; }
            // Disposes any held reference first, then stores value.Copy() rather than value
            // itself, so the caller's instance is not kept here. Null just clears the texture.
            // Destroy disposes the stored copy.
            set
            {
                RemoveColorScaleTextureIfAny();

                if (value != null)
                    _colorScaleTexture = value.Copy();

                AutoRefreshWindow();
            }
        }

        private uint ColorScaleTextureId
        {
            // Returns 0 when no texture is set.
            get { return ColorScaleTexture != null ? ColorScaleTexture.Value.Identifier : 0; }
        }

        private int ColorScaleTextureWidth
        {
            get { return ColorScaleTexture != null ? ColorScaleTexture.Value.Width : 0; }
        }

        private int NumColors
        {
            // The scale is counted in these units, so a texture 258 wide gives 256 colors.
            get { return ColorScaleTextureWidth - 2; }
        }

        /// <summary>
        /// Full box size in pixels, recomputed on each read from the current text sizes, _labelStep
        /// and _backgroundSize. It must be read only after both are updated for the frame.
        /// </summary>
        private SizeF AbsoluteSize
        {
            get
            {
                float minSizeForText = 0f;
                UserInteractive.RunOnRCThread(() =>
                {
                    // This is a bit heuristic, but it gets the job done fairly well
                    SizeF minSize = RenderService.GetTextSize(FontType, MinValue.ToString("F3"));
                    SizeF maxSize = RenderService.GetTextSize(FontType, MaxValue.ToString("F3"));
                    SizeF charSize = RenderService.GetTextSize(FontType, "O");

                    // Widest label + widest char for margin
                    float minTextOffset = Math.Max(minSize.Width, maxSize.Width) + charSize.Width; // per side
                    // Example: widest label 50 plus 'O' 10 gives 60. With NumColors 10 and step 2
                    // there are 6 labels split over two rows, giving 60 * 6 / 2 = 180.
                    minSizeForText = minTextOffset * (NumColors / _labelStep + 1) / 2; // horizontal
                });

                // The height is the scale thickness plus the top and bottom label rows.
                return new SizeF(
                    minSizeForText + _backgroundSize.Width * 2,
                    ScaleThickness + _backgroundSize.Height * 2);
            }
        }

        /// <summary>
        /// Custom ranges, set by dragging, are left untouched.
        /// </summary>
        private void AdjustMinMaxValues()
        {
            if (!ControlEnabled)
                return;

            if (RangeType == ScaleRangeType.Global)
            {
                MinValue = GlobalMin;
                MaxValue = GlobalMax;
            }
            else if (RangeType == ScaleRangeType.Local)
            {
                MinValue = LocalMin;
                MaxValue = LocalMax;
            }
        }

        /// <summary>
        /// End labels are centered on the quad's edges, so half of the widest label spills into the
        /// side margin. Example: widest 50 and char 10 give (50 + 10) * 0.5 + 4 = 34.
        /// </summary>
        private void UpdateBackgroundSize()
        {
            var minSize = RenderService.GetTextSize(FontType, MinValue.ToString("F3"));
            var maxSize = RenderService.GetTextSize(FontType, MaxValue.ToString("F3"));
            var charSize = RenderService.GetTextSize(FontType, "O");

            // Widest label + widest char for margin
            var width = (Math.Max(minSize.Width, maxSize.Width) + charSize.Width) * 0.5f + 4; // add half of digit size a margin
            // One text line above and one below the quad, for the alternating label rows.
            var height = charSize.Height; // relative to center

            // With controls shown, the side margin must also hold the "... max" label drawn inside
            // it.
            if (ControlEnabled)
            {
                var maxTypeSize = RenderService.GetTextSize(FontType, MaxTypeString);
                width = Math.Max(width, charSize.Width + maxTypeSize.Width + 8);
            }

            _backgroundSize = new SizeF(width, height);
        }

        /// <summary>
        /// Tries ever sparser spacing and keeps the first whose box, with Offset on both sides,
        /// fits the canvas. For NumColors 10 the steps are 1, 2, 3.333, 5, 5, then 10 onward. If
        /// none fits, the last step stays. If NumColors is 0 or less, the previous step is kept.
        /// </summary>
        private void UpdateLabelStep()
        {
            for (var i = 0; i < NumColors; ++i)
            {
                _labelStep = (float) (NumColors / Math.Floor((float) NumColors / (i + 1)));

                // Check if all labels fit
                var absoluteSize = AbsoluteSize;
                var canvasSize = UserInteractive.CanvasSize;
                if (absoluteSize.Width + Offset * 2 <= canvasSize.Width && absoluteSize.Height + Offset * 2 <= canvasSize.Height)
                    break;
            }
        }

        /// <summary>
        /// Snaps each anchored axis to its edge with an Offset gap; Left wins over Right and Top
        /// over Bottom. A coordinate at 0, as at start, falls back to the canvas center. With the
        /// default Bottom anchor, an 800x600 canvas and box height 80, the box is placed at (400,
        /// 600 - 10 - 40 = 550).
        /// </summary>
        private void UpdatePosition()
        {
            var posX = Position.X;
            var posY = Position.Y;

            var halfX = AbsoluteSize.Width / 2;
            var halfY = AbsoluteSize.Height / 2;

            if (Anchor.HasFlag(AnchorStyles.Left))
                posX = Offset + halfX;
            else if (Anchor.HasFlag(AnchorStyles.Right))
                posX = UserInteractive.CanvasSize.Width - Offset - halfX;

            if (Anchor.HasFlag(AnchorStyles.Top))
                posY = Offset + halfY;
            else if (Anchor.HasFlag(AnchorStyles.Bottom))
                posY = UserInteractive.CanvasSize.Height - Offset - halfY;

            Position = new PointF(
                Math.Abs(posX) > double.Epsilon ? posX : UserInteractive.CanvasSize.Width / 2f,
                Math.Abs(posY) > double.Epsilon ? posY : UserInteractive.CanvasSize.Height / 2f);
        }

        /// <summary>
        /// Each offset is how far the box plus margin reaches past that edge, and 0 or more means
        /// touching or past it. The box is pushed back inside and anchored there. Example: canvas
        /// 800, half width 100, Offset 10, X 50 gives leftOffset 60, so X becomes 110 with Anchor
        /// Left.
        /// </summary>
        private void OffsetPositionAndUpdateAnchor()
        {
            var halfX = AbsoluteSize.Width / 2;
            var halfY = AbsoluteSize.Height / 2;

            var leftOffset = halfX + Offset - Position.X;
            var rightOffset = Position.X + halfX + Offset - UserInteractive.CanvasSize.Width;
            var topOffset = halfY + Offset - Position.Y;
            var bottomOffset = Position.Y + halfY + Offset - UserInteractive.CanvasSize.Height;

            // Clearing the anchor leaves a box dragged away from the edges free-floating, so
            // UpdatePosition keeps the dragged Position.
            Anchor = AnchorStyles.None;
            if (leftOffset >= 0 && rightOffset < 0)
            {
                Position = new PointF(Position.X + leftOffset, Position.Y);
                Anchor |= AnchorStyles.Left;
            }
            else if (rightOffset >= 0 && leftOffset < 0)
            {
                Position = new PointF(Position.X - rightOffset, Position.Y);
                Anchor |= AnchorStyles.Right;
            }

            // If both sides of an axis overflow, as with a box larger than the canvas, or neither
            // does, that axis stays unanchored and unmoved.
            if (topOffset >= 0 && bottomOffset < 0)
            {
                Position = new PointF(Position.X, Position.Y + topOffset);
                Anchor |= AnchorStyles.Top;
            }
            else if (bottomOffset >= 0 && topOffset < 0)
            {
                Position = new PointF(Position.X, Position.Y - bottomOffset);
                Anchor |= AnchorStyles.Bottom;
            }
        }

        private void RenderBackground()
        {
            // Fills the whole box centered on Position.
            var absoluteSize = AbsoluteSize;
            var halfSize = new SizeF(absoluteSize.Width / 2, absoluteSize.Height / 2);
            var loc = Position - halfSize;

            RenderService.RenderZAlignedOrthoQuad(new PointF3D(loc.X, loc.Y, 0), absoluteSize.Width, absoluteSize.Height, BackgroundColor, true);
        }

        private void RenderScale()
        {
            var absoluteSize = AbsoluteSize;
            var halfSize = new SizeF(absoluteSize.Width / 2, absoluteSize.Height / 2);
            // The quad is inset by _backgroundSize on every side. Left vertices carry min and
            // right ones max, so the value varies only along X. Indices 0-1-2 and 1-2-3 form two
            // triangles.
            var vertices = new[]
            {
                Position.X - halfSize.Width + _backgroundSize.Width, Position.Y - halfSize.Height + _backgroundSize.Height, 0,
                Position.X - halfSize.Width + _backgroundSize.Width, Position.Y + halfSize.Height - _backgroundSize.Height, 0,
                Position.X + halfSize.Width - _backgroundSize.Width, Position.Y - halfSize.Height + _backgroundSize.Height, 0,
                Position.X + halfSize.Width - _backgroundSize.Width, Position.Y + halfSize.Height - _backgroundSize.Height, 0
            };
            // Disallow values outside min-max range
            var min = MinValue - MinMaxOffset;
            var max = MaxValue + MinMaxOffset;
            var scalarValues = new[] { min, min, max, max };
            var triangleIndices = new[] { 0u, 1u, 2u, 1u, 2u, 3u };

            // The texture and range must be set before RenderValuedTriangles, which draws with
            // them.
            RenderService.SetCurrentColorScale(ColorScaleTextureId, ColorScaleTextureWidth);
            // Disallow values outside min-max range
            RenderService.SetColorScaleMinMax(MinValue - MinMaxOffset, MaxValue + MinMaxOffset);
            RenderService.RenderValuedTriangles(vertices, scalarValues, triangleIndices, true, false);
        }

        private void RenderScaleLabels()
        {
            SizeF absoluteSize = AbsoluteSize;
            SizeF relativeSize = new SizeF(absoluteSize.Width - _backgroundSize.Width * 2, absoluteSize.Height - _backgroundSize.Height * 2);
            SizeF halfSize = new SizeF(relativeSize.Width / 2, relativeSize.Height / 2);

            // Pixel width of one color index.
            var horiStep = relativeSize.Width / NumColors;
            var hoirOffset = Position.X - halfSize.Width;
            var vertOffsetTop = Position.Y - halfSize.Height - _backgroundSize.Height * 0.5f - 2;
            var vertOffsetBottom = Position.Y + halfSize.Height + _backgroundSize.Height * 0.5f - 2;

            var alt = true;
            // Example: NumColors 10, step 2, Min 0, Max 1 gives labels 0.000, 0.200 … 1.000.
            // Rounding i snaps fractional steps to whole indices, so 3.333 becomes 3. alt starts
            // true, so the first label goes below the quad and neighbours alternate rows.
            for (float i = 0; i <= NumColors; i += _labelStep)
            {
                // localPos - relative inside color scale
                // globalPos - relative inside the rectangle that contains the scale
                var localPosX = (float) Math.Round(i) * horiStep;
                var globalPosX = localPosX / relativeSize.Width;
                // Linear interpolation between MinValue and MaxValue by the label's fraction of
                // the quad width.
                var convertedValue = (MinValue * (1 - globalPosX)) + (MaxValue * globalPosX);
                var pos = new PointF3D(hoirOffset + localPosX, alt ? vertOffsetBottom : vertOffsetTop, 0);

                RenderService.RenderText(pos, LabelColor, FontType, convertedValue.ToString("F3"), TextAnchorType.Center, false);

                alt = !alt;
            }
        }

        private void RenderTitle()
        {
            if (string.IsNullOrEmpty(Title))
                return;

            var absoluteSize = AbsoluteSize;
            var titleSize = RenderService.GetTextSize(FontType, Title);
            // Centers the title just above the box, on its own backing quad.
            var posVert = new PointF3D(Position.X, Position.Y - absoluteSize.Height * 0.5f - titleSize.Height * 0.5f, 0);

            RenderService.RenderZAlignedOrthoQuad(posVert - new PointF3D(titleSize.Width * 0.5f, titleSize.Height * 0.5f, 0), titleSize.Width, titleSize.Height, BackgroundColor, true);
            RenderService.RenderText(posVert, TitleColor, FontType, Title, TextAnchorType.Center, false);
        }

        /// <summary>
        /// Puts the markers at the quad's inner edges, shifted outward by half a glyph height, on
        /// the box's vertical center.
        /// </summary>
        private void PositionControlMarkers()
        {
            var absoluteSize = AbsoluteSize;
            var glyphHeight = RenderService.GetTextSize(FontType, "O").Height;

            // Left control marker
            _minControlMarker.Position = new PointF(Position.X - absoluteSize.Width * 0.5f + _backgroundSize.Width - glyphHeight * 0.5f, Position.Y);
            // right control marker
            _maxControlMarker.Position = new PointF(Position.X + absoluteSize.Width * 0.5f - _backgroundSize.Width + glyphHeight * 0.5f, Position.Y);
        }

        private void RenderControlMarkers()
        {
            // A marker shows CorrectMinMaxColor only when its value equals the local bound,
            // effectively exactly. In Global mode it does so only if the global and local bounds
            // match.
            _minControlMarker.MarkerColor = Math.Abs(MinValue - LocalMin) < double.Epsilon ? CorrectMinMaxColor : IncorrectMinMaxColor;
            _maxControlMarker.MarkerColor = Math.Abs(MaxValue - LocalMax) < double.Epsilon ? CorrectMinMaxColor : IncorrectMinMaxColor;

            _minControlMarker.Render(RenderService);
            _maxControlMarker.Render(RenderService);
        }

        /// <summary>
        /// Draws the min and max labels inside the left and right margins, 4 px from the box edges
        /// and 2 px above center.
        /// </summary>
        private void RenderControlMarkerLabels()
        {
            // Control marker labels
            var absoluteSize = AbsoluteSize;
            var minText = MinTypeString;
            var maxText = MaxTypeString;

            if (!string.IsNullOrEmpty(minText))
            {
                var minLabelSize = RenderService.GetTextSize(FontType, minText);
                // We need half of length to place it above marker. Plus 4 pixels for margin.
                var posLeft = new PointF3D(Position.X - absoluteSize.Width * 0.5f + minLabelSize.Width * 0.5f + 4, Position.Y - 2, 0);

                RenderService.RenderText(posLeft, LabelColor, FontType, minText, TextAnchorType.Center, false);
            }

            if (!string.IsNullOrEmpty(maxText))
            {
                var maxLabelSize = RenderService.GetTextSize(FontType, maxText);
                // We need half of length to place it above marker. Minus 4 pixels for margin.
                var posRight = new PointF3D(Position.X + absoluteSize.Width * 0.5f - maxLabelSize.Width * 0.5f - 4, Position.Y - 2, 0);

                RenderService.RenderText(posRight, LabelColor, FontType, maxText, TextAnchorType.Center, false);
            }
        }

        private void RemoveColorScaleTextureIfAny()
        {
            // Repeated calls are harmless, because the field is nulled after disposal.
            if (_colorScaleTexture != null)
            {
                _colorScaleTexture.Dispose();
                _colorScaleTexture = null;
            }
        }

        protected override void DoRender()
        {
            // Nothing is drawn, and no layout is computed, until a texture is set.
            if (ColorScaleTexture == null)
                return;

            // Range first, since the margins measure MinValue and MaxValue text, then margins,
            // spacing and position, each read by the next through AbsoluteSize.
            AdjustMinMaxValues();
            UpdateBackgroundSize();
            UpdateLabelStep();
            UpdatePosition();

            RenderBackground();
            RenderScale();
            RenderScaleLabels();
            RenderTitle();

            // Markers are placed on every controlled frame, so hit tests follow the current
            // layout.
            if (ControlEnabled)
            {
                PositionControlMarkers();
                RenderControlMarkers();
                RenderControlMarkerLabels();
            }
        }

        protected override void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Ignored while anyone holds the lock, this HUD included. Only the left button is
            // handled.
            if (UserInteractive.MovementLock != null)
                return;

            if (e.Button != MouseButtons.Left)
                return;

            // The marker test comes first, so a press on a marker records it instead of starting a
            // box drag.
            _hitComponent = GetHitComponentIfAny(e.Location);
            if (_hitComponent != null || HitTest(e.X, e.Y))
            {
                // Position lock for us
                _lastPoint = e.Location;
                UserInteractive.MovementLock = this;
            }
        }

        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Another overlay's drag wins. Without any lock, only cursor feedback below runs.
            if (UserInteractive.MovementLock != null && UserInteractive.MovementLock != this)
                return;

            // While a marker is held it stays the target even if the pointer leaves it, so
            // dragging past it keeps editing the same end.
            var hitCompAfterMove = _hitComponent ?? GetHitComponentIfAny(e.Location);
            if (_hitComponent != null)
            {
                var markerPos = ((HudMarker) _hitComponent).Position;
                if (e.X < markerPos.X)
                    UserInteractive.SetCursor(Cursors.PanWest);
                else if (e.X > markerPos.X)
                    UserInteractive.SetCursor(Cursors.PanEast);
                else
                    UserInteractive.SetCursor(Cursors.NoMoveHoriz);
            }
            else if (hitCompAfterMove != null)
            {
                UserInteractive.SetCursor(Cursors.NoMoveHoriz);
            }
            else if (UserInteractive.MovementLock == this || HitTest(e.X, e.Y))
            {
                UserInteractive.SetCursor(Cursors.Hand);
            }

            if (UserInteractive.MovementLock != this)
                return;

            if (_hitComponent != null)
            {
                // If hit a control marker, we don't actually move
                if (_lastPoint.X == e.X)
                    return;

                // Custom stops AdjustMinMaxValues from overwriting the dragged values.
                RangeType = ScaleRangeType.Custom;
                // A floor of 0.1 lets a collapsed range still move.
                var scaleRangeWidth = Math.Max(MaxValue - MinValue, 0.1f);
                // Exponential in the pixel delta: 10 px gives 1.01^10 - 1 ≈ 0.105, and -10 px
                // gives ≈ -0.095. Dragging the min marker 10 px right with range 0..1 gives
                // 0.1046, which is clamped and truncated to 0.104.
                var scaleMovement = (float) Math.Pow(1.01f, e.X - _lastPoint.X) - 1;

                // Only two markers exist, so the else branch is the max marker.
                if (hitCompAfterMove == _minControlMarker)
                {
                    MinValue += scaleMovement * scaleRangeWidth;
                    MinValue = Math.Min(MinValue, MaxValue);
                    // Truncates to 3 decimals toward zero. The line above keeps Min at or below
                    // Max.
                    MinValue = (float) Math.Floor(Math.Abs(MinValue) * 1000) * 0.001f * Math.Sign(MinValue);
                }
                else
                {
                    MaxValue += scaleMovement * scaleRangeWidth;
                    MaxValue = Math.Max(MinValue, MaxValue);
                    // Rounds up to 3 decimals away from zero. The line above keeps Max at or above
                    // Min.
                    MaxValue = (float) Math.Ceiling(Math.Abs(MaxValue) * 1000) * 0.001f * Math.Sign(MaxValue);
                }

                _lastPoint = e.Location;
                _minMaxModified = true;
                OnScaleChanged();
                AutoRefreshWindow();
            }
            else
            {
                // Box drag: the pointer is clamped with the Offset margin, and the box moves by
                // the change from the last clamped point.
                Point hudClamp = ClampPointCoordsToWindow(e.Location, (int) Offset);

                if (_lastPoint.X == hudClamp.X && _lastPoint.Y == hudClamp.Y)
                    return;

                Position -= new Size(_lastPoint.X - hudClamp.X, _lastPoint.Y - hudClamp.Y);
                _lastPoint = hudClamp;
                // Re-anchors the box to any edge it now touches.
                OffsetPositionAndUpdateAnchor();

                UserInteractive.RefreshWindow();
            }
        }

        protected override void OnMouseUp(object sender, MouseEventArgs e)
        {
            // Only the lock holder ends a drag.
            if (UserInteractive.MovementLock != this)
                return;

            // Unlock, so that others can move
            UserInteractive.MovementLock = null;
            // Clears the drag state so the next press starts fresh.
            _hitComponent = null;
            _minMaxModified = false;
        }

        protected override void OnMouseClick(object sender, MouseEventArgs e)
        {
            // Acts only for a click on a marker, and not after a drag changed values. Global
            // switches to Local, and Local or Custom switches to Global.
            if ((_hitComponent ?? GetHitComponentIfAny(e.Location)) == null || _minMaxModified)
                return;

            // Toggle between types of scales
            if (RangeType == ScaleRangeType.Global)
                RangeType = ScaleRangeType.Local;
            else
                RangeType = ScaleRangeType.Global;

            AdjustMinMaxValues();
            OnScaleChanged();
            AutoRefreshWindow();
        }

        protected override void Destroy()
        {
            RemoveColorScaleTextureIfAny();
        }

        private GLComponentBase GetHitComponentIfAny(PointF location)
        {
            // With controls off the markers are not shown, so they take no hits.
            if (!ControlEnabled)
                return null;

            if (_minControlMarker.HitTest(location))
                return _minControlMarker;
            if (_maxControlMarker.HitTest(location))
                return _maxControlMarker;

            return null;
        }

        /// <summary>
        /// Tests the whole box, edges included.
        /// </summary>
        private bool HitTest(int xPos, int yPos)
        {
            var absoluteSize = AbsoluteSize;
            var halfSize = new SizeF(absoluteSize.Width / 2, absoluteSize.Height / 2);

            var left = Position.X - halfSize.Width;
            var right = Position.X + halfSize.Width;
            var bottom = Position.Y - halfSize.Height;
            var top = Position.Y + halfSize.Height;

            return xPos >= left && xPos <= right && yPos >= bottom && yPos <= top;
        }

        public event EventHandler<ScaleChangedEventArgs> ScaleChanged;
        /// <summary>
        /// Raised after marker drags and mode toggles, with the current RangeType and values.
        /// </summary>
        private void OnScaleChanged()
        {
            if (ScaleChanged != null)
                ScaleChanged(this, new ScaleChangedEventArgs(RangeType, MinValue, MaxValue));
        }
    }
}
