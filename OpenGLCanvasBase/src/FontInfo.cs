namespace OpenGLCanvasBase
{
	/// <summary>
	/// A font made ready for GL text: the metrics of its glyphs for codes 32 to 255 and the first
	/// of the display lists that draw them with glBitmap (0 while none are built).
	/// </summary>
	public sealed class FontInfo
	{
		internal FontInfo(float[] advances, float height, float descent)
		{
			Advances = advances;
			Height = height;
			Descent = descent;
		}

		/// <summary>
		/// The display list of character code 32; code c is drawn by list GLFontDLs + c - 32.
		/// </summary>
		public uint GLFontDLs { get; internal set; }

		internal int Generation { get; set; }

		/// <summary>
		/// Horizontal advance in pixels of each code from 32 to 255.
		/// </summary>
		internal float[] Advances { get; private set; }

		/// <summary>
		/// Line height in pixels.
		/// </summary>
		internal float Height { get; private set; }

		/// <summary>
		/// Pixels of the line below the baseline.
		/// </summary>
		internal float Descent { get; private set; }
	}
}
