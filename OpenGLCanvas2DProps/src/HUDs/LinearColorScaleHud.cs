/*
 * Draws a color scale bar as a screen overlay, with value labels, a title and, when ControlEnabled
 * is set, two draggable markers that edit the displayed min and max. Each DoRender pass first
 * picks MinValue/MaxValue from RangeType. It then sizes the padding from label text widths,
 * chooses a label spacing that fits the canvas, and draws the shaded quad, the labels and the
 * markers. The mouse handlers share _hitComponent, _lastPoint and _minMaxModified across down,
 * move, up and click. Dragging a marker edits a bound and raises ScaleChanged, dragging elsewhere
 * moves the overlay, clicking a marker toggles the global and local ranges, and a right click
 * flips the orientation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenGLCanvas2DLib;
using OpenGLCanvasBase;
using OpenGLCanvas2DProps.Components;

namespace OpenGLCanvas2DProps.HUDs
{
    public sealed class LinearColorScaleHud : ColorScaleHudBase
    {
        public const AnchorStyles DefaultAnchor = AnchorStyles.Bottom;
        public const float DefaultScaleThickness = 20;
        /// <summary>
        /// Added below MinValue and above MaxValue for both the vertex values and the shader's
        /// range uniforms. Even when MinValue equals MaxValue, the shader's (maxValue - minValue)
        /// divisor stays 0.0002 instead of zero.
        /// </summary>
        public const float MinMaxOffset = 0.0001f;
        public static readonly Color DefaultCorrectMinMaxColor = Color.LimeGreen;
        public static readonly Color DefaultIncorrectMinMaxColor = Color.Red;
        /// <summary>
        /// Both markers are moved to the ends of the bar on every render by PositionControlMarkers
        /// and are hit-tested by GetHitComponentIfAny.
        /// </summary>
        readonly SimpleMarker _minControlMarker = new SimpleMarker();
        readonly SimpleMarker _maxControlMarker = new SimpleMarker();
        /// <summary>
        /// The marker grabbed at mouse down, or null when the whole HUD is grabbed or nothing is.
        /// It is cleared on mouse up.
        /// </summary>
        GLComponentBase _hitComponent;
        /// <summary>
        /// The last mouse location a drag acted on. Each drag step is measured from it and then it
        /// is moved forward.
        /// </summary>
        PointF _lastPoint;
        /// <summary>
        /// Set once a marker drag has changed a bound. OnMouseClick checks it so that it does not
        /// toggle the range type, and OnMouseUp clears it.
        /// </summary>
        bool _minMaxModified;
        /// <summary>
        /// The padding on each side between the HUD edge and the colored bar. AbsoluteSize adds it
        /// twice per axis, and the bar vertices subtract it from each edge.
        /// </summary>
        SizeF _backgroundSize;
        /// <summary>
        /// How far the bar is pushed off center in vertical layout so that labels fit on one side.
        /// It is 0 in horizontal layout.
        /// </summary>
        float _horizontalCenterOffset;
        /// <summary>
        /// The number of color cells between consecutive labels, chosen by UpdateLabelStep. It may
        /// be fractional.
        /// </summary>
        float _labelStep;

        public LinearColorScaleHud(IUserInteractive userInteraction, bool autoRefresh)
            : base(userInteraction, autoRefresh)
        {
            // run on RC thread to avoid cross-thread texture sharing
            UserInteractive.RunOnRCThread(() =>
            {
                // The vertex value is interpolated across the quad. The fragment stage normalizes
                // it to 0..1 with minValue/maxValue, then scales it by (n-2)/n and shifts it by
                // 1/n so that lookups stay clear of the texture's end texels. Example: numColors
                // 10 gives value*0.8+0.1, so 0 samples at 0.1 and 1 samples at 0.9. This class
                // sets neither circularMapping nor readValuesFromFloatArray.
                _shader.RecompileShader(@"#version 110
            #define M_PI 3.1415926535897932384626433832795
            // attribute variables
            attribute float valueAttrib;
            // varying variables
            varying float valueVar;
            varying vec2 valueVec;
            varying vec2 texcoord;
            // uniform variables
            uniform float minValue;
            uniform float maxValue;
            uniform bool circularMapping;
            // main function
            void main()
            {
                if (circularMapping)
                { // forward float values as vectors
                    float valueRadians = (((valueAttrib - minValue) / (maxValue - minValue)) * 2.0 - 1.0) * M_PI;
                    valueVec = vec2(cos(valueRadians), sin(valueRadians));
                }
                else
                { // forward float values as they are
                    valueVar = valueAttrib;
                }
                // forward texture coordinates and write vertex position
                texcoord = gl_MultiTexCoord0.st;
                gl_Position = ftransform();
            }
            ", @"#version 110
            #define M_PI 3.1415926535897932384626433832795
            // varying variables
            varying float valueVar;
            varying vec2 valueVec;
            varying vec2 texcoord;
            // uniform variables
            uniform sampler1D colorScale;
            uniform sampler2D floatArray;
            uniform int numColors;
            uniform float minValue;
            uniform float maxValue;
            uniform float transparency;
            uniform bool forceOpacity;
            uniform bool readValuesFromFloatArray;
            uniform bool circularMapping;
            // main function
            void main()
            {
                float value;
                if (circularMapping)
                { // restore float value from passed vector
                    if (length(valueVec) < 0.5)
                    { // vector too small - underflow
                        value = minValue;
                    }
                    else
                    {
                        value = clamp(((atan(valueVec.y, valueVec.x) / M_PI + 1.0) / 2.0), 0.0001, 0.9999) * (maxValue - minValue) + minValue;
                    }
                }
                else
                { // read float value from passed varying
                    value = valueVar;
                }
                if (readValuesFromFloatArray)
                { // read values from float array instead of using the ones passed as attributes
                    value = texture2D(floatArray, texcoord).r;
                }
                // normalize incoming value
                value = (value - minValue) / (maxValue - minValue);
                // compute and apply value offset and scale
                if (numColors > 0)
                { // possible division by zero ahead
                    float offset = 1.0 / float(numColors);
                    float scale = float(numColors - 2) / float(numColors);
                    value = (value * scale) + offset;
                }
                // map color to color scale
                vec4 mappedColor = texture1D(colorScale, value);
                if (forceOpacity)
                { // force opacity if needed
                    mappedColor.a = 1.0;
                }
                // apply transparency and write mapped color
                mappedColor.a = mappedColor.a * (1.0 - transparency);
                gl_FragColor = mappedColor;
            }
            ");
                // Forces the alpha from the color texture to 1, so Transparency alone decides how
                // see-through the bar is.
                _shader.SetUniformBool("forceOpacity", true);
            });
            // configure control markers
            _minControlMarker.Size = _maxControlMarker.Size = 7.5f;
            _minControlMarker.TransformInvariant = _maxControlMarker.TransformInvariant = true;
            // setup anchor and scale min/max text colors
            Anchor = DefaultAnchor;
            CorrectMinMaxColor = DefaultCorrectMinMaxColor;
            IncorrectMinMaxColor = DefaultIncorrectMinMaxColor;
            ScaleThickness = DefaultScaleThickness;
        }

        public Color CorrectMinMaxColor { get; set; }

        public Color IncorrectMinMaxColor { get; set; }

		public bool ControlEnabled { get; set; }

        public bool IsVertical { get; set; }

		public ScaleRangeType RangeType { get; set; }

		public float MinValue { get; set; }

		public float MaxValue { get; set; }

		public float LocalMin { get; set; }

		public float LocalMax { get; set; }

		public float GlobalMin { get; set; }

		public float GlobalMax { get; set; }

		public float ScaleThickness { get; set; }

        // text helpers
		string RangeTypeString => RangeType.ToString().ToLower();
		/// <summary>
		/// With RangeType Global these read "global min" and "global max". They label the markers
		/// and size the padding for them.
		/// </summary>
		string MinTypeString => RangeTypeString + " min";
		string MaxTypeString => RangeTypeString + " max";

        // states and stuff
		float HorizontalOffsetSigned => (Position.X < UserInteractive.CanvasSize.Width / 2) ? _horizontalCenterOffset : -_horizontalCenterOffset;

		/// <summary>
		/// The bar's long side is minSizeForText and its short side is ScaleThickness, each plus
		/// twice the matching _backgroundSize component. The result feeds positioning, hit testing
		/// and every render step, so it depends on _labelStep and _backgroundSize being current.
		/// </summary>
		protected override SizeF AbsoluteSize
		{
			get
			{
				// default kind of empty size
				float minTextOffset;
				float minSizeForText = 0;
				// run stuff on RC thread because GL rendering service allocates textures
				UserInteractive.RunOnRCThread(() =>
				{
					SizeF minValueTextSize = ((GLRenderingServiceBase)RenderService).GetTextSize(FontType, MinValue.ToString("F3"));
					SizeF maxValueTextSize = ((GLRenderingServiceBase)RenderService).GetTextSize(FontType, MaxValue.ToString("F3"));
					SizeF halfChar = ((GLRenderingServiceBase)RenderService).GetTextSize(FontType, "O");

					// One label slot is the wider of the two formatted bounds plus the width of an
					// "O" as spacing.
					minTextOffset = Math.Max(minValueTextSize.Width, maxValueTextSize.Width) + halfChar.Width;
					// (NumColors / _labelStep + 1) is the label count, since labels sit at steps 0
					// through NumColors. Example: 40 px labels with a 10 px "O" give 50 per slot,
					// and NumColors 10 with step 2 gives 50*6*0.5 = 150. The 0.5 suits the
					// horizontal layout, where labels alternate above and below the bar.
					minSizeForText = minTextOffset * (NumColors / _labelStep + 1) * 0.5f;
				});
                // validate if there's enough space for text and choose scale size depending on orientation
                if (!IsVertical)
                {
                    // In horizontal layout the text length runs along X and the thickness along Y.
                    // The vertical return swaps the two.
                    return new SizeF(minSizeForText + _backgroundSize.Width * 2, ScaleThickness + _backgroundSize.Height * 2);
                }
				return new SizeF(ScaleThickness + _backgroundSize.Width * 2, minSizeForText + _backgroundSize.Height * 2);
			}
		}

		/// <summary>
		/// Copies GlobalMin/GlobalMax or LocalMin/LocalMax into the displayed bounds by RangeType.
		/// Custom leaves the values set by dragging, and nothing changes while control is disabled.
		/// </summary>
		private void AdjustMinMaxValues()
		{
			// exit if min/max control is disabled
			if (!ControlEnabled)
			{
				return;
			}
			// adjust min and max values with local min/max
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
		/// Padding is half a label slot plus 4 horizontally and one character height vertically.
		/// Example: 40 px labels and a 10 px "O" give deltaX 29 and, in vertical layout, a center
		/// offset of 29 - 10 = 19.
		/// </summary>
		private void UpdateBackgroundSizeAndOffsets()
		{
			SizeF minValueTextSize = ((GLRenderingServiceBase)RenderService).GetTextSize(FontType, MinValue.ToString("F3"));
			SizeF maxValueTextSize = ((GLRenderingServiceBase)RenderService).GetTextSize(FontType, MaxValue.ToString("F3"));
			SizeF halfChar = ((GLRenderingServiceBase)RenderService).GetTextSize(FontType, "O");
			// initialize background size
			float deltaX = (Math.Max(minValueTextSize.Width, maxValueTextSize.Width) + halfChar.Width) * 0.5f + 4;
			float deltaY = halfChar.Height;
			// update horizontal offset based on orientation
			_horizontalCenterOffset = IsVertical ? deltaX - halfChar.Width : 0;
			// adjust background size with extra space for control
			if (ControlEnabled)
			{
				// The max marker text is measured to reserve room for the marker captions.
				SizeF extraTextSize = ((GLRenderingServiceBase)RenderService).GetTextSize(FontType, MaxTypeString);
				if (IsVertical)
				{
					// In vertical layout the captions sit past the bar ends, so the height grows
					// by one line plus 4.
					deltaY += extraTextSize.Height + 4;
				}
				else
				{
					// In horizontal layout the captions sit beside the bar ends, so the width is
					// at least the caption plus an "O" plus 8.
					deltaX = Math.Max(deltaX, halfChar.Width + extraTextSize.Width + 8);
				}
			}
			// update background size
			_backgroundSize = new SizeF(deltaX, deltaY);
		}

		/// <summary>
		/// Tries ever coarser spacings, NumColors / floor(NumColors/(i+1)), and keeps the first one
		/// whose size plus an Offset margin on each side fits the canvas. For NumColors 10 the
		/// tries are 1, 2, 3.33 and 5, and so on up to 10. If none fits, the last one tried stays.
		/// With NumColors 0 the loop never runs and the previous step is kept.
		/// </summary>
		private void UpdateLabelStep()
		{
			for (int i = 0; i < NumColors; ++i)
			{
				// try a smaller interval for displaying labels (but don't go smaller than fully visible ones)
				_labelStep = NumColors / (float)Math.Floor(NumColors / (i + 1f));
				// validate if text can fit in canvas
				SizeF absoluteSize = AbsoluteSize;
				Size canvasSize = UserInteractive.CanvasSize;
				if (absoluteSize.Width + 2f * Offset <= canvasSize.Width && absoluteSize.Height + 2f * Offset <= canvasSize.Height)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Draws the background, then a quad made of two triangles (0,1,2 and 1,2,3) over the
		/// corners bottom-left, top-left, bottom-right and top-right, inset by the padding. The
		/// shader maps each corner's value to a color.
		/// </summary>
		private void RenderScale()
		{
			SizeF absoluteSize = AbsoluteSize;
			SizeF halfSize = new SizeF(absoluteSize.Width / 2, absoluteSize.Height / 2);
			// render background
			RenderService.RenderOrthoQuad(Position, AbsoluteSize, BackgroundColor);
			// initialize vertices, values and indices arrays
			float[] vertices =
            {
                // bottom left
                Position.X + HorizontalOffsetSigned - halfSize.Width + _backgroundSize.Width, Position.Y - halfSize.Height + _backgroundSize.Height, 0,
                // top left
                Position.X + HorizontalOffsetSigned - halfSize.Width + _backgroundSize.Width, Position.Y + halfSize.Height - _backgroundSize.Height, 0,
                // bottom right
                Position.X + HorizontalOffsetSigned + halfSize.Width - _backgroundSize.Width, Position.Y - halfSize.Height + _backgroundSize.Height, 0,
                // top right
                Position.X + HorizontalOffsetSigned + halfSize.Width - _backgroundSize.Width, Position.Y + halfSize.Height - _backgroundSize.Height, 0
            };
			// Horizontally, the left corners get the minimum and the right corners the maximum.
			// Vertically, the corners at larger Y get the minimum, matching where
			// RenderScaleLabels writes MinValue.
			float minVertexValue = MinValue - MinMaxOffset;
			float maxVertexValue = MaxValue + MinMaxOffset;
			float[] values =
            {
                (IsVertical) ? maxVertexValue : minVertexValue,
                minVertexValue,
                maxVertexValue,
                (IsVertical) ? minVertexValue : maxVertexValue
            };
			uint[] indices =
			{
				0, 1, 2,
				1, 2, 3
			};
			// activate shader and set uniforms
			_shader.ActivateShader();
			// The color texture width is passed as numColors so that the shader's end-texel inset
			// matches the texture.
			_shader.SetUniformInt("numColors", ColorScaleTextureWidth);
			_shader.SetUniformFloat("transparency", Transparency);
			_shader.SetUniformFloat("minValue", MinValue - MinMaxOffset);
			_shader.SetUniformFloat("maxValue", MaxValue + MinMaxOffset);
			_shader.SetUniformSampler1D("colorScale", ColorScaleTextureId, 1);
			// activate shader and perform rendering of colored quad
			RenderService.RenderValuedTriangles(vertices, values, indices, _shader.GetAttributeLocation("valueAttrib"));
			// deactivate shader
			_shader.DeactivateShader();
		}

		/// <summary>
		/// Labels fall at steps 0, _labelStep, ... up to NumColors. Each step is rounded to a whole
		/// color cell, and its value is interpolated between MinValue and MaxValue. Example:
		/// NumColors 10, step 3.33, range 0..100: cells 3 and 7 are labeled 30.000 and 70.000.
		/// </summary>
		private void RenderScaleLabels()
		{
			SizeF absoluteSize = AbsoluteSize;
			SizeF scaleSize = new SizeF(absoluteSize.Width - _backgroundSize.Width * 2, absoluteSize.Height - _backgroundSize.Height * 2);
			SizeF scaleHalfSize = new SizeF(scaleSize.Width / 2, scaleSize.Height / 2);
			float stepX, noOffsetMiddle, stepRelativeOffset;

            bool hasToFlip;
            PointF loc;
            if (IsVertical)
			{
				// initialize displacement steps and no offset values
				stepX = scaleSize.Height / NumColors;
                loc = Position;
				noOffsetMiddle = loc.Y + scaleHalfSize.Height - 2;
                loc = Position;
                float noOffsetLeft = loc.X + HorizontalOffsetSigned - scaleHalfSize.Width - 4;
                loc = Position;
                float noOffsetRight = loc.X + HorizontalOffsetSigned + scaleHalfSize.Width + 4;
				// determine max step (for mirroring of labels if needed)
				hasToFlip = HorizontalOffsetSigned > 0;
				// render numbers
				for (float step = 0; step <= NumColors; step += _labelStep)
				{
					float stepOffset = (float)Math.Round(step) * stepX;
					stepRelativeOffset = stepOffset / scaleSize.Height;
					float value = MinValue * (1 - stepRelativeOffset) + MaxValue * stepRelativeOffset;
					SizeF sizeText = ((GLRenderingServiceBase)RenderService).GetTextSize(FontType, value.ToString("F3"));
					// The label is centered half its width beyond an edge that already sits 4 px
					// outside the bar, so it never overlaps the colors.
					PointF position = new PointF((hasToFlip) ? noOffsetLeft - sizeText.Width * 0.5f : noOffsetRight + sizeText.Width * 0.5f, noOffsetMiddle - stepOffset);
					RenderService.RenderCenteredHudText(FontType, value.ToString("F3"), position, LabelColor, sizeText);
				}
			}
			else
			{
				// initialize displacement steps and no offset values
				stepX = scaleSize.Width / NumColors;
                loc = Position;
				float noOffsetTop = loc.Y - scaleHalfSize.Height - _backgroundSize.Height * 0.5f - 2;
                loc = Position;
				float noOffsetBottom = loc.Y + scaleHalfSize.Height + _backgroundSize.Height * 0.5f - 2;
				// Horizontal labels alternate, starting at noOffsetBottom and then noOffsetTop, so
				// neighbors do not collide. This is why AbsoluteSize can budget half a slot per
				// label.
				hasToFlip = true;
                // determine max step (for mirroring of labels if needed)
                // note - no need to mirror 
                loc = Position;
				// The X of the bar's left end, where step 0 and MinValue sit.
				noOffsetMiddle = loc.X + HorizontalOffsetSigned - scaleHalfSize.Width;

                // render numbers
                for (float step = 0; step <= NumColors; step += _labelStep)
				{
					float stepOffset = (float)Math.Round(step) * stepX;
					stepRelativeOffset = stepOffset / scaleSize.Width;
					float value = MinValue * (1 - stepRelativeOffset) + MaxValue * stepRelativeOffset;
					PointF position = new PointF(noOffsetMiddle + stepOffset, (hasToFlip) ? noOffsetBottom : noOffsetTop);
					SizeF sizeText = ((GLRenderingServiceBase)RenderService).GetTextSize(FontType, value.ToString("F3"));
					RenderService.RenderCenteredHudText(FontType, value.ToString("F3"), position, LabelColor, sizeText);
					hasToFlip = !hasToFlip;
				}
			}
		}

		/// <summary>
		/// Places each marker half a character beyond the bar end that shows its bound: min at the
		/// left or larger-Y end, max at the right or smaller-Y end.
		/// </summary>
		private void PositionControlMarkers()
		{
			SizeF absoluteSize = AbsoluteSize;
			float halfCharHeight = ((GLRenderingServiceBase)RenderService).GetTextSize(FontType, "O").Height;
			// reposition markers on scale
			_minControlMarker.Position = IsVertical ?
				new PointF(Position.X + HorizontalOffsetSigned, Position.Y + absoluteSize.Height * 0.5f - _backgroundSize.Height + halfCharHeight * 0.5f)
				: new PointF(Position.X + HorizontalOffsetSigned - absoluteSize.Width * 0.5f + _backgroundSize.Width - halfCharHeight * 0.5f, Position.Y);
			_maxControlMarker.Position = IsVertical ?
				new PointF(Position.X + HorizontalOffsetSigned, Position.Y - absoluteSize.Height * 0.5f + _backgroundSize.Height - halfCharHeight * 0.5f)
				: new PointF(Position.X + HorizontalOffsetSigned + absoluteSize.Width * 0.5f - _backgroundSize.Width + halfCharHeight * 0.5f, Position.Y);
		}

		/// <summary>
		/// A marker shows CorrectMinMaxColor only when its bound equals the local bound, which is
		/// effectively an exact comparison for float differences.
		/// </summary>
		private void RenderControlMarkers()
		{
			// setup marker colors
			_minControlMarker.MarkerColor = (Math.Abs(MinValue - LocalMin) < Double.Epsilon) ? CorrectMinMaxColor : IncorrectMinMaxColor;
			_maxControlMarker.MarkerColor = (Math.Abs(MaxValue - LocalMax) < Double.Epsilon) ? CorrectMinMaxColor : IncorrectMinMaxColor;
			// render control markers
			_minControlMarker.Render(UserInteractive.RenderingSettings, RenderService);
			_maxControlMarker.Render(UserInteractive.RenderingSettings, RenderService);
		}

		/// <summary>
		/// Writes the range-type captions inside the padding at the two ends of the HUD, the min
		/// caption at the same end as the min marker.
		/// </summary>
		private void RenderControlMarkerLabels()
		{
			SizeF absoluteSize = AbsoluteSize;
			string minText = MinTypeString;
			string maxText = MaxTypeString;
			// render min label
			if (!String.IsNullOrEmpty(minText))
			{
				SizeF sizeText = ((GLRenderingServiceBase)RenderService).GetTextSize(FontType, minText);
				PointF position = IsVertical ? 
					new PointF(Position.X, Position.Y + absoluteSize.Height * 0.5f - sizeText.Height * 0.5f - 2)
					: new PointF(Position.X - absoluteSize.Width * 0.5f + sizeText.Width * 0.5f + 4, Position.Y - 2);
				RenderService.RenderCenteredHudText(FontType, minText, position, LabelColor, sizeText);
			}
			// render max label
			if (!String.IsNullOrEmpty(maxText))
			{
				SizeF sizeText = ((GLRenderingServiceBase)RenderService).GetTextSize(FontType, maxText);
				PointF position = IsVertical ?
					new PointF(Position.X, Position.Y - absoluteSize.Height * 0.5f + sizeText.Height * 0.5f)
					: new PointF(Position.X + absoluteSize.Width * 0.5f - sizeText.Width * 0.5f - 4, Position.Y - 2);
				RenderService.RenderCenteredHudText(FontType, maxText, position, LabelColor, sizeText);
			}
		}

		/// <summary>
		/// The order matters. The bounds decide the label widths, which decide the padding. Padding
		/// and label step decide AbsoluteSize, which UpdatePosition and every render call read.
		/// Nothing is drawn until a color texture exists.
		/// </summary>
		protected override void DoRender()
		{
			// validate if anything has to be rendered
			if (ColorScaleTexture == null)
			{
				return;
			}
			// update translation, min and max values and the background size
			AdjustMinMaxValues();
			UpdateBackgroundSizeAndOffsets();
			UpdateLabelStep();
			UpdatePosition();
			// render the scale and scale labels
			RenderScale();
			RenderScaleLabels();
			// render centered scale title
			RenderTitles(IsVertical);
			// render control if enabled
			if (ControlEnabled)
			{
				PositionControlMarkers();
				RenderControlMarkers();
				RenderControlMarkerLabels();
			}
		}

		/// <summary>
		/// Markers are tested before the HUD body. A hit on either takes both locks, so other items
		/// ignore the drag, and a grabbed marker is highlighted.
		/// </summary>
		protected override void OnMouseDown(object sender, CanvasMouseEventArgs e)
		{
			// exit if other item is selected
			if (UserInteractive.MovementLock != null)
			{
				return;
			}
			// capture click on left button
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			// check hit test for any marker components or the actual HUD
			_hitComponent = GetHitComponentIfAny(e.Location);
			if (_hitComponent != null || HitTest(e.Location))
			{
				// capture the grab location
				_lastPoint = e.Location;
				// set this object to be selected
				UserInteractive.MovementLock = this;
				UserInteractive.SelectionLock = this;
				// capture grabbed components and highlight them
				if (_hitComponent is MarkerComponent)
				{
					((MarkerComponent)_hitComponent).Grabbed = true;
					UserInteractive.RefreshWindow();
				}
			}
		}

		protected override void OnMouseMove(object sender, CanvasMouseEventArgs e)
		{
			// exit if another thing is selected
			if (UserInteractive.MovementLock != null && UserInteractive.MovementLock != this)
			{
				return;
			}
			// check if the mouse hover any markers or the HUD itself
            var hitComponent = _hitComponent ?? GetHitComponentIfAny(e.Location);
			// A non-null _hitComponent means a marker drag is in progress. The cursor then points
			// toward the mouse along the bar's axis.
			if (_hitComponent != null)
			{
				// Both markers are SimpleMarker instances, so this cast holds for any component
				// GetHitComponentIfAny returns.
				PointF position = ((SimpleMarker)_hitComponent).Position;
				if (IsVertical)
				{
					if (e.Y < position.Y)
					{
						SetCursor(Cursors.PanNorth);
					}
					else if (e.Y > position.Y)
					{
						SetCursor(Cursors.PanSouth);
					}
					else
					{
						SetCursor(Cursors.NoMoveVert);
					}
				}
				else
				{
					if (e.X < position.X)
					{
						SetCursor(Cursors.PanWest);
					}
					else if (e.X > position.X)
					{
						SetCursor(Cursors.PanEast);
					}
					else
					{
						SetCursor(Cursors.NoMoveHoriz);
					}
				}
			}
			else if (hitComponent != null)
			{
				// update mouse cursor with configured orientation
				SetCursor(IsVertical ? Cursors.NoMoveVert : Cursors.NoMoveHoriz);
			}
			else if (UserInteractive.MovementLock == this || HitTest(e.Location))
			{
				SetCursor(Cursors.Hand);
			}
			// handle interactive movement
			if (UserInteractive.MovementLock == this)
			{
				// clamp coordinates to window (keeps the location inside the frame)
				if (_hitComponent != null)
				{
					// threshold movement
					if (IsVertical ? Math.Abs(_lastPoint.Y - e.Y) < Double.Epsilon : Math.Abs(_lastPoint.X - e.X) < Double.Epsilon)
					{
						return;
					}
					// get min max range
					RangeType = ScaleRangeType.Custom;
					// The 0.1 floor lets a collapsed range still move when dragged.
					var valRange = Math.Max(MaxValue - MinValue, 0.1f);
					// get relative offset based on change in incorrect min/max
					var relativeChange = (float)Math.Pow(1.01f, 
                        IsVertical ? _lastPoint.Y - e.Y : e.X - _lastPoint.X) - 1;
					// update values
					if (hitComponent == _minControlMarker)
					{
                        // update min value
                        MinValue += relativeChange * valRange;
                        // The min is kept at or below the max, then truncated toward zero at three
                        // decimals. For example, 1.23456 becomes 1.234 and -1.23456 becomes
                        // -1.234.
                        MinValue = Math.Min(MinValue, MaxValue);
                        // round value down
                        MinValue = (float)Math.Floor(Math.Abs(MinValue) * 1000) * 0.001f * Math.Sign(MinValue);
					}
					else
					{
                        // update max value
                        MaxValue += relativeChange * valRange;
                        // The max is kept at or above the min, then its magnitude is rounded up at
                        // three decimals. For example, 1.2341 becomes 1.235 and -1.2341 becomes
                        // -1.235.
                        MaxValue = Math.Max(MinValue, MaxValue);
                        // round value up
                        MaxValue = (float)Math.Ceiling(Math.Abs(MaxValue) * 1000) * 0.001f * Math.Sign(MaxValue);
					}
					// update captured values
					_lastPoint = e.Location;
					// Marks the gesture as an edit so that the click ending it does not toggle the
					// range.
					_minMaxModified = true;
					// signal scale changed
					OnScaleChanged();
					// refresh window
					AutoRefreshWindow();
				}
				else
				{
                    // clamp location within bounds
                    PointF clampedLocation = ClampPointCoordsToWindow(e.Location, Offset);
					// threshold movement
					if (Math.Abs(_lastPoint.X - clampedLocation.X) < Double.Epsilon && Math.Abs(_lastPoint.Y - clampedLocation.Y) < Double.Epsilon)
					{
						// Clamping keeps the HUD inside the window, and a drag that clamps to the
						// same point does nothing.
						return;
					}
					// move position by amount specified (inverting sign because screen orientation)
                    Position -= new SizeF(_lastPoint.X - clampedLocation.X, _lastPoint.Y - clampedLocation.Y);
                    // compute relative offset and set the new one
                    _lastPoint = clampedLocation;
					// update anchor settings because of mouse movement
					OffsetPositionAndUpdateAnchorSettings();
					// refresh window
					UserInteractive.RefreshWindow();
				}
			}
		}

		/// <summary>
		/// Frees any lock this HUD holds. The selection lock is freed even when no drag took place.
		/// </summary>
		protected override void OnMouseUp(object sender, CanvasMouseEventArgs e)
		{
			// exit if other thing is selected
			if (UserInteractive.SelectionLock == this)
			{
				UserInteractive.SelectionLock = null;
			}
			if (UserInteractive.MovementLock == this)
			{
				UserInteractive.MovementLock = null;
				// unselect and remove grabbed white backgrounds from marker, if exists
				if (_hitComponent is MarkerComponent)
				{
					((MarkerComponent) _hitComponent).Grabbed = false;
					UserInteractive.RefreshWindow();
				}
				// make sure to release the grabbed component
				_hitComponent = null;
				_minMaxModified = false;
			}
		}

		/// <summary>
		/// A marker click that was not a drag toggles between the global and local ranges. A right
		/// click on the HUD flips its orientation and mirrors its anchors.
		/// </summary>
		protected override void OnMouseClick(object sender, CanvasMouseEventArgs e)
		{
			// filter unneeded events
			if (UserInteractive.SelectionLock != null && UserInteractive.SelectionLock != this)
			{
				return;
			}
			if ((_hitComponent ?? GetHitComponentIfAny(e.Location)) != null && !_minMaxModified)
			{
				// reset min and max values
				UserInteractive.SelectionLock = this;
				// Custom is not Global, so it also becomes Global here.
				RangeType = (RangeType == ScaleRangeType.Global) ? ScaleRangeType.Local : ScaleRangeType.Global;
                AdjustMinMaxValues();
                OnScaleChanged();
                AutoRefreshWindow();
                return;
			}
			if (e.Button == MouseButtons.Right)
			{
				if (UserInteractive.SelectionLock == this || HitTest(e.Location))
				{
					// select this component
					UserInteractive.SelectionLock = this;
					// swap anchor settings to reposition the scale
					if (Anchor.HasFlag(AnchorStyles.Left) != Anchor.HasFlag(AnchorStyles.Top))
					{
						// This path runs only when exactly one of Left and Top is set, and the XOR
						// swaps that one for the other. Example: a vertical bar anchored Left
						// without Bottom becomes anchored Top.
						if (Anchor.HasFlag(AnchorStyles.Left) 
                            && !Anchor.HasFlag(AnchorStyles.Bottom) && IsVertical
                            || Anchor.HasFlag(AnchorStyles.Top) 
                            && !Anchor.HasFlag(AnchorStyles.Right) && !IsVertical)
						{
							Anchor ^= (AnchorStyles.Top | AnchorStyles.Left);
						}
					}
					if (Anchor.HasFlag(AnchorStyles.Right) != Anchor.HasFlag(AnchorStyles.Bottom))
					{
						if (Anchor.HasFlag(AnchorStyles.Right)
                            && !Anchor.HasFlag(AnchorStyles.Top) && IsVertical
                            || Anchor.HasFlag(AnchorStyles.Bottom)
                            && !Anchor.HasFlag(AnchorStyles.Left) && !IsVertical)
						{
							// Right and Bottom are swapped the same way. Example: the default
							// Bottom anchor on a horizontal bar becomes Right just before the bar
							// turns vertical.
							Anchor ^= (AnchorStyles.Bottom | AnchorStyles.Right);
						}
					}
					// swap orientation of scale data in response to mouse click
					IsVertical = !IsVertical;
					// update positions
					UpdatePosition();
					OffsetPositionAndUpdateAnchorSettings();
					// refresh window
					UserInteractive.RefreshWindow();
				}
			}
		}

		/// <summary>
		/// Returns null while control is disabled. The min marker is tested first, so where the
		/// markers overlap the min marker wins.
		/// </summary>
		private GLComponentBase GetHitComponentIfAny(PointF location)
		{
			if (!ControlEnabled)
			{
				return null;
			}
			if (_minControlMarker.HitTest(location))
			{
				return _minControlMarker;
			}
			if (_maxControlMarker.HitTest(location))
			{
				return _maxControlMarker;
			}
			return null;
		}

		/// <summary>
		/// Performs a manual hit test to bypass component system
		/// </summary>
		private bool HitTest(PointF location)
		{
			// Tests an inclusive rectangle of AbsoluteSize centered on Position, which is the
			// whole background including padding.
			SizeF absoluteSize = AbsoluteSize;
			SizeF halfSize = new SizeF(absoluteSize.Width / 2, absoluteSize.Height / 2);
			float left = Position.X - halfSize.Width;
			float right = Position.X + halfSize.Width;
			float bottom = Position.Y - halfSize.Height;
			float top = Position.Y + halfSize.Height;
			// validate coordinate with absolute size
			return location.X >= left && location.X <= right 
				&& location.Y >= bottom && location.Y <= top;
		}

        public event EventHandler<ScaleChangedEventArgs> ScaleChanged;
        private void OnScaleChanged()
        {
            // Raised after a marker drag and after a marker click toggles the range. It carries
            // the new range type and bounds.
            ScaleChanged?.Invoke(this, new ScaleChangedEventArgs(RangeType, MinValue, MaxValue));
        }
	}
}
