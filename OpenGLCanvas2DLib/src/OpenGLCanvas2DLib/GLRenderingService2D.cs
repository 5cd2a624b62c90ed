/*
 * Draws 2D primitives (points, lines, arrows, crosses, quads, polygons, text and triangle meshes)
 * by packing coordinates into flat float arrays and handing them to the inherited VBO and EBO
 * buffers, mixed with direct fixed-function calls from GL2. Every generated vertex gets the depth
 * from ZIndex, which combines the current layer and overlay. Every colour's alpha is scaled down
 * by Transparency. Several methods use a two-pass stencil technique: the shape is first written
 * only into the stencil buffer, then a covering quad is drawn where the stencil is set, which
 * clears it again. The shared VBO is reallocated and reloaded on each draw, so each call replaces
 * the previous buffer contents.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.ExceptionServices;
using OpenGLCanvasBase;

using static OpenGLCanvas2DLib.GL2;

namespace OpenGLCanvas2DLib
{
	public sealed partial class GLRenderingService2D : GLRenderingServiceBase
	{
		/// <summary>
		/// Whole-number depth offset set by SetCurrentOverlay; each overlay step adds 1 to ZIndex.
		/// </summary>
		private float m_overlayZIndex;
		/// <summary>
		/// Fractional depth set by SetCurrentLayer: the layer's numeric value divided by 11.
		/// </summary>
		private float m_layerZIndex;
		/// <summary>
		/// Fraction of opacity removed from every colour. Alpha is multiplied by (1 -
		/// m_transparency), so 0 leaves colours unchanged and 0.25 turns alpha 255 into 0.75.
		/// </summary>
		private float m_transparency;

		/// <summary>
		/// Depth written as the z of every generated vertex. Example: overlay 2 and a layer whose
		/// value is 3 give 2 + 3/11 ≈ 2.27.
		/// </summary>
		public float ZIndex
		{
			get { return m_layerZIndex + m_overlayZIndex; }
		}
		public float Transparency
		{
			get { return m_transparency; }
			set { m_transparency = value; }
		}
		public void SetCurrentLayer(LayerType layer)
		{
			m_layerZIndex = (float)layer / 11.0f;
		}
		#region Initialization and Finalization
		/// <summary>
		/// Passes the device-context handle and managed rendering context straight to the base
		/// class.
		/// </summary>
		internal GLRenderingService2D(IntPtr hdc, ManagedRenderingContext glrc) :
			base(hdc, glrc)
		{
		}
		#endregion

		#region Public rendering functions
		/// <summary>
		/// Draws each position as one GL point of the given size. Positions are packed as x, y,
		/// ZIndex triples, so point k lands at indices 3k, 3k+1 and 3k+2. That is why the loop
		/// index i starts at 2 and advances by 3.
		/// </summary>
		public void RenderCircles(PointF[] positions, Color color, float size)
		{
			int vcount = positions.Length;
			var vertices = new float[vcount * 3];
			int pti = 0;
			for (int i = 2; pti < positions.Length; ++pti, i += 3)
			{
				PointF pt = positions[pti];
				vertices[i - 2] = pt.X;
				vertices[i - 1] = pt.Y;
				vertices[i] = ZIndex;
			}
			glPointSize(size);
			// Colour bytes are scaled to 0..1, and alpha is further reduced by m_transparency. The
			// same conversion repeats in every method below.
			glColor4f((float)(color.R) / 255.0f, (float)(color.G) / 255.0f, (float)(color.B) / 255.0f, (float)(color.A) / 255.0f * (1.0f - m_transparency));
			VBO.Reallocate(vertices.Length);
			VBO.LoadVertices(vertices, 3, 0);
			VBO.Render(GLPrimitiveType.GL_POINTS);
		}
		/// <summary>
		/// Draws a single segment. When stipple is true, line stippling is switched on only for
		/// this draw, using whatever stipple pattern is current in the context, and switched off
		/// again afterwards.
		/// </summary>
		public void RenderLine(PointF start, PointF end, Color color, float width, bool stipple)
		{
			float[] vertices = new float[6];
			vertices[0] = start.X;
			vertices[1] = start.Y;
			vertices[2] = ZIndex;
			vertices[3] = end.X;
			vertices[4] = end.Y;
			vertices[5] = ZIndex;
			if (stipple)
			{
				glEnable(GL2.GL_LINE_STIPPLE);
			}
			glLineWidth(width);
			glColor4f((float)(color.R) / 255.0f, (float)(color.G) / 255.0f, (float)(color.B) / 255.0f, (float)(color.A) / 255.0f * (1.0f - m_transparency));
			VBO.Reallocate(vertices.Length);
			VBO.LoadVertices(vertices, 3, 0);
			VBO.Render(GLPrimitiveType.GL_LINES);
			if (stipple)
			{
				glDisable(GL2.GL_LINE_STIPPLE);
			}
		}
		/// <summary>
		/// Draws a shaft from start to start + vector with a two-barb head. When bidirectional, it
		/// instead draws a plain line centred on start, from start - vector to start + vector, with
		/// no head.
		/// </summary>
		public void RenderVector(PointF start, PointF vector, Color color, float width, bool bidirectional, float arrowTipSize)
		{
			// A zero vector returns here, before its magnitude is used as a divisor below.
			if (vector.IsEmpty)
			{
				return;
			}
			if (bidirectional)
			{
				RenderLine(new PointF(start.X - vector.X, start.Y - vector.Y), new PointF(start.X + vector.X, start.Y + vector.Y), color, width, false);
				return;
			}
			PointF end = new PointF(start.X + vector.X, start.Y + vector.Y);
			// Head geometry traced for start (0,0), vector (10,0), arrowTipSize 2: magnitude 10,
			// unit (1,0), arrowOrigin (8,0), left (8,1), right (8,-1). The barbs sit half the tip
			// size off the shaft on each side.
			float magnitude = (float)Math.Sqrt(vector.Y * vector.Y + vector.X * vector.X);
			PointF unitVector = new PointF(vector.X / magnitude, vector.Y / magnitude);
			PointF arrowOrigin = new PointF(end.X - unitVector.X * arrowTipSize, end.Y - unitVector.Y * arrowTipSize);
			PointF left = new PointF(arrowOrigin.X - unitVector.Y * arrowTipSize * 0.5f, arrowOrigin.Y + unitVector.X * arrowTipSize * 0.5f);
			PointF right = new PointF(arrowOrigin.X + unitVector.Y * arrowTipSize * 0.5f, arrowOrigin.Y - unitVector.X * arrowTipSize * 0.5f);
			float[] vertices = new float[12];
			vertices[0] = start.X;
			vertices[1] = start.Y;
			vertices[2] = ZIndex;
			vertices[3] = end.X;
			vertices[4] = end.Y;
			vertices[5] = ZIndex;
			vertices[6] = left.X;
			vertices[7] = left.Y;
			vertices[8] = ZIndex;
			vertices[9] = right.X;
			vertices[10] = right.Y;
			vertices[11] = ZIndex;
			// Index pairs into the four vertices: 0-1 is the shaft, and 1-2 and 1-3 are the barbs
			// meeting at the tip.
			uint[] uIndices = new uint[] { 0, 1, 1, 2, 1, 3 };
			glLineWidth(width);
			glColor4f((float)(color.R) / 255.0f, (float)(color.G) / 255.0f, (float)(color.B) / 255.0f, (float)(color.A) / 255.0f * (1.0f - m_transparency));
			VBO.Reallocate(vertices.Length);
			VBO.LoadVertices(vertices, 3, 0);
			EBO.LoadIndices(uIndices);
			// The VBO is activated around EBO.Render so the indexed draw reads these vertices, and
			// deactivated afterwards.
			VBO.Activate();
			EBO.Render(GLPrimitiveType.GL_LINES);
			VBO.Deactivate();
		}
		/// <summary>
		/// Builds a plus sign from two overlapping quads centred on position: a horizontal bar size
		/// by width and a vertical bar width by size. Corners are passed in ring order, as
		/// RenderQuad expects.
		/// </summary>
		public void RenderCross(PointF position, Color color, float size, float width)
		{
			float halfSize = size / 2.0f;
			float halfWidth = width / 2.0f;
			RenderQuad(new PointF(position.X - halfSize, position.Y - halfWidth),
				new PointF(halfSize + position.X, position.Y - halfWidth),
				new PointF(halfSize + position.X, position.Y + halfWidth),
				new PointF(position.X - halfSize, position.Y + halfWidth), color);
			RenderQuad(new PointF(position.X - halfWidth, position.Y - halfSize),
				new PointF(halfWidth + position.X, position.Y - halfSize),
				new PointF(halfWidth + position.X, halfSize + position.Y),
				new PointF(position.X - halfWidth, halfSize + position.Y), color);
		}
		/// <summary>
		/// Fills a cross shape with the diagonal gradient of RenderGradientOrthoQuad, using the
		/// stencil buffer as a mask.
		/// </summary>
		public void RenderGradientCross(PointF position, PointF xOrientation, PointF yOrientation, Color color, float size, float width)
		{
			// Pass one: colour and depth writes are off, and every pixel the cross covers gets
			// stencil value 1. The colour handed to RenderCross therefore never reaches the
			// screen.
			glEnable(GL2.GL_STENCIL_TEST);
			glColorMask(GL2.GL_FALSE, GL2.GL_FALSE, GL2.GL_FALSE, GL2.GL_FALSE);
			glDepthMask(GL2.GL_FALSE);
			glStencilFunc(GL2.GL_ALWAYS, 1, 1);
			glStencilOp(GL2.GL_KEEP, GL2.GL_KEEP, GL2.GL_REPLACE);
			RenderCross(position, color, size, width);
			// Pass two: writes are restored, and only pixels whose stencil bit 0 is set take the
			// gradient square. Each pixel that passes has its stencil value reset to 0, ready for
			// the next masked draw.
			glColorMask(1, 1, 1, 1);
			glDepthMask(GL2.GL_TRUE);
			glStencilFunc(GL2.GL_NOTEQUAL, 0, 1);
			glStencilOp(GL2.GL_KEEP, GL2.GL_KEEP, GL2.GL_ZERO);
			// The square's side is the larger of size and width so it covers both bars.
			RenderGradientOrthoQuad(position, xOrientation, yOrientation, Math.Max(size, width), color);
			glDisable(GL2.GL_STENCIL_TEST);
		}
		/// <summary>
		/// Outlines a plus sign with twelve vertices, enlarged by half the zoom on both arm length
		/// and half-thickness, drawing half the edges in one colour and half in the other.
		/// xOrientation and yOrientation serve as the cross's axes exactly as given.
		/// </summary>
		public void RenderDuoColorCrossOutline(PointF position, PointF xOrientation, PointF yOrientation, Color topLeftColor, Color bottomRightColor, float size, float width, float zoom)
		{
			// Example: size 10, width 2 and zoom 1 give length 5.5 and thickness 1.5.
			float length = size * 0.5f + zoom * 0.5f;
			float thickness = width * 0.5f + zoom * 0.5f;
			var orthoUnitVector = new PointF(xOrientation.X, xOrientation.Y);
			var unitVector = new PointF(yOrientation.X, yOrientation.Y);
			float[] vertices = new float[36];
			vertices[0] = position.X - orthoUnitVector.X * length + unitVector.X * thickness;
			vertices[1] = position.Y - orthoUnitVector.Y * length + unitVector.Y * thickness;
			vertices[2] = ZIndex;
			vertices[3] = position.X - orthoUnitVector.X * length - unitVector.X * thickness;
			vertices[4] = position.Y - orthoUnitVector.Y * length - unitVector.Y * thickness;
			vertices[5] = ZIndex;
			vertices[6] = position.X - orthoUnitVector.X * thickness - unitVector.X * thickness;
			vertices[7] = position.Y - orthoUnitVector.Y * thickness - unitVector.Y * thickness;
			vertices[8] = ZIndex;
			vertices[9] = position.X - orthoUnitVector.X * thickness - unitVector.X * length;
			vertices[10] = position.Y - orthoUnitVector.Y * thickness - unitVector.Y * length;
			vertices[11] = ZIndex;
			vertices[12] = position.X + orthoUnitVector.X * thickness - unitVector.X * length;
			vertices[13] = position.Y + orthoUnitVector.Y * thickness - unitVector.Y * length;
			vertices[14] = ZIndex;
			vertices[15] = position.X + orthoUnitVector.X * thickness - unitVector.X * thickness;
			vertices[16] = position.Y + orthoUnitVector.Y * thickness - unitVector.Y * thickness;
			vertices[17] = ZIndex;
			vertices[18] = position.X + orthoUnitVector.X * length - unitVector.X * thickness;
			vertices[19] = position.Y + orthoUnitVector.Y * length - unitVector.Y * thickness;
			vertices[20] = ZIndex;
			vertices[21] = position.X + orthoUnitVector.X * length + unitVector.X * thickness;
			vertices[22] = position.Y + orthoUnitVector.Y * length + unitVector.Y * thickness;
			vertices[23] = ZIndex;
			vertices[24] = position.X + orthoUnitVector.X * thickness + unitVector.X * thickness;
			vertices[25] = position.Y + orthoUnitVector.Y * thickness + unitVector.Y * thickness;
			vertices[26] = ZIndex;
			vertices[27] = position.X + orthoUnitVector.X * thickness + unitVector.X * length;
			vertices[28] = position.Y + orthoUnitVector.Y * thickness + unitVector.Y * length;
			vertices[29] = ZIndex;
			vertices[30] = position.X - orthoUnitVector.X * thickness + unitVector.X * length;
			vertices[31] = position.Y - orthoUnitVector.Y * thickness + unitVector.Y * length;
			vertices[32] = ZIndex;
			vertices[33] = position.X - orthoUnitVector.X * thickness + unitVector.X * thickness;
			vertices[34] = position.Y - orthoUnitVector.Y * thickness + unitVector.Y * thickness;
			vertices[35] = ZIndex;
			// Twelve segments over the twelve outline vertices. The first six pairs (0-1 through
			// 3-4, then 5-6 and 10-11) take topLeftColor and the last six take bottomRightColor.
			// Reordering pairs therefore changes which edges get which colour.
			uint[] uIndices = new uint[]
			{
				0, 1,
				1, 2,
				2, 3,
				3, 4,
				5, 6,
				10, 11,
				4, 5,
				6, 7,
				7, 8,
				8, 9,
				9, 10,
				11, 0
			};
			// The width argument only shapes the outline geometry; the lines themselves are drawn
			// one unit wide.
			glLineWidth(1.0f);
			VBO.Reallocate(vertices.Length);
			VBO.LoadVertices(vertices, 3, 0);
			VBO.Activate();
			EBO.LoadIndices(uIndices);
			glColor4f((float)(topLeftColor.R) / 255.0f, (float)(topLeftColor.G) / 255.0f, (float)(topLeftColor.B) / 255.0f, (float)(topLeftColor.A) / 255.0f * (1.0f - m_transparency));
			// The 24 indices are split at uIndices.Length / 2 = 12, with one half drawn per
			// colour.
			EBO.Render(GLPrimitiveType.GL_LINES, 0, uIndices.Length / 2);
			glColor4f((float)(bottomRightColor.R) / 255.0f, (float)(bottomRightColor.G) / 255.0f, (float)(bottomRightColor.B) / 255.0f, (float)(bottomRightColor.A) / 255.0f * (1.0f - m_transparency));
			int start = uIndices.Length / 2;
			EBO.Render(GLPrimitiveType.GL_LINES, start, start);
			VBO.Deactivate();
		}
		/// <summary>
		/// Fills the chevron from GetArrowVertices with four triangles spanning its six vertices.
		/// </summary>
		public void RenderArrowTip(PointF position, PointF direction, Color color, float size, float width)
		{
			var vertices = GetArrowVertices(position, direction, size, width, ZIndex);
			var uIndices = new uint[] { 0, 1, 2, 0, 2, 5, 5, 2, 4, 2, 3, 4 };
			VBO.Reallocate(vertices.Length);
			VBO.LoadVertices(vertices, 3, 0);
			VBO.Activate();
			glColor4f((float)(color.R) / 255.0f, (float)(color.G) / 255.0f, (float)(color.B) / 255.0f, (float)(color.A) / 255.0f * (1.0f - m_transparency));
			EBO.LoadIndices(uIndices);
			EBO.Render(GLPrimitiveType.GL_TRIANGLES);
			VBO.Deactivate();
		}
		/// <summary>
		/// Same stencil masking as RenderGradientCross, with the arrow tip as the mask. The arms
		/// reach size units back from position, so the gradient square centred there needs side 2 ×
		/// size, or width if that is larger.
		/// </summary>
		public void RenderGradientArrowTip(PointF position, PointF direction, PointF xOrientation, PointF yOrientation, Color color, float size, float width)
		{
			glEnable(GL2.GL_STENCIL_TEST);
			glColorMask(GL2.GL_FALSE, GL2.GL_FALSE, GL2.GL_FALSE, GL2.GL_FALSE);
			glDepthMask(GL2.GL_FALSE);
			glStencilFunc(GL2.GL_ALWAYS, 1, 1);
			glStencilOp(GL2.GL_KEEP, GL2.GL_KEEP, GL2.GL_REPLACE);
			RenderArrowTip(position, direction, color, size, width);
			glColorMask(1, 1, 1, 1);
			glDepthMask(GL2.GL_TRUE);
			glStencilFunc(GL2.GL_NOTEQUAL, 0, 1);
			glStencilOp(GL2.GL_KEEP, GL2.GL_KEEP, GL2.GL_ZERO);
			RenderGradientOrthoQuad(position, xOrientation, yOrientation, Math.Max(size * 2.0f, width), color);
			glDisable(GL2.GL_STENCIL_TEST);
		}
		/// <summary>
		/// Outlines the chevron with size enlarged by half the zoom and width by the full zoom.
		/// Edges 5-0, 0-1 and 2-3 take firstColor; edges 1-2, 3-4 and 4-5 take secondColor.
		/// </summary>
		public void RenderDuoColorArrowTipOutline(PointF position, PointF direction, Color firstColor, Color secondColor, float size, float width, float zoom)
		{
			var vertices = GetArrowVertices(position, direction, zoom * 0.5f + size, width + zoom, ZIndex);
			var uIndices = new uint[] { 5, 0, 0, 1, 2, 3, 1, 2, 3, 4, 4, 5 };
			glLineWidth(1.0f);
			VBO.Reallocate(vertices.Length);
			VBO.LoadVertices(vertices, 3, 0);
			VBO.Activate();
			EBO.LoadIndices(uIndices);
			glColor4f((float)(firstColor.R) / 255.0f, (float)(firstColor.G) / 255.0f, (float)(firstColor.B) / 255.0f, (float)(firstColor.A) / 255.0f * (1.0f - m_transparency));
			EBO.Render(GLPrimitiveType.GL_LINES, 0, uIndices.Length / 2);
			glColor4f((float)(secondColor.R) / 255.0f, (float)(secondColor.G) / 255.0f, (float)(secondColor.B) / 255.0f, (float)(secondColor.A) / 255.0f * (1.0f - m_transparency));
			int start = uIndices.Length / 2;
			EBO.Render(GLPrimitiveType.GL_LINES, start, start);
			VBO.Deactivate();
		}
		/// <summary>
		/// Fills a rectangle centred on position, with its width along orientation and its height
		/// along the perpendicular (-orientation.Y, orientation.X). Example: position (0,0),
		/// orientation (1,0) and size 4x2 give corners (-2,1), (-2,-1), (2,-1) and (2,1).
		/// </summary>
		public void RenderOrthoQuad(PointF position, PointF orientation, SizeF size, Color leftColor, Color rightColor)
		{
			float halfWidth = size.Width * 0.5f;
			float halfHeight = size.Height * 0.5f;
			PointF leftTop = new PointF(position.X - orientation.X * halfWidth - orientation.Y * halfHeight, position.Y - orientation.Y * halfWidth + orientation.X * halfHeight);
			PointF leftBottom = new PointF(position.X - orientation.X * halfWidth + orientation.Y * halfHeight, position.Y - orientation.Y * halfWidth - orientation.X * halfHeight);
			PointF rightBottom = new PointF(position.X + orientation.Y * halfHeight + orientation.X * halfWidth, position.Y + orientation.Y * halfWidth - orientation.X * halfHeight);
			PointF rightTop = new PointF(position.X + orientation.X * halfWidth - orientation.Y * halfHeight, position.Y + orientation.Y * halfWidth + orientation.X * halfHeight);
			// Vertices are ordered leftTop, leftBottom, rightTop, rightBottom so the triangle
			// strip forms two triangles covering the rectangle.
			float[] vertices = new float[12];
			vertices[0] = leftTop.X;
			vertices[1] = leftTop.Y;
			vertices[2] = ZIndex;
			vertices[3] = leftBottom.X;
			vertices[4] = leftBottom.Y;
			vertices[5] = ZIndex;
			vertices[6] = rightTop.X;
			vertices[7] = rightTop.Y;
			vertices[8] = ZIndex;
			vertices[9] = rightBottom.X;
			vertices[10] = rightBottom.Y;
			vertices[11] = ZIndex;
			float lp1 = leftColor.R / 255.0f;
			float lp2 = leftColor.G / 255.0f;
			float lp3 = leftColor.B / 255.0f;
			float lp4 = leftColor.A / 255.0f * (1.0f - m_transparency);
			float rp1 = rightColor.R / 255.0f;
			float rp2 = rightColor.G / 255.0f;
			float rp3 = rightColor.B / 255.0f;
			float rp4 = rightColor.A / 255.0f * (1.0f - m_transparency);
			// One RGBA colour per vertex: the two left vertices take leftColor and the two right
			// ones take rightColor. This gives a left-to-right blend under the smooth shading set
			// in Init.
			float[] colors = new float[16];
			colors[0] = lp1;
			colors[1] = lp2;
			colors[2] = lp3;
			colors[3] = lp4;
			colors[4] = lp1;
			colors[5] = lp2;
			colors[6] = lp3;
			colors[7] = lp4;
			colors[8] = rp1;
			colors[9] = rp2;
			colors[10] = rp3;
			colors[11] = rp4;
			colors[12] = rp1;
			colors[13] = rp2;
			colors[14] = rp3;
			colors[15] = rp4;
			// The buffer holds 12 position floats followed by 16 colour floats, so colours are
			// loaded at offset vertices.Length.
			VBO.Reallocate(colors.Length + vertices.Length);
			VBO.LoadVertices(vertices, 3, 0);
			VBO.LoadRgbaColors(colors, vertices.Length);
			VBO.Render(GLPrimitiveType.GL_TRIANGLE_STRIP);
		}
		/// <summary>
		/// Axis-aligned overload: orientation (1,0) keeps the width along x.
		/// </summary>
		public void RenderOrthoQuad(PointF position, SizeF size, Color leftColor, Color rightColor)
		{
			RenderOrthoQuad(position, new PointF(1, 0), size, leftColor, rightColor);
		}
		/// <summary>
		/// Single-colour overloads pass the same colour to both sides, giving a flat fill.
		/// </summary>
		public void RenderOrthoQuad(PointF position, PointF orientation, SizeF size, Color color)
		{
			RenderOrthoQuad(position, orientation, size, color, color);
		}
		public void RenderOrthoQuad(PointF position, SizeF size, Color color)
		{
			RenderOrthoQuad(position, size, color, color);
		}
		/// <summary>
		/// Fills a square of side size centred on position, with sides along xOrientation and
		/// yOrientation, shaded diagonally. The -x -y corner is brighter by m_gradientFactor in
		/// each RGB channel, the +x +y corner darker by the same amount, and the other two are
		/// unchanged. Example: a 0.5 grey gives 0.75 and 0.25 at those corners; alpha is the same
		/// at all four.
		/// </summary>
		public void RenderGradientOrthoQuad(PointF position, PointF xOrientation, PointF yOrientation, float size, Color color)
		{
			float halfSize = size * 0.5f;
			var vertices = new float[12];
			PointF leftTop = new PointF(position.X - xOrientation.X * halfSize - yOrientation.X * halfSize, position.Y - xOrientation.Y * halfSize - yOrientation.Y * halfSize);
			vertices[0] = leftTop.X;
			vertices[1] = leftTop.Y;
			vertices[2] = ZIndex;
			PointF leftBottom = new PointF(position.X - xOrientation.X * halfSize + yOrientation.X * halfSize, position.Y - xOrientation.Y * halfSize + yOrientation.Y * halfSize);
			vertices[3] = leftBottom.X;
			vertices[4] = leftBottom.Y;
			vertices[5] = ZIndex;
			PointF rightBottom = new PointF(position.X + xOrientation.X * halfSize - yOrientation.X * halfSize, position.Y + xOrientation.Y * halfSize - yOrientation.Y * halfSize);
			vertices[6] = rightBottom.X;
			vertices[7] = rightBottom.Y;
			vertices[8] = ZIndex;
			PointF rightTop = new PointF(position.X + xOrientation.X * halfSize + yOrientation.X * halfSize, position.Y + yOrientation.Y * halfSize + xOrientation.Y * halfSize);
			vertices[9] = rightTop.X;
			vertices[10] = rightTop.Y;
			vertices[11] = ZIndex;
			float c0 = color.R / 255.0f;
			float c1 = color.G / 255.0f;
			float c2 = color.B / 255.0f;
			float c3 = color.A / 255.0f * (1.0f - m_transparency);
			float f = m_gradientFactor;
			var colors = new float[16];
			colors[0] = c0 + f;
			colors[1] = c1 + f;
			colors[2] = c2 + f;
			colors[3] = c3;
			colors[4] = c0;
			colors[5] = c1;
			colors[6] = c2;
			colors[7] = c3;
			colors[8] = c0;
			colors[9] = c1;
			colors[10] = c2;
			colors[11] = c3;
			colors[12] = c0 - f;
			colors[13] = c1 - f;
			colors[14] = c2 - f;
			colors[15] = c3;
			VBO.Reallocate(colors.Length + vertices.Length);
			VBO.LoadVertices(vertices, 3, 0);
			VBO.LoadRgbaColors(colors, vertices.Length);
			VBO.Render(GLPrimitiveType.GL_TRIANGLE_STRIP);
		}
		/// <summary>
		/// Outlines a square of side size + zoom centred on position as two line strips: 1→0→2 in
		/// topLeftColor and 2→3→1 in bottomRightColor. Corner 0 is -x -y, 1 is -x +y, 2 is +x -y
		/// and 3 is +x +y.
		/// </summary>
		public void RenderDuoColorOrthoQuadOutline(PointF position, PointF xOrientation, PointF yOrientation, Color topLeftColor, Color bottomRightColor, float size, float zoom)
		{
			float length = size * 0.5f + zoom * 0.5f;
			var orthoUnitVector = new PointF(xOrientation.X, xOrientation.Y);
			var unitVector = new PointF(yOrientation.X, yOrientation.Y);
			float[] vertices = new float[12];
			vertices[0] = position.X - orthoUnitVector.X * length - unitVector.X * length;
			vertices[1] = position.Y - orthoUnitVector.Y * length - unitVector.Y * length;
			vertices[2] = ZIndex;
			vertices[3] = position.X - orthoUnitVector.X * length + unitVector.X * length;
			vertices[4] = position.Y - orthoUnitVector.Y * length + unitVector.Y * length;
			vertices[5] = ZIndex;
			vertices[6] = position.X + orthoUnitVector.X * length - unitVector.X * length;
			vertices[7] = position.Y + orthoUnitVector.Y * length - unitVector.Y * length;
			vertices[8] = ZIndex;
			vertices[9] = position.X + orthoUnitVector.X * length + unitVector.X * length;
			vertices[10] = position.Y + orthoUnitVector.Y * length + unitVector.Y * length;
			vertices[11] = ZIndex;
			uint[] uIndices = new uint[] { 1, 0, 2, 2, 3, 1 };
			glLineWidth(1.0f);
			VBO.Reallocate(vertices.Length);
			VBO.LoadVertices(vertices, 3, 0);
			VBO.Activate();
			EBO.LoadIndices(uIndices);
			glColor4f((float)(topLeftColor.R) / 255.0f, (float)(topLeftColor.G) / 255.0f, (float)(topLeftColor.B) / 255.0f, (float)(topLeftColor.A) / 255.0f * (1.0f - m_transparency));
			EBO.Render(GLPrimitiveType.GL_LINE_STRIP, 0, uIndices.Length / 2);
			glColor4f((float)(bottomRightColor.R) / 255.0f, (float)(bottomRightColor.G) / 255.0f, (float)(bottomRightColor.B) / 255.0f, (float)(bottomRightColor.A) / 255.0f * (1.0f - m_transparency));
			int start = uIndices.Length / 2;
			EBO.Render(GLPrimitiveType.GL_LINE_STRIP, start, start);
			VBO.Deactivate();
		}
		/// <summary>
		/// Fills the union of same-size quads with one covering draw. Overlapping parts are
		/// coloured once instead of blending twice when the colour is translucent.
		/// </summary>
		public void RenderOverlappingOrthoQuads(PointF[] positions, PointF orientation, SizeF size, Color color)
		{
			// An empty array returns before any stencil state is changed.
			if (positions.Length == 0)
			{
				return;
			}
			glEnable(GL2.GL_STENCIL_TEST);
			glColorMask(GL2.GL_FALSE, GL2.GL_FALSE, GL2.GL_FALSE, GL2.GL_FALSE);
			glDepthMask(GL2.GL_FALSE);
			glStencilFunc(GL2.GL_ALWAYS, 1, 1);
			glStencilOp(GL2.GL_KEEP, GL2.GL_KEEP, GL2.GL_REPLACE);
			for (int i = 0; i < positions.Length; ++i)
			{
				RenderOrthoQuad(positions[i], orientation, size, color);
			}
			glColorMask(1, 1, 1, 1);
			glDepthMask(GL2.GL_TRUE);
			glStencilFunc(GL2.GL_NOTEQUAL, 0, 1);
			glStencilOp(GL2.GL_KEEP, GL2.GL_KEEP, GL2.GL_ZERO);
			// The cover quad spans the bounding box of the centres, grown by one quad size in each
			// dimension and centred on that box. Example: centres (0,0) and (10,4) with size 2x2
			// give a 12x6 cover centred at (5,2).
			RectangleF boundingRect = GetBoundingRectangle(positions);
			SizeF boundingSquare = boundingRect.Size + size;
			PointF anchor = new PointF(boundingRect.Left + boundingRect.Width * 0.5f, boundingRect.Top + boundingRect.Height * 0.5f);
			RenderOrthoQuad(anchor, orientation, boundingSquare, color);
			glDisable(GL2.GL_STENCIL_TEST);
		}
		/// <summary>
		/// p1 to p4 are taken in ring order around the quad. Storing them as p1, p2, p4, p3 turns
		/// that ring into triangle-strip order.
		/// </summary>
		public void RenderQuad(PointF p1, PointF p2, PointF p3, PointF p4, Color color)
		{
			float[] vertices = new float[12];
			vertices[0] = p1.X;
			vertices[1] = p1.Y;
			vertices[2] = ZIndex;
			vertices[3] = p2.X;
			vertices[4] = p2.Y;
			vertices[5] = ZIndex;
			vertices[6] = p4.X;
			vertices[7] = p4.Y;
			vertices[8] = ZIndex;
			vertices[9] = p3.X;
			vertices[10] = p3.Y;
			vertices[11] = ZIndex;
			glColor4f((float)(color.R) / 255.0f, (float)(color.G) / 255.0f, (float)(color.B) / 255.0f, (float)(color.A) / 255.0f * (1.0f - m_transparency));
			VBO.Reallocate(vertices.Length);
			VBO.LoadVertices(vertices, 3, 0);
			VBO.Render(GLPrimitiveType.GL_TRIANGLE_STRIP);
		}
		/// <summary>
		/// Axis-aligned quad with texture coordinates (0,0) at topLeft and (1,1) at the opposite
		/// corner. No texture or colour is set here, so both come from the current GL state.
		/// </summary>
		public void RenderTexturedQuad(PointF topLeft, SizeF size)
		{
			float[] vertices = new float[12];
			vertices[0] = topLeft.X;
			vertices[1] = topLeft.Y;
			vertices[2] = ZIndex;
			vertices[3] = topLeft.X;
			vertices[4] = topLeft.Y + size.Height;
			vertices[5] = ZIndex;
			vertices[6] = topLeft.X + size.Width;
			vertices[7] = topLeft.Y;
			vertices[8] = ZIndex;
			vertices[9] = topLeft.X + size.Width;
			vertices[10] = topLeft.Y + size.Height;
			vertices[11] = ZIndex;
			float[] uvCoords = new float[8];
			uvCoords[0] = 0.0f;
			uvCoords[1] = 0.0f;
			uvCoords[2] = 0.0f;
			uvCoords[3] = 1.0f;
			uvCoords[4] = 1.0f;
			uvCoords[5] = 0.0f;
			uvCoords[6] = 1.0f;
			uvCoords[7] = 1.0f;
			VBO.Reallocate(uvCoords.Length + vertices.Length);
			VBO.LoadVertices(vertices, 3, 0);
			VBO.LoadTextureCoords(uvCoords, vertices.Length);
			VBO.Render(GLPrimitiveType.GL_TRIANGLE_STRIP);
		}
		/// <summary>
		/// Fills a polygon, concave ones included, by the even-odd rule; fewer than three points
		/// draw nothing. The fan from the first vertex toggles each pixel's stencil value with
		/// GL_INVERT once per covering triangle. Pixels covered an odd number of times, those
		/// inside the polygon, end with bit 0 set, and the bounding rectangle is then drawn through
		/// that mask.
		/// </summary>
		public void RenderPolygon(PointF[] positions, Color color)
		{
			int vcount = positions.Length;
			if (vcount < 3)
			{
				return;
			}
			// Same x, y, ZIndex packing as RenderCircles.
			var vertices = new float[vcount * 3];
			int pti = 0;
			for (int i = 2; pti < positions.Length; ++pti, i += 3)
			{
				PointF pt = positions[pti];
				vertices[i - 2] = pt.X;
				vertices[i - 1] = pt.Y;
				vertices[i] = ZIndex;
			}
			glEnable(GL2.GL_STENCIL_TEST);
			glColorMask(GL2.GL_FALSE, GL2.GL_FALSE, GL2.GL_FALSE, GL2.GL_FALSE);
			glDepthMask(GL2.GL_FALSE);
			glStencilFunc(GL2.GL_ALWAYS, 1, 1);
			glStencilOp(GL2.GL_KEEP, GL2.GL_KEEP, GL2.GL_INVERT);
			VBO.Reallocate(vertices.Length);
			VBO.LoadVertices(vertices, 3, 0);
			VBO.Render(GLPrimitiveType.GL_TRIANGLE_FAN);
			glColorMask(1, 1, 1, 1);
			glDepthMask(GL2.GL_TRUE);
			glStencilFunc(GL2.GL_NOTEQUAL, 0, 1);
			glStencilOp(GL2.GL_KEEP, GL2.GL_KEEP, GL2.GL_ZERO);
			RectangleF boundingRect = GetBoundingRectangle(positions);
			SizeF boundingSquare = boundingRect.Size;
			PointF anchor = new PointF(boundingRect.Left + boundingRect.Width * 0.5f, boundingRect.Top + boundingRect.Height * 0.5f);
			RenderOrthoQuad(anchor, boundingSquare, color);
			glDisable(GL2.GL_STENCIL_TEST);
		}

		// for stencils
		public void EnableStencilWrite()
		{
			// Starts overlap counting: with the test always passing, each pixel drawn afterwards
			// increments its stencil value, so a pixel covered by two shapes holds 2. Colour
			// writes stay on, so those shapes are visible too. Call
			// RenderOrthoQuadOnStencilOverlap afterwards to use and clear the counts.
			glEnable(GL2.GL_STENCIL_TEST);
			glStencilFunc(GL2.GL_ALWAYS, 1, 255);
			glStencilOp(GL2.GL_KEEP, GL2.GL_KEEP, GL2.GL_INCR);
		}
		/// <summary>
		/// Draws an axis-aligned quad only where at least two shapes overlapped since
		/// EnableStencilWrite.
		/// </summary>
		public void RenderOrthoQuadOnStencilOverlap(PointF topLeft, SizeF size, Color color)
		{
			float[] vertices = new float[12];
			vertices[0] = topLeft.X;
			vertices[1] = topLeft.Y;
			vertices[2] = ZIndex;
			vertices[3] = topLeft.X;
			vertices[4] = topLeft.Y + size.Height;
			vertices[5] = ZIndex;
			vertices[6] = topLeft.X + size.Width;
			vertices[7] = topLeft.Y;
			vertices[8] = ZIndex;
			vertices[9] = topLeft.X + size.Width;
			vertices[10] = topLeft.Y + size.Height;
			vertices[11] = ZIndex;

			// GL_LESS with reference 1 and mask 255 passes only where 1 is less than the stored
			// count, that is, a count of 2 or more.
			glStencilFunc(GL2.GL_LESS, 1, 255);
			// Failing and passing pixels under the quad are both reset to 0, clearing the counts
			// in that area before the stencil test is disabled.
			glStencilOp(GL2.GL_ZERO, GL2.GL_KEEP, GL2.GL_ZERO);
			glColor4f((float)(color.R) / 255.0f, (float)(color.G) / 255.0f, (float)(color.B) / 255.0f, (float)(color.A) / 255.0f * (1.0f - m_transparency));
			VBO.Reallocate(vertices.Length);
			VBO.LoadVertices(vertices, 3, 0);
			VBO.Render(GLPrimitiveType.GL_TRIANGLE_STRIP);
			glDisable(GL2.GL_STENCIL_TEST);
		}
		public void RenderTextWithoutBackground(Font font, string text, PointF position, Color color)
		{
			RenderText(font, text, position, color, new SizeF(), false);
		}
		public void RenderTextWithBackground(Font font, string text, PointF position, Color color, SizeF textSize)
		{
			RenderText(font, text, position, color, textSize, true);
		}
		/// <summary>
		/// Draws text from the font's bitmap display lists so that the middle of a textSize-sized
		/// block lands on center, in the given colour.
		/// </summary>
		public unsafe void RenderCenteredHudText(Font font, string text, PointF center, Color color, SizeF textSize)
		{
			glColor4f((float)(color.R) / 255.0f, (float)(color.G) / 255.0f, (float)(color.B) / 255.0f, (float)(color.A) / 255.0f * (1.0f - m_transparency));
			// glRasterPos2f latches the current colour into the raster colour, so the colour has
			// to be set just before it.
			glRasterPos2f(center.X, center.Y);
			IntPtr hdc = HDeviceContext;
			FontInfo abstractedFont = GLResourceManager.Instance.GetFont(hdc, font);
			uint listBase = abstractedFont.GLFontDLs;
			// A list base of 0 means no display lists are available for the font. The method
			// returns before glPushAttrib, so the push and pop stay balanced.
			if (listBase == 0)
			{
				Trace.TraceError("GLRenderingService::RenderText3f(): GetFont() failed.");
				return;
			}
			// Saves the list base and current state, including the raster position about to be
			// shifted, so glPopAttrib restores both.
			glPushAttrib(GL2.GL_LIST_BIT | GL2.GL_CURRENT_BIT);
			// A zero-size bitmap draws nothing. It only moves the raster position back by half the
			// text size on each axis, which centres the text on center.
			glBitmap(0, 0, 0.0f, 0.0f, textSize.Width * -0.5f, textSize.Height * -0.5f, IntPtr.Zero);
			// Offsetting by 32 makes character code c call list listBase + c - 32, so code 32 maps
			// to listBase.
			glListBase(listBase - 32);
			using (StringToConstChar sptcc = new StringToConstChar(text))
			{
				// One unsigned byte per character, with text.Length as the count.
				glCallLists(text.Length, GL2.GL_UNSIGNED_BYTE, (void*)sptcc);
				glPopAttrib();
			}
		}
		/// <summary>
		/// Draws prebuilt, caller-owned line sets that share one vertex buffer: ebos[i] is drawn as
		/// lines with colors[i] and widths[i]. The loop stops at the shorter of ebos and colors, so
		/// widths needs an entry for each index reached. Empty index buffers are skipped.
		/// </summary>
		public void RenderLattice(ManagedGenericArrayBuffer vbo, ManagedElementArrayBuffer[] ebos, Color[] colors, float[] widths)
		{
			if (vbo.Empty)
			{
				return;
			}
			vbo.Activate();
			for (int i = 0; i < ebos.Length && i < colors.Length; ++i)
			{
				ManagedElementArrayBuffer ebo = ebos[i];
				if (!ebo.Empty)
				{
					var color = colors[i];
					glColor4f((float)(color.R) / 255.0f, (float)(color.G) / 255.0f, (float)(color.B) / 255.0f, (float)(color.A) / 255.0f * (1.0f - m_transparency));

					glLineWidth(widths[i]);
					ebo.Render(GLPrimitiveType.GL_LINES);
				}
			}
			vbo.Deactivate();
		}
		/// <summary>
		/// Draws indexed triangles from caller-supplied x, y, z triples, using their own z rather
		/// than ZIndex. They are filled, or drawn as half-unit wireframe when renderAsMesh is set.
		/// Positions of length 0 or not a multiple of 3, or an empty index list, draw nothing.
		/// </summary>
		public void RenderColoredTriangles(float[] positions, Color color, uint[] indices, bool renderAsMesh)
		{
			int vertexCount = positions.Length;
			if (vertexCount == 0 || vertexCount % 3 != 0)
			{
				return;
			}
			int indexCount = indices.Length;
			if (indexCount == 0)
			{
				return;
			}
			glColor4f((float)(color.R) / 255.0f, (float)(color.G) / 255.0f, (float)(color.B) / 255.0f, (float)(color.A) / 255.0f * (1.0f - m_transparency));
			if (renderAsMesh)
			{
				glLineWidth(0.5f);
				glPolygonMode(GL2.GL_FRONT_AND_BACK, GL2.GL_LINE);
			}
			VBO.Reallocate(positions.Length);
			VBO.LoadVertices(positions, 3, 0);
			EBO.LoadIndices(indices);
			VBO.Activate();
			EBO.Render(GLPrimitiveType.GL_TRIANGLES);
			VBO.Deactivate();
			// Restores fill mode so later draws are not left in wireframe.
			if (renderAsMesh)
			{
				glPolygonMode(GL2.GL_FRONT_AND_BACK, GL2.GL_FILL);
			}
		}
		/// <summary>
		/// Draws indexed triangles with one scalar per vertex, loaded into vertex attribute
		/// valueAttrib after the positions. Example: 9 position floats mean 3 vertices, so values
		/// must hold exactly 3 and the buffer holds 12 floats. Any count mismatch draws nothing.
		/// </summary>
		public void RenderValuedTriangles(float[] positions, float[] values, uint[] indices, uint valueAttrib)
		{
			int vertexCount = positions.Length;
			if (vertexCount == 0 || vertexCount % 3 != 0)
			{
				return;
			}
			int valueCount = values.Length;
			if (vertexCount / 3 != valueCount)
			{
				return;
			}
			if (indices.Length == 0)
			{
				return;
			}
			VBO.Reallocate(valueCount + vertexCount);
			VBO.LoadVertices(positions, 3, 0);
			VBO.LoadVertexAttribs(values, 1, positions.Length, valueAttrib);
			EBO.LoadIndices(indices);
			VBO.Activate();
			EBO.Render(GLPrimitiveType.GL_TRIANGLES);
			VBO.Deactivate();
		}
		#region GLRS Service Helpers
		/// <summary>
		/// Returns where text should start so it appears centred on center; the offset is half the
		/// text size scaled by the zoom factor. Example: text 4x2, zoom 1, axes (1,0) and (0,1),
		/// and center (10,10) give (8,11).
		/// </summary>
		public PointF PositionTextWithPointAsCenter(GLRenderingSettings renderingSettings, PointF center, SizeF textSize)
		{
			float zoomFactor = renderingSettings.ZoomFactor;
			var offset = new SizeF((float)(textSize.Width * 0.5 * zoomFactor), (float)(textSize.Height * 0.5 * zoomFactor));
			return PositionText(renderingSettings, center, offset);
		}
		/// <summary>
		/// Places text beside point with padding, all offsets scaled by the zoom factor. With
		/// bottomRight, the offset (-padding, height + padding) moves the start padding along x and
		/// height + padding along y. Otherwise (width + padding, -padding) moves it width + padding
		/// back along x and padding back along y.
		/// </summary>
		public PointF PositionTextAsLabelToPoint(GLRenderingSettings renderingSettings, PointF point, SizeF textSize, float padding, bool bottomRight)
		{
			float zoomFactor = renderingSettings.ZoomFactor;
			var offset = new SizeF((bottomRight ? -padding : (textSize.Width + padding)) * zoomFactor, (bottomRight ? (textSize.Height + padding) : -padding) * zoomFactor);
			return PositionText(renderingSettings, point, offset);
		}
		#endregion
		#endregion

		#region Reset and related helpers
		/// <summary>
		/// Clears both depth offsets and the transparency before the base reset, so drawing
		/// restarts at ZIndex 0 and full opacity.
		/// </summary>
		public sealed override void Reset()
		{
			m_overlayZIndex = 0.0f;
			m_layerZIndex = 0.0f;
			m_transparency = 0.0f;
			base.Reset();
		}
		/// <summary>
		/// The overlay index is used as a whole number, so it outweighs any layer fraction, which
		/// stays below 1 for layer values under 11.
		/// </summary>
		internal void SetCurrentOverlay(int index)
		{
			m_overlayZIndex = index;
		}
		#endregion

		#region Initialization and Finalization
		/// <summary>
		/// Smooth shading lets the per-vertex colours of the quad methods interpolate across each
		/// primitive.
		/// </summary>
		protected sealed override void Init()
		{
			glShadeModel(GL2.GL_SMOOTH);
			base.Init();
		}
		/// <summary>
		/// Both paths run the same cleanup and then reach base.Dispose with the matching flag
		/// through finally, even if the cleanup throws. On .NET Framework the attribute lets this
		/// method's exception handling see corrupted-state exceptions raised by native calls.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					deinitialize();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				try
				{
					finalize();
				}
				finally
				{
					base.Dispose(false);
				}
			}
		}
		/// <summary>
		/// The managed-disposal path runs the same cleanup as the finalizer path.
		/// </summary>
		private void deinitialize()
		{
			finalize();
		}

		private void finalize()
		{
		}
		#endregion

		#region Graphic snippets
		/// <summary>
		/// Builds the six vertices of a chevron whose point is at position. Its two arms, of length
		/// size and thickness width, run backwards at 45 degrees on either side of direction.
		/// </summary>
		private static float[] GetArrowVertices(PointF position, PointF direction, float size, float width, float zIndex)
		{
			float halfWidth = width * 0.5f;
			// (x - y, x + y) / 2 is direction rotated 45 degrees one way, and (x + y, y - x) / 2
			// below is it rotated the other way; both are then normalised. Example: direction
			// (1,0), size 10 and position (0,0) put the arm ends at (-7.07,-7.07) and
			// (-7.07,7.07).
			PointF unitDirection = new PointF((direction.X - direction.Y) * 0.5f, (direction.X + direction.Y) * 0.5f);
			PointF unitVector;
			{
				float magnitude = (float)Math.Sqrt(unitDirection.Y * unitDirection.Y + unitDirection.X * unitDirection.X);
				unitVector = new PointF(unitDirection.X / magnitude, unitDirection.Y / magnitude);
			}
			PointF arrowTop = new PointF(position.X - unitVector.X * size, position.Y - unitVector.Y * size);
			PointF orthoUnitDirection = new PointF((direction.Y + direction.X) * 0.5f, (direction.Y - direction.X) * 0.5f);
			PointF orthoUnitVector;
			{
				float magnitude = (float)Math.Sqrt(orthoUnitDirection.Y * orthoUnitDirection.Y + orthoUnitDirection.X * orthoUnitDirection.X);
				orthoUnitVector = new PointF(orthoUnitDirection.X / magnitude, orthoUnitDirection.Y / magnitude);
			}
			PointF arrowBotton = new PointF(position.X - orthoUnitVector.X * size, position.Y - orthoUnitVector.Y * size);
			// Vertices 0 and 1 straddle the first arm's end, 2 is the outer corner at the point, 3
			// and 4 straddle the second arm's end, and 5 is the inner corner. The index lists in
			// RenderArrowTip and RenderDuoColorArrowTipOutline rely on this order.
			float[] vertices = new float[18];
			vertices[0] = arrowTop.X - orthoUnitVector.X * halfWidth;
			vertices[1] = arrowTop.Y - orthoUnitVector.Y * halfWidth;
			vertices[2] = zIndex;
			vertices[3] = arrowTop.X + orthoUnitVector.X * halfWidth;
			vertices[4] = arrowTop.Y + orthoUnitVector.Y * halfWidth;
			vertices[5] = zIndex;
			vertices[6] = position.X + unitVector.X * halfWidth + orthoUnitVector.X * halfWidth;
			vertices[7] = position.Y + unitVector.Y * halfWidth + orthoUnitVector.Y * halfWidth;
			vertices[8] = zIndex;
			vertices[9] = arrowBotton.X + unitVector.X * halfWidth;
			vertices[10] = arrowBotton.Y + unitVector.Y * halfWidth;
			vertices[11] = zIndex;
			vertices[12] = arrowBotton.X - unitVector.X * halfWidth;
			vertices[13] = arrowBotton.Y - unitVector.Y * halfWidth;
			vertices[14] = zIndex;
			vertices[15] = position.X - unitVector.X * halfWidth - orthoUnitVector.X * halfWidth;
			vertices[16] = position.Y - unitVector.Y * halfWidth - orthoUnitVector.Y * halfWidth;
			vertices[17] = zIndex;
			return vertices;
		}
		/// <summary>
		/// Returns the axis-aligned box of the points, or RectangleF.Empty when there are none.
		/// Example: (1,5) and (3,2) give x 1, y 2, width 2 and height 3.
		/// </summary>
		private static RectangleF GetBoundingRectangle(PointF[] positions)
		{
			if (positions.Length == 0)
			{
				return RectangleF.Empty;
			}
			float minX = positions[0].X;
			float maxX = positions[0].X;
			float minY = positions[0].Y;
			float maxY = positions[0].Y;
			for (int i = 1; i < positions.Length; ++i)
			{
				PointF xy = positions[i];
				minX = Math.Min(minX, xy.X);
				maxX = Math.Max(maxX, xy.X);
				minY = Math.Min(minY, xy.Y);
				maxY = Math.Max(maxY, xy.Y);
			}
			RectangleF result = new RectangleF(minX, minY, maxX - minX, maxY - minY);
			return result;
		}
		/// <summary>
		/// Amount added to and subtracted from the RGB channels at opposite corners in
		/// RenderGradientOrthoQuad.
		/// </summary>
		private static float m_gradientFactor = 0.25f;
		/// <summary>
		/// Moves anchor back by offset.Width along the x-axis orientation and forward by
		/// offset.Height along the y-axis orientation. The same offset therefore follows rotated or
		/// flipped axes.
		/// </summary>
		private PointF PositionText(GLRenderingSettings renderingSettings, PointF anchor, SizeF offset)
		{
			PointF xAxisOrientation = renderingSettings.XAxisOrientation;
			PointF yAxisOrientation = renderingSettings.YAxisOrientation;
			var res = new PointF(
				offset.Height * yAxisOrientation.X + (anchor.X - offset.Width * xAxisOrientation.X),
				offset.Height * yAxisOrientation.Y + (anchor.Y - offset.Width * xAxisOrientation.Y)
				);
			return res;
		}
		#endregion
		private static float m_textBackgroundAlpha = 0.4f;
	}
}
