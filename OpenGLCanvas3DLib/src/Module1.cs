/*
 * Passes GL-style calls with raw uint enumerants on to OpenTK's GL class by casting each value to
 * the matching OpenTK enum type; the calls act on whatever context is current on the calling
 * thread.
 */
using OpenTK.Graphics.OpenGL;

namespace OpenGLCanvas3DLib
{
    /// <summary>
    /// The native OpenGL calls of the 3D lib, served through OpenTK on the context current on the
    /// calling thread.
    /// </summary>
    internal static class Module1
    {
        public static void glColor4f(float red, float green, float blue, float alpha)
        {
            GL.Color4(red, green, blue, alpha);
        }

        public static void glCullFace(uint mode)
        {
            // The cast keeps the number and checks nothing: GLDef.GL_BACK (0x0405) arrives as the
            // CullFaceMode with that value.
            GL.CullFace((CullFaceMode)mode);
        }

        public static void glEnable(uint cap)
        {
            GL.Enable((EnableCap)cap);
        }

        public static void glDisable(uint cap)
        {
            GL.Disable((EnableCap)cap);
        }

        public static void glLineWidth(float width)
        {
            GL.LineWidth(width);
        }

        public static void glPointSize(float size)
        {
            GL.PointSize(size);
        }

        public static void glPolygonMode(uint face, uint mode)
        {
            // Callers pair GLDef values, e.g. GL_FRONT_AND_BACK with GL_LINE for wireframe or
            // GL_FILL for solid faces.
            GL.PolygonMode((MaterialFace)face, (PolygonMode)mode);
        }

        public static void glPolygonOffset(float factor, float units)
        {
            // The offset only acts while GL_POLYGON_OFFSET_FILL is enabled through glEnable.
            GL.PolygonOffset(factor, units);
        }
    }

    /// <summary>
    /// The OpenGL enumerants the 3D lib passes to Module1.
    /// </summary>
    internal static class GLDef
    {
        /// <summary>
        /// Each value equals the OpenGL enumerant of the same name, so Module1's casts reach the
        /// matching OpenTK member.
        /// </summary>
        public const uint GL_BACK = 0x0405;
        public const uint GL_FRONT_AND_BACK = 0x0408;
        public const uint GL_CULL_FACE = 0x0B44;
        public const uint GL_DEPTH_TEST = 0x0B71;
        public const uint GL_LINE_STIPPLE = 0x0B24;
        public const uint GL_LINE = 0x1B01;
        public const uint GL_FILL = 0x1B02;
        public const uint GL_POLYGON_OFFSET_FILL = 0x8037;
    }
}
