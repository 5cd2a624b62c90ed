/*
 * Draws valued polygons colored by a GLSL shader that maps each value onto a 1D color-scale
 * texture. It also lets the user drag whole polygons when GrabInteriors is set. The shader is
 * compiled on the render-context thread in the constructor and disposed there by Destroy. DoRender
 * sets the shared uniforms once and then renders each polygon with the active shader. During a
 * left-button drag, each mouse move shifts all nodes of the grabbed polygon by the cursor
 * increment and raises PolygonMovedOrSelected with its list index. Without a drag, a mouse move
 * updates each polygon's auto-selected node near the cursor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using OpenGLCanvas2DLib;
using OpenGLCanvas2DProps.Components;
using OpenGLCanvasBase;
using Vector = System.Windows.Vector;
using Math = System.Math;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace OpenGLCanvas2DProps.Overlays {
	public sealed class MappedAreaOverlay : GLSceneOverlayBase {
		#region Lists
		private readonly List<ValuedPolygon> _valuedPolygons = new List<ValuedPolygon>();
		public IList<ValuedPolygon> ValuedPolygons {
			get { return _valuedPolygons; }
		}
		#endregion

		#region Runtime state
		/// <summary>
		/// The grabbed polygon is null when no drag is active. _lastPoint is the cursor position at
		/// the previous event, so each move applies only the increment.
		/// </summary>
		private PolygonComponent _hitPolygon;
		private PointF _lastPoint;
		#endregion

		#region Colors
		/// <summary>
		/// The setter disposes the reference held so far and stores value.Copy() rather than value
		/// itself. Destroy disposes the held reference.
		/// </summary>
		private CountedRef<ManagedTexture> _colorScaleTexture;
		public bool GrabInteriors { get; set; }
		public CountedRef<ManagedTexture> ColorScaleTexture {
			get { return _colorScaleTexture; }
			set {
				// Assigning null just drops the held texture and leaves the field null.
				RemoveColorScaleTextureIfAny();
				if(value != null)
					_colorScaleTexture = value.Copy();
				AutoRefreshWindow();
			}
		}
		/// <summary>
		/// Yields 0 when no color scale is set.
		/// </summary>
		private uint ColorScaleTextureId {
			get { return ColorScaleTexture == null ? 0 : ColorScaleTexture.Value.Identifier; }
		}
		/// <summary>
		/// Passed to the shader as numColors; it is 0 when no texture is set.
		/// </summary>
		private int ColorScaleTextureWidth {
			get { return ColorScaleTexture == null ? 0 : ColorScaleTexture.Value.Width; }
		}
		private void RemoveColorScaleTextureIfAny() {
			if(_colorScaleTexture != null) {
				_colorScaleTexture.Dispose();
				_colorScaleTexture = null;
			}
		}
		#endregion

		#region Resources
		private readonly ManagedShader _shader = new ManagedShader();
		#endregion

		#region Constructor
		public MappedAreaOverlay(IUserInteractive userInteraction, bool autoRefresh) : base(userInteraction, autoRefresh) {
			// OpenGL calls need the render context current, so compilation is queued onto the
			// render-context thread.
			UserInteractive.RunOnRCThread(() => {
				// With circularMapping, the vertex shader maps a value to an angle: t = (v −
				// min)/(max − min) becomes (2t − 1)π. It passes the angle on as a unit vector, so
				// interpolation runs around the circle. The fragment shader restores t with atan,
				// e.g. t = 0.25 → −π/2 → (0, −1) → (−0.5 + 1)/2 = 0.25. An interpolated vector
				// shorter than 0.5 falls back to minValue. For n colors, t is squeezed to
				// t·(n−2)/n + 1/n; with n = 10, 0 → 0.1 and 1 → 0.9.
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
            ",
				@"#version 110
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
				return;
			});
		}
		#endregion

		#region Rendering
		protected override void DoRender() {
			_shader.ActivateShader();
			// Values come from the per-vertex attribute rather than the float-array texture, and
			// alpha comes from the color scale.
			_shader.SetUniformBool("forceOpacity", false);
			_shader.SetUniformBool("readValuesFromFloatArray", false);
			_shader.SetUniformInt("numColors", ColorScaleTextureWidth);
			_shader.SetUniformFloat("transparency", Transparency);
			_shader.SetUniformSampler1D("colorScale", ColorScaleTextureId, 1);
			foreach(ValuedPolygon i in _valuedPolygons)
				i.Render(UserInteractive.RenderingSettings, RenderService, _shader);
			_shader.DeactivateShader();
		}
		#endregion

		#region User input
		protected override void OnMouseDown(object sender, CanvasMouseEventArgs e) {
			if(UserInteractive.MovementLock != null)
				return;
			if(e.Button != MouseButtons.Left)
				return;
			// Interiors can be grabbed only when GrabInteriors is set and no drag is already
			// running.
			if(GrabInteriors && _hitPolygon == null) {
				_hitPolygon = GetHitPolygonIfAny(e.Location);
				if(_hitPolygon != null) {
					_lastPoint = e.Location;
					UserInteractive.MovementLock = this;
					UserInteractive.SelectionLock = this;
				}
			}
		}
		protected override void OnMouseMove(object sender, CanvasMouseEventArgs e) {
			if(UserInteractive.MovementLock != null && UserInteractive.MovementLock != this)
				return;
			// The SizeAll cursor signals that a polygon can be dragged, or is being dragged.
			if((_hitPolygon ?? GetHitPolygonIfAny(e.Location)) != null && GrabInteriors)
				SetCursor(Cursors.SizeAll);
			if(_hitPolygon != null) {
				// Because the delta is last − current and is subtracted, nodes move by current −
				// last. From (10,10) to (13,8), dx = −3 and dy = 2, so every node moves +3 in x
				// and −2 in y.
				float dx = _lastPoint.X - e.X;
				float dy = _lastPoint.Y - e.Y;
				foreach(NodeMarker i in _hitPolygon.Nodes)
					i.Position = new PointF(i.Position.X - dx, i.Position.Y - dy);
				#region Last point copy
				_lastPoint = e.Location;
				// The grabbed polygon came from _valuedPolygons, so the cast holds; its index is
				// looked up again on every move.
				OnPolygonMovedOrSelected(e, ValuedPolygons.IndexOf((ValuedPolygon)_hitPolygon));
				AutoRefreshWindow();
				#endregion
				// While dragging, the auto node selection below is skipped.
				return;
			}
			bool mustRefresh = false;
			foreach(ValuedPolygon i in _valuedPolygons) {
				if(!i.AutoNodeSelectionEnabled || i.Nodes.Count == 0)
					continue;
				// Searches for the node nearest the cursor within five times the first node's
				// ActualSize.
				int id = CanvasUtils.ClosestPolygonNodeToPoint(
					e.Location,
					i.Nodes.Select(item => item.Position).ToArray(),
					i.Nodes.First().ActualSize * 5f
				);
				// An index above zero that points at a node that isn't valid is reset to -1.
				if(id > 0 && !i.Nodes[id].IsValid)
					id = -1;
				// The window is refreshed once, and only if any polygon's selection changed.
				if(i.AutoSelectedNodeId != id)
					mustRefresh = true;
				i.AutoSelectedNodeId = id;
			}
			if(mustRefresh)
				UserInteractive.RefreshWindow();
		}
		protected override void OnMouseUp(object sender, CanvasMouseEventArgs e) {
			if(UserInteractive.SelectionLock == this)
				UserInteractive.SelectionLock = null;
			if(_hitPolygon != null) {
				UserInteractive.MovementLock = null;
				_hitPolygon = null;
			}
		}
		protected override void OnMouseClick(object sender, CanvasMouseEventArgs e) {
			if(UserInteractive.SelectionLock != null && UserInteractive.SelectionLock != this)
				return;
			PolygonComponent pc = _hitPolygon ?? GetHitPolygonIfAny(e.Location);
			if(pc != null) {
				UserInteractive.SelectionLock = this;
				OnPolygonMovedOrSelected(e, ValuedPolygons.IndexOf((ValuedPolygon)pc));
			}
		}
		#endregion

		#region Data manipulation
		/// <summary>
		/// The last polygon in the list counts as topmost, so it wins where polygons overlap.
		/// </summary>
		private PolygonComponent GetHitPolygonIfAny(PointF location) {
			// clicking on a more recent polygon means that we want clicking and grabbing on the one that's on top of the heap
			for(int i = _valuedPolygons.Count - 1; i >= 0; --i)
				if(_valuedPolygons[i].HitTest(location))
					return _valuedPolygons[i];
			return null;
		}
		#endregion

		#region Destructor
		/// <summary>
		/// The texture reference is released on the calling thread, and the shader on the
		/// render-context thread.
		/// </summary>
		protected override void Destroy() {
			RemoveColorScaleTextureIfAny();
			UserInteractive.RunOnRCThread(() => {
				_shader.Dispose();
				return;
			});
		}
		#endregion

		#region Events
		public event EventHandler<PolygonChangedOrSelectedEventArgs> PolygonMovedOrSelected;
		/// <summary>
		/// Used both for every drag step and for a click; polygonId is the index into
		/// ValuedPolygons.
		/// </summary>
		private void OnPolygonMovedOrSelected(
			CanvasMouseEventArgs cmea,
			int polygonId
	) {
			if(PolygonMovedOrSelected != null)
				PolygonMovedOrSelected(this, new PolygonChangedOrSelectedEventArgs(
					TransformOutgoingMouseCoords(cmea),
					polygonId
			));
		}
		#endregion
	}

}
