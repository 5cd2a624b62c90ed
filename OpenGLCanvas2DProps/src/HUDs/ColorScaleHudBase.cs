/*
 * Base for HUD indicators that draw a colour scale texture with a shared shader, keep a centre
 * Position on the canvas and draw one or two titles beside it. Subclasses supply AbsoluteSize and
 * compile the shader; each frame they call UpdatePosition to pin the centre from the anchor mask
 * before drawing. After a drag, OffsetPositionAndUpdateAnchorSettings snaps the centre back inside
 * the canvas margin and rebuilds the anchor mask and RelativePosition that UpdatePosition reads.
 * The texture reference is held as its own CountedRef copy and is disposed on replacement or in
 * Destroy.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenGLCanvas2DLib;
using OpenGLCanvasBase;

namespace OpenGLCanvas2DProps.HUDs
{
    public abstract class ColorScaleHudBase : GLScreenOverlayBase
    {
        #region Public fields

        /// <summary>
        /// One static Font is shared by every instance for measuring and drawing labels and titles.
        /// </summary>
        public static readonly Font FontType = new Font("Verdana", 12.0f, FontStyle.Bold);

        public const float DefaultOffset = 10.0f;

        public static readonly Color DefaultLabelColor = Color.Gold;
        public static readonly Color DefaultTitleColor = Color.White;

        public const float DefaultRelativePosition = 0.5f;

        #endregion

        #region Construction

        /// <summary>
        /// Subclasses compile and use this shader; Destroy disposes it.
        /// </summary>
        protected readonly ManagedShader _shader = new ManagedShader();
        private CountedRef<ManagedTexture> _colorScaleTexture;

        protected ColorScaleHudBase(IUserInteractive userInteraction, bool autoRefresh)
            : base(userInteraction, autoRefresh)
        {
            // Alpha 100 of 255 gives a semi-transparent black behind the titles.
            BackgroundColor = Color.FromArgb(100, 0, 0, 0);
            LabelColor = DefaultLabelColor;
            TitleColor = DefaultTitleColor;
            Offset = DefaultOffset;
            // 0.5 centres the indicator along whichever axis the anchor mask leaves free.
            RelativePosition = DefaultRelativePosition;
        }

        #endregion

        #region Public properties

        public Color BackgroundColor { get; set; }

        public Color LabelColor { get; set; }

        public Color TitleColor { get; set; }

        public float Offset { get; set; }

        public AnchorStyles Anchor { get; set; }

        public float RelativePosition { get; set; }

        public PointF Position { get; set; }

        public CountedRef<ManagedTexture> ColorScaleTexture
        {
            get
            { // return reference to the scale texture
                return _colorScaleTexture;
            }
            set
            { // store reference to the texture
                // The held reference is disposed before the new one is stored; assigning null just
                // clears it.
                RemoveColorScaleTextureIfAny();
                // Storing value.Copy() rather than value means the later Dispose acts on this
                // HUD's own reference, not the caller's.
                if (value != null)
                    _colorScaleTexture = value.Copy();
                AutoRefreshWindow();
            }
        }

        /// <summary>
        /// Yields 0 when no texture is set, so shader uniforms still receive a defined value.
        /// </summary>
        protected uint ColorScaleTextureId => ColorScaleTexture?.Value.Identifier ?? 0u;

        protected int ColorScaleTextureWidth => ColorScaleTexture?.Value.Width ?? 0;

        /// <summary>
        /// The first and last texels are excluded, matching the subclass shader, which samples
        /// texel 0 for the inner underflow disc and maps angles into the range between the two end
        /// texels. A texture 10 wide gives 8; with no texture this is -2.
        /// </summary>
        protected int NumColors => ColorScaleTextureWidth - 2;

        public string TitleFirst { get; set; }

        public string TitleSecond { get; set; }

        #endregion

        #region Protected methods

        protected abstract SizeF AbsoluteSize { get; }

        protected void UpdatePosition()
        {
            // update position according to anchor mask
            float x = Position.X;
            float y = Position.Y;
            float halfWidth = AbsoluteSize.Width / 2.0f;
            float halfHeight = AbsoluteSize.Height / 2.0f;
            // Left wins over Right and Top over Bottom when both are set; with neither flag on an
            // axis, that coordinate keeps its previous value.
            if (Anchor.HasFlag(AnchorStyles.Left))
                x = Offset + halfWidth;
            else if (Anchor.HasFlag(AnchorStyles.Right))
                x = UserInteractive.CanvasSize.Width - Offset - halfWidth;
            if (Anchor.HasFlag(AnchorStyles.Top))
                y = Offset + halfHeight;
            else if (Anchor.HasFlag(AnchorStyles.Bottom))
                y = UserInteractive.CanvasSize.Height - Offset - halfHeight;
            // With only a side anchor, the free axis comes from RelativePosition. Example: Anchor
            // Right, canvas 800x600, size 150, Offset 10 gives x = 800 - 10 - 75 = 715 and y = 600
            // * 0.5 = 300.
            if ((Anchor.HasFlag(AnchorStyles.Left) || Anchor.HasFlag(AnchorStyles.Right)) && !Anchor.HasFlag(AnchorStyles.Top) && !Anchor.HasFlag(AnchorStyles.Bottom))
                y = UserInteractive.CanvasSize.Height * RelativePosition;
            if ((Anchor.HasFlag(AnchorStyles.Top) || Anchor.HasFlag(AnchorStyles.Bottom)) && !Anchor.HasFlag(AnchorStyles.Left) && !Anchor.HasFlag(AnchorStyles.Right))
                x = UserInteractive.CanvasSize.Width * RelativePosition;
            // update center position of the side color scale HUD indicator
            Position = new PointF(x, y);
        }

        protected void OffsetPositionAndUpdateAnchorSettings()
        {
            // calculate horizontal and vertical offsets
            float halfWidth = AbsoluteSize.Width / 2.0f;
            float halfHeight = AbsoluteSize.Height / 2.0f;
            // rightOffset is non-negative when the centre lies within halfWidth + Offset of the
            // left edge, and leftOffset when it lies that close to the right edge; the vertical
            // pair works the same way for top and bottom.
            float rightOffset = halfWidth + Offset - Position.X;
            float leftOffset = Position.X + halfWidth + Offset - UserInteractive.CanvasSize.Width;
            float bottomOffset = halfHeight + Offset - Position.Y;
            float topOffset = Position.Y + halfHeight + Offset - UserInteractive.CanvasSize.Height;
            // reset anchor settings
            Anchor = AnchorStyles.None;
            // check if we have been pulled too far from the border of the canvas, and re-adjust position accordingly, and re-adjust the anchor mask
            if (rightOffset >= 0.0f && leftOffset < 0.0f)
            {
                // Example: halfWidth 50, Offset 10, X 40 gives rightOffset 20, so X becomes 60,
                // the indicator sits 10 pixels from the left edge and Anchor gains Left.
                Position = new PointF(Position.X + rightOffset, Position.Y);
                Anchor |= AnchorStyles.Left;
                // RelativePosition stores the free vertical coordinate as a canvas fraction so
                // UpdatePosition can restore it after a resize.
                RelativePosition = Position.Y / UserInteractive.CanvasSize.Height;
            }
            else if (leftOffset >= 0 && rightOffset < 0)
            {
                Position = new PointF(Position.X - leftOffset, Position.Y);
                Anchor |= AnchorStyles.Right;
                RelativePosition = Position.Y / UserInteractive.CanvasSize.Height;
            }
            // A vertical snap overwrites RelativePosition with the horizontal fraction. With a
            // corner snap the mask has two flags and UpdatePosition uses neither fraction; with no
            // snap Anchor stays None and UpdatePosition leaves Position as dragged.
            if (bottomOffset >= 0.0f && topOffset < 0.0f)
            {
                Position = new PointF(Position.X, Position.Y + bottomOffset);
                Anchor |= AnchorStyles.Top;
                RelativePosition = Position.X / UserInteractive.CanvasSize.Width;
                return;
            }
            if (topOffset >= 0 && bottomOffset < 0)
            {
                Position = new PointF(Position.X, Position.Y - topOffset);
                Anchor |= AnchorStyles.Bottom;
                RelativePosition = Position.X / UserInteractive.CanvasSize.Width;
            }
        }

        protected void RenderTitles(bool firstAboveSecond)
        {
            // don't bother, if the first title is missing
            if (string.IsNullOrEmpty(TitleFirst))
                return;

            // compute size of the compound title
            SizeF hudSize = AbsoluteSize;

            // determine whether to render the title above or below the hud indicator
            bool renderTitleAbove = (Position.Y - (hudSize.Height * 0.5f)) >= RenderService.GetTextSize(FontType, TitleFirst).Height*2.0f;

            // check if we should render the titles one above another
            if (firstAboveSecond)
            {
                // compute text size of both titles
                var firstTitleSize = RenderService.GetTextSize(FontType, TitleFirst);
                // An empty size lets the later max-width and summed-height formulas work unchanged
                // when there is only one title.
                SizeF secondTitleSize = string.IsNullOrEmpty(TitleSecond)
                    ? new SizeF()
                    : RenderService.GetTextSize(FontType, TitleSecond);
                // compute position and size of the first title
                var firstTitlePos = new PointF(Position.X,
                                               renderTitleAbove
                                                   ? (Position.Y - hudSize.Height*0.5f - firstTitleSize.Height*0.5f)
                                                   : (Position.Y + hudSize.Height*0.5f + firstTitleSize.Height*0.5f));
                // compute position of the second title only if it contains any actual text to display
                var secondTitlePos = new PointF();
                if (!secondTitleSize.IsEmpty)
                {
                    // When drawing above, the second title sits against the indicator and the
                    // first moves up by the second's height. Example: Y 300, hud height 100, both
                    // titles 20 high gives first at 220, second at 240 and a 40-high background
                    // centred at 230.
                    if (renderTitleAbove)
                        firstTitlePos = new PointF(firstTitlePos.X, firstTitlePos.Y - secondTitleSize.Height);
                    secondTitlePos = new PointF(Position.X,
                                                renderTitleAbove
                                                    ? (Position.Y - hudSize.Height*0.5f - secondTitleSize.Height*0.5f)
                                                    : (Position.Y + hudSize.Height*0.5f + firstTitleSize.Height +
                                                       secondTitleSize.Height*0.5f));
                }
                // determine compound title's position and size
                PointF compoundTitlePos = secondTitlePos.IsEmpty
                                              ? firstTitlePos
                                              : new PointF((firstTitlePos.X + secondTitlePos.X) * 0.5f, (firstTitlePos.Y + secondTitlePos.Y) * 0.5f);
                // The shared background spans the wider title and both heights, centred at the
                // midpoint of the two title centres.
                SizeF compoundTitleSize = new SizeF(Math.Max(firstTitleSize.Width, secondTitleSize.Width),
                                                    firstTitleSize.Height + secondTitleSize.Height);
                // render compound title background
                RenderService.RenderOrthoQuad(compoundTitlePos, compoundTitleSize, BackgroundColor);
                RenderService.RenderCenteredHudText(FontType, TitleFirst, firstTitlePos, TitleColor, firstTitleSize);
                if (!secondTitleSize.IsEmpty)
                    RenderService.RenderCenteredHudText(FontType, TitleSecond, secondTitlePos, TitleColor, secondTitleSize);
            }
            else
            {
                // compute total string length
                string titleStr = TitleFirst;
                // Without stacking, both titles are joined with a space into one line.
                if (!string.IsNullOrEmpty(TitleSecond))
                    titleStr += " " + TitleSecond;
                // compute title's size and position to render
                var titleStrSize = RenderService.GetTextSize(FontType, titleStr);
                var titleStrPos = new PointF(Position.X,
                                             renderTitleAbove
                                                 ? (Position.Y - hudSize.Height*0.5f - titleStrSize.Height*0.5f)
                                                 : (Position.Y + hudSize.Height*0.5f + titleStrSize.Height*0.5f));
                // render compound title background
                RenderService.RenderOrthoQuad(titleStrPos, titleStrSize, BackgroundColor);
                // render compound title
                RenderService.RenderCenteredHudText(FontType, titleStr, titleStrPos, TitleColor, titleStrSize);
            }
        }

        private void RemoveColorScaleTextureIfAny()
        {
            // dispose previous texture instance if necessary
            if (_colorScaleTexture != null)
            {
                // Nulling after Dispose makes repeated calls harmless and lets the
                // ColorScaleTextureId and width properties report no texture.
                _colorScaleTexture.Dispose();
                _colorScaleTexture = null;
            }
        }

        protected override void Destroy()
        {
            RemoveColorScaleTextureIfAny();
            // Shader disposal is queued on the rendering-context thread, where the subclass also
            // compiles it.
            UserInteractive.RunOnRCThread(() => _shader.Dispose());
        }

        #endregion
    }
}
