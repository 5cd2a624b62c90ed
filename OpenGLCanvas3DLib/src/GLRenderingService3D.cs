using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using OpenGLCanvasBase;

namespace OpenGLCanvas3DLib
{
    /// <summary>
    /// Contains 3D rendering functionality.
    /// </summary>
    public sealed partial class GLRenderingService3D : GLRenderingServiceBase
    {
        private bool m_hideLabels;
        private bool m_invertColors;
        private ManagedMatrix m_mvp;
        private ManagedMatrix m_mv;
        private ManagedShader m_shader;
        private static float m_textBackgroundAlpha = 0.4f;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="hdc">The HDC of the window/canvas being rendered to.</param>
        /// <param name="glrc">The OpenGL rendering context to bind to the thread</param>
        internal GLRenderingService3D(IntPtr hdc, ManagedRenderingContext glrc) : base(hdc, glrc)
        {
        }

        #region IDisposable Support
        /// <summary>
        /// Corrupted-state exceptions from the native layer can still be caught here, so the
        /// finally blocks still reach the base dispose.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Disposing releases the managed resources, which includes the native cleanup.
            // Finalizing runs only the native cleanup. The base dispose runs in either case, even
            // if that cleanup throws.
            if (disposing)
            {
                try
                {
                    //Free managed resources
                    ManagedDisposeMethod();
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
                    //Free native resources
                    ManagedDisposeNativeMethod();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Determines whether or not to draw the axis labels.
        /// </summary>
        public bool HideLabels
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_hideLabels; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_hideLabels = value; }
        }

        /// <summary>
        /// Inverts the colors in the shader.
        /// </summary>
        public bool InvertColors
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_invertColors; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Only a real change reaches the GL thread, so setting the same value again costs
                // no blocking round trip.
                if(m_invertColors!=value)
                {
                    m_invertColors=value;
                    //Run on GL thread since this actually changes the GPU shader state
                    GLRC.RunBlocking(SetInvertColorsUniform);
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Must be called before any image rendering calls.
        /// </summary>
        /// <param name="texture">GL texture pointer.</param>
        public void SetCurrentImage(uint texture)
        {
            // Texture unit 0 is for the image and unit 1 for the colour scale, so the two samplers
            // never share a unit.
            m_shader.SetUniformSampler2D(GLShaderDefs.ImageUniform, texture, 0);
        }

        /// <summary>
        /// Must be called before any value rendering calls.
        /// </summary>
        /// <param name="texture">GL texture pointer.</param>
        /// <param name="numColors">Number of colors in <paramref name="texture"/>.</param>
        public void SetCurrentColorScale(uint texture, int numColors)
        {
            m_shader.SetUniformSampler1D(GLShaderDefs.ColorScaleUniform, texture, 1);
            // The shader needs the colour count to map values onto texels of the 1D scale.
            m_shader.SetUniformInt(GLShaderDefs.NumColorsUniform, numColors);
        }

        /// <summary>
        /// Sets the minimum and maximum values that will be linearly scaled to evenly fill
        /// the color scale.
        /// </summary>
        /// <param name="minValue">Minimum data value.</param>
        /// <param name="maxValue">Maximum data value.</param>
        public void SetColorScaleMinMax(float minValue, float maxValue)
        {
            m_shader.SetUniformFloat(GLShaderDefs.MinValueUniform, minValue);
            m_shader.SetUniformFloat(GLShaderDefs.MaxValueUniform, maxValue);
        }

        /// <summary>
        /// Defines the parameters for rendering objects that are invariant of perspective and orientation.
        /// </summary>
        /// <param name="isOrtho">Whether or not the current projection being used is orthographic.</param>
        /// <param name="origin">The origin passed to the shader.</param>
        /// <param name="windowHeight">The current window/canvas height in pixels.</param>
        public void SetInvariantRenderingParams([MarshalAs(UnmanagedType.U1)] Boolean isOrtho, PointF3D origin, int windowHeight)
        {
            m_shader.SetUniformBool(GLShaderDefs.IsOrthoUniform, isOrtho);
            m_shader.SetUniformVector3f(GLShaderDefs.OriginUniform, origin.X, origin.Y, origin.Z);
            m_shader.SetUniformInt(GLShaderDefs.WindowHeightUniform, windowHeight);
        }

        /// <summary>
        /// Converts a point in world space to NDC by multipling it by the current
        /// model/view/projection transform matrix.
        /// </summary>
        /// <param name="point">Point in world space.</param>
        /// <returns>Point in NDC.</returns>
        public PointF3D TransformPointToNDC(PointF3D point)
        {
            // OpenGLCanvasException.Throw is expected to throw, so the transform is never reached
            // with a null matrix.
            if (m_mvp == null)
            {
                OpenGLCanvasException.Throw("Logic error - MVP not yet assigned.");
            }
            return m_mvp.Transform(point);
        }

        /// <summary>
        /// The camera sits at the origin of eye space, so the inverse of the model-view transform
        /// applied to (0,0,0) gives its world position.
        /// </summary>
        public PointF3D GetCameraPositionInWorldCoords()
        {
            if (m_mv == null)
            {
                OpenGLCanvasException.Throw("Logic error - MV not yet assigned.");
            }

            PointF3D zero = new PointF3D(0f, 0f, 0f);
            return m_mv.InverseTransform(zero);
        }

        /// <summary>
        /// Checks if a point is within the NDC volume.
        /// </summary>
        /// <param name="point">Point in world space.</param>
        /// <returns>If the point is visible in the projection.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean PointIsValid(PointF3D point)
        {
            PointF3D pointNDC = TransformPointToNDC(point);
            // The bounds are strict, so a point exactly on a clip plane counts as not visible.
            return (pointNDC.X > -1.0f && pointNDC.X < 1.0f && pointNDC.Y > -1.0f && pointNDC.Y < 1.0f && pointNDC.Z > -1.0f && pointNDC.Z < 1.0f);
        }

        /// <summary>
        /// Enables the GL depth test, which makes closer geometry occlude further geometry.
        /// </summary>
        public void EnableDepthTest()
        {
            Module1.glEnable(GLDef.GL_DEPTH_TEST);
        }

        /// <summary>
        /// Disables the GL depth test.
        /// </summary>
        public void DisableDepthTest()
        {
            Module1.glDisable(GLDef.GL_DEPTH_TEST);
        }

        /// <summary>
        /// Fills a rectangle with the given text.
        /// </summary>
        /// <param name="position">The position of the lower-left corner of the rectangle.</param>
        /// <param name="color">The color of the text.</param>
        /// <param name="font">Text font.</param>
        /// <param name="text">Text to render.</param>
        public void RenderText(PointF3D position, Color color, Font font, string text)
        {
            SizeF offset = new SizeF(0.0f, 0.0f);
            // Text with no offset is anchored bottom-left and has a background by default.
            RenderText(position,color,font,text,TextAnchorType.BottomLeft,offset,true);           
        }

        /// <summary>
        /// Fills a rectangle with the given text.
        /// </summary>
        /// <param name="position">The position of the lower-left corner of the rectangle.</param>
        /// <param name="color">The color of the text.</param>
        /// <param name="font">Text font.</param>
        /// <param name="text">Text to render.</param>
        /// <param name="offset">A 2D pixel-space displacement.</param>
        public void RenderText(PointF3D position, Color color, Font font, string text, SizeF offset)
        {
            RenderText(position, color, font, text, TextAnchorType.BottomLeft, offset, true);
        }

        /// <summary>
        /// Fills a rectangle with the given text.
        /// </summary>
        /// <param name="position">The anchor position of the rectangle.</param>
        /// <param name="color">The color of the text.</param>
        /// <param name="font">Text font.</param>
        /// <param name="text">Text to render.</param>
        /// <param name="anchor">The anchor corner of the text bounding rectangle.</param>
        public void RenderText(PointF3D position, Color color, Font font, string text, TextAnchorType anchor)
        {
            SizeF offset = new SizeF(0.0f, 0.0f);
            RenderText(position, color, font, text, anchor, offset, true);
        }

        /// <summary>
        /// Fills a rectangle with the given text.
        /// </summary>
        /// <param name="position">The anchor position of the rectangle.</param>
        /// <param name="color">The color of the text.</param>
        /// <param name="font">Text font.</param>
        /// <param name="text">Text to render.</param>
        /// <param name="anchor">The anchor corner of the text bounding rectangle.</param>
        /// <param name="drawBackround">Whether to draw a background behind the text.</param>
        public void RenderText(PointF3D position, Color color, Font font, string text, TextAnchorType anchor, [MarshalAs(UnmanagedType.U1)] Boolean drawBackround)
        {
            SizeF offset = new SizeF(0.0f, 0.0f);
            RenderText(position, color, font, text, anchor, offset, drawBackround);
        }

        /// <summary>
        /// Draws a line between two endpoints.
        /// </summary>
        /// <param name="startPosition"></param>
        /// <param name="endPosition"></param>
        /// <param name="color"></param>
        /// <param name="width"></param>
        /// <param name="stipple"></param>
        public void RenderLine(PointF3D startPosition, PointF3D endPosition, Color color, float width, [MarshalAs(UnmanagedType.U1)] Boolean stipple)
        {
            float[] vertices=new float[6];
            vertices[0]=startPosition.X;
            vertices[1]=startPosition.Y;
            vertices[2]=startPosition.Z;
            vertices[3]=endPosition.X;
            vertices[4]=endPosition.Y;
            vertices[5]=endPosition.Z;

            // Stipple is enabled only for this segment and switched off afterwards, so it does not
            // leak into later lines.
            if(stipple)
            {
                Module1.glEnable(GLDef.GL_LINE_STIPPLE);
            }

            Module1.glLineWidth(width);
            Module1.glColor4f((float)color.R/(float)byte.MaxValue,(float)color.G/(float)byte.MaxValue,(float)color.B/(float)byte.MaxValue,(float)color.A/(float)byte.MaxValue);
            // The shared VBO is resized for every draw, so each call replaces whatever geometry
            // the previous call left.
            VBO.Reallocate(vertices.Length);
            VBO.LoadVertices(vertices,3,0);
            VBO.Render(GLPrimitiveType.Segments);

            if(stipple)
            {
                Module1.glDisable(GLDef.GL_LINE_STIPPLE);
            }
        }

        /// <summary>
        /// Draws a line along a vector. A one-directional vector gets an arrow tip at its end;
        /// a bi-directional one is drawn as a line through the start position without a tip.
        /// </summary>
        /// <param name="startPosition"></param>
        /// <param name="vector"></param>
        /// <param name="color"></param>
        /// <param name="width"></param>
        /// <param name="bidirectional"></param>
        /// <param name="arrowTipSize"></param>
        public unsafe void RenderVector(PointF3D startPosition, PointF3D vector, Color color, float width, [MarshalAs(UnmanagedType.U1)] Boolean bidirectional, float arrowTipSize)
        {
            // A zero vector draws nothing at all; it would give no direction, and normalizing it
            // for the tip would divide by zero.
            if(vector.X!=0.0f || vector.Y!=0.0f || vector.Z!=0.0f)
            {
                PointF3D endPosition=startPosition+vector;

                float[] vertices;
                uint[] indices;

                //Line
                RenderLine(bidirectional ? startPosition-vector : startPosition,endPosition,color,width,false);

                //Tip - base 3-gon pyramid
                if(!bidirectional)
                {
                    // The tip is built around the origin and moved to the line end by the shader.
                    // InvariantScale keeps it the same on-screen size at any zoom.
                    m_shader.SetUniformVector3f(GLShaderDefs.PositionOffsetUniform,endPosition.X,endPosition.Y,endPosition.Z);
                    m_shader.SetUniformFloat(GLShaderDefs.ModelScaleUniform,arrowTipSize);
                    m_shader.SetUniformBool(GLShaderDefs.InvariantScaleUniform,true);

                    PointF3D ve=vector.Normalize();

                    PointF3D u;

                    float veX=ve.X;
                    float veZ;
                    // Picks a helper axis that is never near-parallel to the vector. With |x|
                    // above 0.2 the Y axis is used, giving (-z, 0, x); otherwise the X axis is
                    // used, giving (0, -z, y). Either way u is perpendicular to the vector
                    // direction.
                    if(Math.Abs(veX)>0.2f)
                    {
                        veZ=ve.Z;
                        PointF3D ob=new PointF3D(-veZ,0.0f,veX);
                        u=ob.Normalize();
                    }
                    else
                    {
                        veZ=ve.Z;
                        PointF3D ob=new PointF3D(0.0f,-veZ,ve.Y);
                        u=ob.Normalize();
                    }

                    float uZ;
                    float uY=u.Y;
                    float uX=u.X;
                    float veY=ve.Y;
                    uZ=u.Z;
                    // t is the cross product u x ve, so ve, u and t are mutually perpendicular.
                    // For ve = (1,0,0), u = (0,0,1) and t = (0,1,0).
                    PointF3D t=new PointF3D(uY*veZ-uZ*veY,uZ*veX-uX*veZ,uX*veY-uY*veX);

                    // The apex sits 3 model units along the direction and the four base corners
                    // sit 1 unit out, so the tip is three times as long as its half-width before
                    // the model scale is applied.
                    PointF3D tip=ve*3.0f;

                    vertices=new float[15];
                    vertices[0]=tip.X;
                    vertices[1]=tip.Y;
                    vertices[2]=tip.Z;
                    vertices[3]=uX;
                    vertices[4]=uY;
                    vertices[5]=uZ;
                    vertices[6]=-uX;
                    vertices[7]=-uY;
                    vertices[8]=-uZ;
                    float tX=t.X;
                    vertices[9]=tX;
                    float tY=t.Y;
                    vertices[10]=tY;
                    float tZ=t.Z;
                    vertices[11]=tZ;
                    vertices[12]=-tX;
                    vertices[13]=-tY;
                    vertices[14]=-tZ;

                    // Four side faces run from the base corners to the apex (index 0), and two
                    // triangles close the base of corners 1 to 4. Winding matters because back
                    // faces are culled, so a reordered triangle would vanish.
                    indices=new uint[18];
                    indices[0]=1u;
                    indices[1]=3u;
                    indices[2]=4u;
                    indices[3]=4u;
                    indices[4]=3u;
                    indices[5]=2u;
                    indices[6]=1u;
                    indices[7]=4u;
                    indices[8]=0u;
                    indices[9]=3u;
                    indices[10]=1u;
                    indices[11]=0u;
                    indices[12]=2u;
                    indices[13]=3u;
                    indices[14]=0u;
                    indices[15]=4u;
                    indices[16]=2u;
                    indices[17]=0u;

                    VBO.Reallocate(vertices.Length);
                    VBO.LoadVertices(vertices,3,0);
                    EBO.LoadIndices(indices);
                    // The element buffer draws from the bound vertex buffer, so the VBO must be
                    // active around EBO.Render and is released afterwards.
                    VBO.Activate();
                    EBO.Render(GLPrimitiveType.Triangles);
                    VBO.Deactivate();

                    // Offset, scale and the invariant flag are shared shader state. They must be
                    // put back to their identity values, or every later draw would be moved and
                    // scaled like the tip.
                    m_shader.SetUniformVector3f(GLShaderDefs.PositionOffsetUniform,0.0f,0.0f,0.0f);
                    m_shader.SetUniformFloat(GLShaderDefs.ModelScaleUniform,1.0f);
                    m_shader.SetUniformBool(GLShaderDefs.InvariantScaleUniform,false);
                }
            }
        }

        /// <summary>
        /// Draws a cross of three axis-aligned lines centered at the specified position,
        /// with a size that is invariant of the current perspective.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="size"></param>
        /// <param name="width"></param>
        /// <param name="color"></param>
        public unsafe void RenderInvariantCross(PointF3D position, float size, float width, Color color)
        {
            float[] vertices={-1.0f,0.0f,0.0f, 1.0f,0.0f,0.0f, 0.0f,-1.0f,0.0f, 0.0f,1.0f,0.0f, 0.0f,0.0f,-1.0f, 0.0f,0.0f,1.0f};

            // The unit cross spans -1 to 1 on each axis. The shader moves it to the given position
            // and scales it by size independent of perspective, so its on-screen size stays fixed.
            m_shader.SetUniformVector3f(GLShaderDefs.PositionOffsetUniform,position.X,position.Y,position.Z);
            m_shader.SetUniformFloat(GLShaderDefs.ModelScaleUniform,size);
            m_shader.SetUniformBool(GLShaderDefs.InvariantScaleUniform,true);

            Module1.glLineWidth(width);
            Module1.glColor4f((float)color.R/(float)byte.MaxValue,(float)color.G/(float)byte.MaxValue,(float)color.B/(float)byte.MaxValue,(float)color.A/(float)byte.MaxValue);
            VBO.Reallocate(vertices.Length);
            VBO.LoadVertices(vertices,3,0);
            VBO.Render(GLPrimitiveType.Segments);

            // Puts the shared transform uniforms back to identity so later draws are not offset or
            // scaled.
            m_shader.SetUniformVector3f(GLShaderDefs.PositionOffsetUniform,0.0f,0.0f,0.0f);
            m_shader.SetUniformFloat(GLShaderDefs.ModelScaleUniform,1.0f);
            m_shader.SetUniformBool(GLShaderDefs.InvariantScaleUniform,false);
        }

        /// <summary>
        /// Draws a rectangle that starts at <paramref name="position"/>, and extends 
        /// <paramref name="height"/> in Y and <paramref name="depth"/> in Z.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="height"></param>
        /// <param name="depth"></param>
        /// <param name="color"></param>
        /// <param name="reverseOrder"></param>
        public void RenderXAlignedOrthoQuad(PointF3D position, float height, float depth, Color color, [MarshalAs(UnmanagedType.U1)] Boolean reverseOrder)
        {
            float[] vertices;
            // Both orders give the same four corners. Only the quad-strip vertex order changes,
            // which flips the winding and so decides which side survives back-face culling.
            if(reverseOrder)
            {
                vertices=new float[12];
                vertices[0]=position.X;
                vertices[1]=position.Y;
                vertices[2]=position.Z;
                vertices[3]=position.X;
                vertices[4]=position.Y;
                vertices[5]=position.Z+depth;
                vertices[6]=position.X;
                vertices[7]=position.Y+height;
                vertices[8]=position.Z;
                vertices[9]=position.X;
                vertices[10]=position.Y+height;
                vertices[11]=position.Z+depth;
            }
            else
            {
                vertices=new float[12];
                vertices[0]=position.X;
                vertices[1]=position.Y;
                vertices[2]=position.Z;
                vertices[3]=position.X;
                vertices[4]=position.Y+height;
                vertices[5]=position.Z;
                vertices[6]=position.X;
                vertices[7]=position.Y;
                vertices[8]=position.Z+depth;
                vertices[9]=position.X;
                vertices[10]=position.Y+height;
                vertices[11]=position.Z+depth;
            }

            Module1.glColor4f((float)color.R/(float)byte.MaxValue,(float)color.G/(float)byte.MaxValue,(float)color.B/(float)byte.MaxValue,(float)color.A/(float)byte.MaxValue);
            VBO.Reallocate(vertices.Length);
            VBO.LoadVertices(vertices,3,0);
            VBO.Render(GLPrimitiveType.QuadStrip);
        }

        /// <summary>
        /// Draws a rectangle that starts at <paramref name="position"/>, and extends 
        /// <paramref name="width"/> in X and <paramref name="depth"/> in Z.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="width"></param>
        /// <param name="depth"></param>
        /// <param name="color"></param>
        /// <param name="reverseOrder"></param>
        public void RenderYAlignedOrthoQuad(PointF3D position, float width, float depth, Color color, [MarshalAs(UnmanagedType.U1)] Boolean reverseOrder)
        {
            float[] vertices;
            // Swapping the corner order flips the facing side that survives back-face culling.
            if(reverseOrder)
            {
                vertices=new float[12];
                vertices[0]=position.X;
                vertices[1]=position.Y;
                vertices[2]=position.Z;
                vertices[3]=position.X+width;
                vertices[4]=position.Y;
                vertices[5]=position.Z;
                vertices[6]=position.X;
                vertices[7]=position.Y;
                vertices[8]=position.Z+depth;
                vertices[9]=position.X+width;
                vertices[10]=position.Y;
                vertices[11]=position.Z+depth;
            }
            else
            {
                vertices=new float[12];
                vertices[0]=position.X;
                vertices[1]=position.Y;
                vertices[2]=position.Z;
                vertices[3]=position.X;
                vertices[4]=position.Y;
                vertices[5]=position.Z+depth;
                vertices[6]=position.X+width;
                vertices[7]=position.Y;
                vertices[8]=position.Z;
                vertices[9]=position.X+width;
                vertices[10]=position.Y;
                vertices[11]=position.Z+depth;
            }

            Module1.glColor4f((float)color.R/(float)byte.MaxValue,(float)color.G/(float)byte.MaxValue,(float)color.B/(float)byte.MaxValue,(float)color.A/(float)byte.MaxValue);
            VBO.Reallocate(vertices.Length);
            VBO.LoadVertices(vertices,3,0);
            VBO.Render(GLPrimitiveType.QuadStrip);
        }

        /// <summary>
        /// Draws a rectangle that starts at <paramref name="position"/>, and extends 
        /// <paramref name="width"/> in X and <paramref name="height"/> in Y.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="color"></param>
        /// <param name="reverseOrder"></param>
        public void RenderZAlignedOrthoQuad(PointF3D position, float width, float height, Color color, [MarshalAs(UnmanagedType.U1)] Boolean reverseOrder)
        {
            float[] vertices;
            // Swapping the corner order flips the facing side that survives back-face culling.
            if(reverseOrder)
            {
                vertices=new float[12];
                vertices[0]=position.X;
                vertices[1]=position.Y;
                vertices[2]=position.Z;
                vertices[3]=position.X;
                vertices[4]=position.Y+height;
                vertices[5]=position.Z;
                vertices[6]=position.X+width;
                vertices[7]=position.Y;
                vertices[8]=position.Z;
                vertices[9]=position.X+width;
                vertices[10]=position.Y+height;
                vertices[11]=position.Z;
            }
            else
            {
                vertices=new float[12];
                vertices[0]=position.X;
                vertices[1]=position.Y;
                vertices[2]=position.Z;
                vertices[3]=position.X+width;
                vertices[4]=position.Y;
                vertices[5]=position.Z;
                vertices[6]=position.X;
                vertices[7]=position.Y+height;
                vertices[8]=position.Z;
                vertices[9]=position.X+width;
                vertices[10]=position.Y+height;
                vertices[11]=position.Z;
            }

            Module1.glColor4f((float)color.R/(float)byte.MaxValue,(float)color.G/(float)byte.MaxValue,(float)color.B/(float)byte.MaxValue,(float)color.A/(float)byte.MaxValue);
            VBO.Reallocate(vertices.Length);
            VBO.LoadVertices(vertices,3,0);
            VBO.Render(GLPrimitiveType.QuadStrip);
        }

        /// <summary>
        /// Draws stippled grid lines on the X-aligned surface that contains <paramref name="position"/>.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="box"></param>
        /// <param name="yLength"></param>
        /// <param name="yCuts"></param>
        /// <param name="zLength"></param>
        /// <param name="zCuts"></param>
        /// <param name="color"></param>
        /// <param name="width"></param>
        /// <param name="omitCutsNearZero"></param>
        public void RenderXAlignedGrid(PointF3D position, RectangleF3D box, float yLength, int yCuts, float zLength, int zCuts, Color color, float width, [MarshalAs(UnmanagedType.U1)] Boolean omitCutsNearZero)
        {
            if(yCuts > 0)
            {
                // The box is split into yCuts equal steps, with yCuts + 1 lines including both
                // edges. A box from 0 to 10 with 5 cuts gives lines at 0, 2, 4, 6, 8 and 10. Zero
                // or negative cuts draw nothing in that direction.
                float cutSizeY=(float)(box.SizeY/(double)yCuts);
                for(int cutY=0;cutY<=yCuts;cutY++)
                {
                    float absoluteY=(float)(box.Y+cutY*cutSizeY);
                    // When omitting is on, lines within ±10% of yLength from zero are skipped.
                    // With yLength 10, a line at 0.5 is dropped and a line at 2 is kept.
                    if(!omitCutsNearZero || absoluteY<-yLength*0.1f || absoluteY>yLength*0.1f)
                    {
                        PointF3D end=new PointF3D(position.X,absoluteY,position.Z+zLength);
                        PointF3D start=new PointF3D(position.X,absoluteY,position.Z);
                        RenderLine(start,end,color,width,true);
                    }
                }
            }

            if(zCuts > 0)
            {
                // The Z lines use the same even split as Y, and the same ±10% of zLength band
                // around zero.
                float cutSizeZ=(float)(box.SizeZ/(double)zCuts);
                for(int cutZ=0;cutZ<=zCuts;cutZ++)
                {
                    float absoluteZ=(float)(box.Z+cutZ*cutSizeZ);
                    if(!omitCutsNearZero || absoluteZ<-zLength*0.1f || absoluteZ>zLength*0.1f)
                    {
                        PointF3D end=new PointF3D(position.X,position.Y+yLength,absoluteZ);
                        PointF3D start=new PointF3D(position.X,position.Y,absoluteZ);
                        RenderLine(start,end,color,width,true);
                    }
                }
            }
        }

        /// <summary>
        /// Draws stippled grid lines on the Y-aligned surface that contains <paramref name="position"/>.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="box"></param>
        /// <param name="xLength"></param>
        /// <param name="xCuts"></param>
        /// <param name="zLength"></param>
        /// <param name="zCuts"></param>
        /// <param name="color"></param>
        /// <param name="width"></param>
        /// <param name="omitCutsNearZero"></param>
        public void RenderYAlignedGrid(PointF3D position, RectangleF3D box, float xLength, int xCuts, float zLength, int zCuts, Color color, float width, [MarshalAs(UnmanagedType.U1)] Boolean omitCutsNearZero)
        {
            if(xCuts > 0)
            {
                // The X lines use an even split with xCuts + 1 lines. The same ±10% of the axis
                // length band around zero is skipped when omitting is on.
                float cutSizeX=(float)(box.SizeX/(double)xCuts);
                for(int cutX=0;cutX<=xCuts;cutX++)
                {
                    float absoluteX=(float)(box.X+cutX*cutSizeX);
                    if(!omitCutsNearZero || absoluteX<-xLength*0.1f || absoluteX>xLength*0.1f)
                    {
                        PointF3D end=new PointF3D(absoluteX,position.Y,position.Z+zLength);
                        PointF3D start=new PointF3D(absoluteX,position.Y,position.Z);
                        RenderLine(start,end,color,width,true);
                    }
                }
            }

            if(zCuts > 0)
            {
                float cutSizeZ=(float)(box.SizeZ/(double)zCuts);
                for(int cutZ=0;cutZ<=zCuts;cutZ++)
                {
                    float absoluteZ=(float)(box.Z+cutZ*cutSizeZ);
                    if(!omitCutsNearZero || absoluteZ<-zLength*0.1f || absoluteZ>zLength*0.1f)
                    {
                        PointF3D end=new PointF3D(position.X+xLength,position.Y,absoluteZ);
                        PointF3D start=new PointF3D(position.X,position.Y,absoluteZ);
                        RenderLine(start,end,color,width,true);
                    }
                }
            }
        }

        /// <summary>
        /// Draws stippled grid lines on the Z-aligned surface that contains <paramref name="position"/>.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="box"></param>
        /// <param name="xLength"></param>
        /// <param name="xCuts"></param>
        /// <param name="yLength"></param>
        /// <param name="yCuts"></param>
        /// <param name="color"></param>
        /// <param name="width"></param>
        /// <param name="omitCutsNearZero"></param>
        public void RenderZAlignedGrid(PointF3D position, RectangleF3D box, float xLength, int xCuts, float yLength, int yCuts, Color color, float width, [MarshalAs(UnmanagedType.U1)] Boolean omitCutsNearZero)
        {
            if(xCuts > 0)
            {
                // The X lines use an even split with xCuts + 1 lines. The same ±10% of the axis
                // length band around zero is skipped when omitting is on.
                float cutSizeX=(float)(box.SizeX/(double)xCuts);
                for(int cutX=0;cutX<=xCuts;cutX++)
                {
                    float absoluteX=(float)(box.X+cutX*cutSizeX);
                    if(!omitCutsNearZero || absoluteX<-xLength*0.1f || absoluteX>xLength*0.1f)
                    {
                        PointF3D end=new PointF3D(absoluteX,position.Y+yLength,position.Z);
                        PointF3D start=new PointF3D(absoluteX,position.Y,position.Z);
                        RenderLine(start,end,color,width,true);
                    }
                }
            }

            if(yCuts > 0)
            {
                float cutSizeY=(float)(box.SizeY/(double)yCuts);
                for(int cutY=0;cutY<=yCuts;cutY++)
                {
                    float absoluteY=(float)(box.Y+cutY*cutSizeY);
                    if(!omitCutsNearZero || absoluteY<-yLength*0.1f || absoluteY>yLength*0.1f)
                    {
                        PointF3D end=new PointF3D(position.X+xLength,absoluteY,position.Z);
                        PointF3D start=new PointF3D(position.X,absoluteY,position.Z);
                        RenderLine(start,end,color,width,true);
                    }
                }
            }
        }

        /// <summary>
        /// Draws an axis line from <paramref name="lineStartPosition"/> along <paramref name="direction"/>,
        /// value labels at evenly spaced cuts, and the axis name.
        /// </summary>
        /// <param name="lineStartPosition">The position the line originates from.</param>
        /// <param name="lineLength">The length of the line.</param>
        /// <param name="textAreaStartPosition">The position of the first value label.</param>
        /// <param name="textAreaLength">The length along which value labels are placed.</param>
        /// <param name="direction">The direction of the axis line and labels.</param>
        /// <param name="cuts">The number of cuts along <paramref name="textAreaLength"/>.</param>
        /// <param name="lineColor">Color of the line.</param>
        /// <param name="lineWidth">Width of the line in pixels.</param>
        /// <param name="textColor">Color of the value labels.</param>
        /// <param name="textFont">Font to use for all labels.</param>
        /// <param name="axisName">Displayed label for this axis.</param>
        /// <param name="axisNameColor">Color of the axis label.</param>
        /// <param name="nameIsAtStart">Whether the axis name is drawn at the start or at the end of the line.</param>
        /// <param name="omitCutsNearZero">Whether to skip value labels near the origin.</param>
        /// <param name="labelValueMultiplier">The factor by which to multiply the label value before converting it to a string.</param>
        /// <param name="labelFormat">String format to use for all label text, compatible with <see cref="float.ToString(string)"/>.</param>
        public void RenderLabeledAxisLine(PointF3D lineStartPosition, float lineLength, PointF3D textAreaStartPosition, float textAreaLength, PointF3D direction, int cuts, Color lineColor, float lineWidth, Color textColor, Font textFont, string axisName, Color axisNameColor, [MarshalAs(UnmanagedType.U1)] Boolean nameIsAtStart, [MarshalAs(UnmanagedType.U1)] Boolean omitCutsNearZero, float labelValueMultiplier, string labelFormat)
        {
            PointF3D lineLengthScaledDirection = direction * lineLength;
            PointF3D lineEndPosition = lineStartPosition + lineLengthScaledDirection;
            //Draw the line
            RenderLine(lineStartPosition,lineEndPosition,lineColor,lineWidth,false);

            //Draw the labels next to the cuts
            if(cuts > 0 && !m_hideLabels)
            {
                // Labels are spaced along direction at textAreaLength / cuts, with cuts + 1 labels
                // in total. Direction is used unnormalized, so its length also scales the spacing.
                float cutLength=(float)(textAreaLength/(double)cuts);
                for(int cut=0;cut<=cuts;cut++)
                {
                    //Text world position
                    PointF3D cutTextStartPosition;
                    //Get label values
                    float cutText;

                    PointF3D positionOffset = direction * cutLength * cut;
                    cutTextStartPosition = textAreaStartPosition + positionOffset; 

                    if(omitCutsNearZero)
                    {
                        //Ignore cuts near the origin
                        double cutTextRelOffsetX = cutTextStartPosition.X * direction.X;
                        // A label is skipped only when all three of its projected components lie
                        // within ±10% of lineLength. A label therefore has to sit near the origin
                        // on every axis to be dropped.
                        float epsilon = 0.1f * lineLength;
                        if(cutTextRelOffsetX >= -epsilon && cutTextRelOffsetX <= epsilon)
                        {
                            double cutTextRelOffsetY = cutTextStartPosition.Y * direction.Y;
                            if(cutTextRelOffsetY >= -epsilon && cutTextRelOffsetY <= epsilon)
                            {
                                double cutTextRelOffsetZ = cutTextStartPosition.Z * direction.Z;
                                if(cutTextRelOffsetZ >= -epsilon && cutTextRelOffsetZ <= epsilon)
                                {
                                    continue;
                                }
                            }
                        }
                    }

                    //Render label for present position
                    cutText = (float)(((double)cutTextStartPosition.Y * direction.Y + (double)cutTextStartPosition.X * direction.X + (double)cutTextStartPosition.Z * direction.Z) * labelValueMultiplier);
                    RenderText(cutTextStartPosition,textColor,textFont,cutText.ToString(labelFormat));
                }
                //Draw the name of the axis
                if(nameIsAtStart)
                {
                    RenderText(lineStartPosition,axisNameColor,textFont,axisName,TextAnchorType.TopRight);
                }
                else
                {
                    RenderText(lineEndPosition,axisNameColor,textFont,axisName,TextAnchorType.TopRight);
                }
            }
        }

        /// <summary>
        /// Draws a cloud of points at the specified 3D positions using <see cref="GLPrimitiveType.Points"/>.
        /// </summary>
        /// <param name="positions">Array of 3-D vertex coordinates.</param>
        /// <param name="color">The color of all points.</param>
        /// <param name="pointSize">The diameter of all points in pixels, where 0.0f is invalid.</param>
        public void RenderPointCloud(float[] positions, Color color, float pointSize)
        {
            // A null or empty position array draws nothing and skips the size checks.
            if(positions != null)
            {
                int posLen = positions.Length;
                if(posLen > 0)
                {
                    //Check data validity
                    if(posLen % 3 != 0)
                    {
                        // Positions are packed as x,y,z triples, so any other length has no vertex
                        // mapping.
                        throw new ArgumentException("positions->Length % 3 != 0");
                    }
                    if(pointSize <= 0.0f)
                    {
                        throw new ArgumentException("pointSize <= 0.0f");
                    }

                    //Set color
                    Module1.glColor4f((float)color.R / (float)byte.MaxValue,(float)color.G / (float)byte.MaxValue,(float)color.B / (float)byte.MaxValue,(float)color.A / (float)byte.MaxValue);
                    //Set point size
                    Module1.glPointSize(pointSize);
                    //Load data into VBO
                    VBO.Reallocate(positions.Length);
                    VBO.LoadVertices(positions,3,0);
                    //Render
                    VBO.Render(GLPrimitiveType.Points);
                }
            }
        }

        /// <summary>
        /// Draws a cloud of points at the specified 3D positions using <see cref="GLPrimitiveType.Points"/>, mapping values to the current color scale.
        /// </summary>
        /// <param name="positions">Array of 3-D vertex coordinates.</param>
        /// <param name="values">Data values corresponding to each vertex in <paramref name="positions"/>.</param>
        /// <param name="pointSize">The diameter of all points in pixels, where 0.0f is invalid.</param>
        public unsafe void RenderValuedPointCloud(float[] positions, float[] values, float pointSize)
        {
            if(positions != null)
            {
                int posLen=positions.Length;
                if(posLen > 0)
                {
                    //Check for data validity
                    if(posLen % 3 != 0)
                    {
                        throw new ArgumentException("positions->Length % 3 != 0");
                    }
                    // Exactly one value is required per vertex. The values are stored right after
                    // the positions in the same buffer.
                    if(posLen / 3 != values.Length)
                    {
                        throw new ArgumentException("positions->Length / 3 != values->Length");
                    }
                    if(pointSize <= 0.0f)
                    {
                        throw new ArgumentException("pointSize <= 0.0f");
                    }
                    //Set point size
                    Module1.glPointSize(pointSize);
                    //Tell shader to map value->color
                    m_shader.SetUniformBool(GLShaderDefs.MapColorUniform,true);
                    //Tell shader to force opacity
                    m_shader.SetUniformBool(GLShaderDefs.ForceOpacityUniform,true);
                    //Get 'value' attribute location
                    uint valAtt=m_shader.GetAttributeLocation(GLShaderDefs.ValueAttribute);
                    //Load data into VBO
                    VBO.Reallocate(positions.Length+values.Length);
                    VBO.LoadVertices(positions,3,0);
                    // The value attribute starts at offset positions.Length, right after the
                    // position block. The reallocation above must cover both blocks.
                    VBO.LoadVertexAttribs(values,1,positions.Length,valAtt);
                    //Render
                    VBO.Render(GLPrimitiveType.Points);
                    //Turn off color mapping
                    m_shader.SetUniformBool(GLShaderDefs.MapColorUniform,false);
                    //Turn off forced opacity
                    m_shader.SetUniformBool(GLShaderDefs.ForceOpacityUniform,false);
                }
            }
        }

        /// <summary>
        /// Renders triangles based on indexed vertex positions with manual coloring.
        /// </summary>
        /// <param name="positions">Array of 3-D vertex coordinates.</param>
        /// <param name="indices">Array of vertex indices to render.</param>
        /// <param name="color">The color to use for the triangle faces.</param>
        /// <param name="renderAsMesh">Whether or not to render the triangles as edges only.</param>
        public void RenderTriangles(float[] positions, uint[] indices, Color color, [MarshalAs(UnmanagedType.U1)] Boolean renderAsMesh)
        {
            // The arrays are dereferenced with no null check, so null positions or indices throw
            // here rather than drawing nothing.
            if(positions.Length != 0 && indices.Length != 0)
            {
                //Set color
                Module1.glColor4f(color.R/(float)byte.MaxValue,color.G/(float)byte.MaxValue,color.B/(float)byte.MaxValue,color.A/(float)byte.MaxValue);
                //Turn off backface culling to allow irregular surfaces
                Module1.glDisable(GLDef.GL_CULL_FACE);
                //If mesh, set line width and polygon mode
                if(renderAsMesh)
                {
                    // The mesh line width stays at 0.5 after the call; only the polygon mode is
                    // reset to fill.
                    Module1.glLineWidth(0.5f);
                    Module1.glPolygonMode(GLDef.GL_FRONT_AND_BACK,GLDef.GL_LINE);
                }
                //Load data into VBO/EBO
                VBO.Reallocate(positions.Length);
                VBO.LoadVertices(positions,3,0);
                EBO.LoadIndices(indices);
                //Render with current shader
                VBO.Activate();
                EBO.Render(GLPrimitiveType.Triangles);
                VBO.Deactivate();
                //Go back to default face culling
                Module1.glEnable(GLDef.GL_CULL_FACE);
                if(renderAsMesh)
                {
                    //Set back to fill
                    Module1.glPolygonMode(GLDef.GL_FRONT_AND_BACK,GLDef.GL_FILL);
                }
            }
        }

        /// <summary>
        /// Renders triangles based on indexed vertex positions from the currently-set image.
        /// </summary>
        /// <param name="positions">Array of 3-D vertex coordinates.</param>
        /// <param name="texCoords">Array of corresponding texture coordinates in the range [0-1].</param>
        /// <param name="indices">Array of vertex indices to render.</param>
        public unsafe void RenderTexturedTriangles(float[] positions, float[] texCoords, uint[] indices)
        {
            int posLen=positions.Length;
            if(posLen > 0 && indices.Length > 0)
            {
                //Check data validity
                if(posLen / 3 != texCoords.Length / 2)
                {
                    throw new ArgumentException("positions->Length / 3 != texCoords->Length / 2");
                }
                //Tell shader to map texture coords
                m_shader.SetUniformBool(GLShaderDefs.MapTextureUniform,true);
                //Turn off backface culling to allow irregular surfaces
                Module1.glDisable(GLDef.GL_CULL_FACE);
                //Load positions, texCoords into VBO and indices into EBO
                VBO.Reallocate(positions.Length+texCoords.Length);
                VBO.LoadVertices(positions,3,0);
                // Texture coordinates follow the positions in the shared buffer, starting at
                // offset positions.Length.
                VBO.LoadTextureCoords(texCoords,positions.Length);
                EBO.LoadIndices(indices);
                //Render
                VBO.Activate();
                EBO.Render(GLPrimitiveType.Triangles);
                VBO.Deactivate();
                //Go back to default face culling
                Module1.glEnable(GLDef.GL_CULL_FACE);
                //Turn off texture coord mapping
                m_shader.SetUniformBool(GLShaderDefs.MapTextureUniform,false);
            }
        }

        /// <summary>
        /// Renders triangles based on indexed vertex positions from the currently-set color scale.
        /// </summary>
        /// <param name="positions">Array of 3-D vertex coordinates.</param>
        /// <param name="values">Data values corresponding to each vertex in <paramref name="positions"/>.</param>
        /// <param name="indices">Array of vertex indices to render.</param>
        public unsafe void RenderValuedTriangles(float[] positions, float[] values, uint[] indices, [MarshalAs(UnmanagedType.U1)] Boolean forceOpacity, [MarshalAs(UnmanagedType.U1)] Boolean renderAsMesh)
        {
            int posLen=positions.Length;
            if(posLen > 0 && indices.Length > 0)
            {
                //Check data validity
                if(posLen / 3 != values.Length)
                {
                    throw new ArgumentException("positions->Length / 3 != values->Length");
                }

                //Tell shader to force opacity
                if(forceOpacity)
                {
                    m_shader.SetUniformBool(GLShaderDefs.ForceOpacityUniform,true);
                }

                //Tell shader to map value->color
                m_shader.SetUniformBool(GLShaderDefs.MapColorUniform,true);
                //Turn off backface culling to allow irregular surfaces
                Module1.glDisable(GLDef.GL_CULL_FACE);
                //If mesh, set line width and polygon mode
                if(renderAsMesh)
                {
                    Module1.glLineWidth(0.5f);
                    Module1.glPolygonMode(GLDef.GL_FRONT_AND_BACK,GLDef.GL_LINE);
                }
                //Get 'value' attribute location
                uint valAtt=m_shader.GetAttributeLocation(GLShaderDefs.ValueAttribute);
                //Load positions and values into VBO, indices into EBO
                VBO.Reallocate(positions.Length+values.Length);
                VBO.LoadVertices(positions,3,0);
                VBO.LoadVertexAttribs(values,1,positions.Length,valAtt);
                EBO.LoadIndices(indices);
                //Render
                VBO.Activate();
                EBO.Render(GLPrimitiveType.Triangles);
                VBO.Deactivate();
                //Go back to default face culling
                Module1.glEnable(GLDef.GL_CULL_FACE);
                if(renderAsMesh)
                {
                    //Set back to fill
                    Module1.glPolygonMode(GLDef.GL_FRONT_AND_BACK,GLDef.GL_FILL);
                }
                //Turn off color mapping
                m_shader.SetUniformBool(GLShaderDefs.MapColorUniform,false);
                //Turn off forced opacity
                m_shader.SetUniformBool(GLShaderDefs.ForceOpacityUniform,false);
            }
        }

        /// <summary>
        /// Renders triangles based on indexed vertex positions and texture coordinates from the currently-set color scale
        /// and image.
        /// </summary>
        /// <param name="positions">Array of 3-D vertex coordinates.</param>
        /// <param name="texCoords">Array of corresponding texture coordinates in the range [0-1].</param>
        /// <param name="values">Data values corresponding to each vertex in <paramref name="positions"/>.</param>
        /// <param name="indices">Array of vertex indices to render.</param>
        public unsafe void RenderTexturedAndValuedTriangles(float[] positions, float[] texCoords, float[] values, uint[] indices)
        {
            int posLen=positions.Length;
            if(posLen > 0 && indices.Length > 0)
            {
                // The vertex count must match both the texture pair count and the value count. The
                // buffer holds positions, then texCoords, then values, one after another.
                int numPos=posLen / 3;
                if(numPos != texCoords.Length / 2)
                {
                    throw new ArgumentException("positions->Length / 3 != texCoords->Length / 2");
                }
                if(numPos != values.Length)
                {
                    throw new ArgumentException("positions->Length / 3 != values->Length");
                }
                //Tell shader to map texture coords
                m_shader.SetUniformBool(GLShaderDefs.MapTextureUniform,true);
                //Tell shader to map value->color
                m_shader.SetUniformBool(GLShaderDefs.MapColorUniform,true);
                //Turn off backface culling to allow irregular surfaces
                Module1.glDisable(GLDef.GL_CULL_FACE);

                //Get 'value' attribute location
                uint valAtt=m_shader.GetAttributeLocation(GLShaderDefs.ValueAttribute);
                //Load positions, texCoords and values into VBO and indices into EBO
                VBO.Reallocate(positions.Length+texCoords.Length+values.Length);
                VBO.LoadVertices(positions,3,0);
                VBO.LoadTextureCoords(texCoords,positions.Length);
                // The value offset is the combined length of positions and texCoords. With 3
                // vertices, values start at 9 + 6 = 15.
                VBO.LoadVertexAttribs(values,1,positions.Length+texCoords.Length,valAtt);
                EBO.LoadIndices(indices);
                //Render
                VBO.Activate();
                EBO.Render(GLPrimitiveType.Triangles);
                VBO.Deactivate();
                //Go back to default face culling
                Module1.glEnable(GLDef.GL_CULL_FACE);
                //Turn off texture coord mapping
                m_shader.SetUniformBool(GLShaderDefs.MapTextureUniform,false);
                //Turn off color mapping
                m_shader.SetUniformBool(GLShaderDefs.MapColorUniform,false);
            }
        }

        #endregion

        #region Protected Methods

        //Runs on OpenGL thread after rendering begins - after this, OpenGL commands can be issued from this thread
        protected sealed override void Init()
        {
            //Enable back faces to be culled away
            Module1.glEnable(GLDef.GL_CULL_FACE);

            //Cull back faces
            Module1.glCullFace(GLDef.GL_BACK);

            //Enable depth offsetting of filled polygons so edges are drawn on top of their faces
            Module1.glEnable(GLDef.GL_POLYGON_OFFSET_FILL);

            //Set the offset amount
            Module1.glPolygonOffset(1.0f,2.0f);

            //Create shader
            m_shader=new ManagedShader();
            //Contains image, color scale and 3D orientation transform for shaders
            m_shader.RecompileShader(GLShaderDefs.VertexShader,GLShaderDefs.FragmentShader);
            //Use 'our' shader program for this GL render context
            m_shader.ActivateShader();
            //Set default scale to 1.0
            m_shader.SetUniformFloat(GLShaderDefs.ModelScaleUniform,1.0f);

            // The shader and GL state are set up before the base Init runs. Rendering driven from
            // the base then finds the shader active.
            base.Init();
        }

        //Runs on OpenGL thread before rendering ends - clean up
        protected sealed override void Destroy()
        {
            base.Destroy();

            // Destroy can run even if Init never created the shader, so it is null-checked here.
            if(m_shader!=null)
            {
                m_shader.Dispose();
            }
        }
        #endregion

        #region Special methods
        private void ManagedDisposeNativeMethod()
        {
        }

        private void ManagedDisposeMethod()
        {
            ManagedDisposeNativeMethod();
        }

        private void SetInvertColorsUniform()
        {
            // This runs on the GL thread through RunBlocking, because uniforms may only be set
            // while the context is current.
            m_shader.SetUniformBool(GLShaderDefs.InvertColorUniform, m_invertColors);
        }
        #endregion
    }
}
