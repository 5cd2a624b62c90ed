namespace OpenGLCanvasBase
{
	/// <summary>
	/// Primitive kinds drawn from the array buffers. The values are the GL enumerants; the 2D lib
	/// spells them GL_*, the 3D lib uses the short names, so both stand here for the same values.
	/// </summary>
	public enum GLPrimitiveType
	{
		Points = 0x0000,
		GL_POINTS = 0x0000,
		Segments = 0x0001,
		GL_LINES = 0x0001,
		GL_LINE_STRIP = 0x0003,
		Triangles = 0x0004,
		GL_TRIANGLES = 0x0004,
		GL_TRIANGLE_STRIP = 0x0005,
		GL_TRIANGLE_FAN = 0x0006,
		QuadStrip = 0x0008
	}
}
