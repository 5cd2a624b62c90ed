using System;

namespace Qualato.Geometry
{
	/// <summary>
	/// Serialized by field name, so renaming _blue, _green or _red breaks previously stored data.
	/// </summary>
	[Serializable]
	public struct Color
	{
		private byte _blue;

		private byte _green;

		private byte _red;

		public Color(byte red, byte green, byte blue)
			: this()
		{
			Red	= red;
			Green = green;
			Blue = blue;
		}

		public byte Blue
		{
			get { return _blue; }
			set { _blue = value; }
		}

		public byte Green
		{
			get { return _green; }
			set { _green = value; }
		}

		public byte Red
		{
			get { return _red; }
			set { _red = value; }
		}
	}
}
