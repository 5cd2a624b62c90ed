/*
 * Exposes, through P/Invoke into opengl32.dll, the fixed-function OpenGL entry points and enum
 * values that the 2D rendering service calls directly. These cover point and line size, colour,
 * stencil masking, raster-position text drawing, polygon fill mode and shading. The functions act
 * on whatever OpenGL context is current on the calling thread, so each call must happen while the
 * rendering context is made current.
 */
using System;
using System.Runtime.InteropServices;

namespace OpenGLCanvas2DLib
{
	/// <summary>
	/// Marked unsafe because glCallLists takes a raw void pointer to the array of list names.
	/// </summary>
	internal static unsafe class GL2
	{
		private const string OpenGL32 = "opengl32.dll";

		/// <summary>
		/// Byte-sized to match GLboolean, the type glColorMask and glDepthMask expect.
		/// </summary>
		public const byte GL_FALSE = 0;
		public const byte GL_TRUE = 1;

		/// <summary>
		/// Enum values as defined by the OpenGL headers. GL_ZERO is also used as a stencil
		/// operation that clears the stored value.
		/// </summary>
		public const uint GL_ZERO = 0;
		public const uint GL_CURRENT_BIT = 0x00000001;
		public const uint GL_LIST_BIT = 0x00020000;
		public const uint GL_LESS = 0x0201;
		public const uint GL_NOTEQUAL = 0x0205;
		public const uint GL_ALWAYS = 0x0207;
		public const uint GL_FRONT_AND_BACK = 0x0408;
		public const uint GL_LINE_STIPPLE = 0x0B24;
		public const uint GL_STENCIL_TEST = 0x0B90;
		public const uint GL_UNSIGNED_BYTE = 0x1401;
		public const uint GL_INVERT = 0x150A;
		public const uint GL_LINE = 0x1B01;
		public const uint GL_FILL = 0x1B02;
		public const uint GL_SMOOTH = 0x1D01;
		public const uint GL_KEEP = 0x1E00;
		public const uint GL_REPLACE = 0x1E01;
		public const uint GL_INCR = 0x1E02;

		[DllImport(OpenGL32)]
		public static extern void glPointSize(float size);

		[DllImport(OpenGL32)]
		public static extern void glLineWidth(float width);

		[DllImport(OpenGL32)]
		public static extern void glColor4f(float red, float green, float blue, float alpha);

		[DllImport(OpenGL32)]
		public static extern void glEnable(uint cap);

		[DllImport(OpenGL32)]
		public static extern void glDisable(uint cap);

		[DllImport(OpenGL32)]
		public static extern void glColorMask(byte red, byte green, byte blue, byte alpha);

		[DllImport(OpenGL32)]
		public static extern void glDepthMask(byte flag);

		[DllImport(OpenGL32)]
		public static extern void glStencilFunc(uint func, int reference, uint mask);

		[DllImport(OpenGL32)]
		public static extern void glStencilOp(uint fail, uint zfail, uint zpass);

		[DllImport(OpenGL32)]
		public static extern void glRasterPos2f(float x, float y);

		[DllImport(OpenGL32)]
		public static extern void glPushAttrib(uint mask);

		[DllImport(OpenGL32)]
		public static extern void glPopAttrib();

		[DllImport(OpenGL32)]
		public static extern void glBitmap(int width, int height, float xorig, float yorig, float xmove, float ymove, IntPtr bitmap);

		[DllImport(OpenGL32)]
		public static extern void glListBase(uint listBase);

		[DllImport(OpenGL32)]
		public static extern void glCallLists(int n, uint type, void* lists);

		[DllImport(OpenGL32)]
		public static extern void glPolygonMode(uint face, uint mode);

		[DllImport(OpenGL32)]
		public static extern void glShadeModel(uint mode);
	}
}
