using System;

namespace Qualato.Geometry
{
	/// <summary>
	/// default(AlphaColor) is black with Alpha 0; nothing here fixes which alpha value means
	/// opaque.
	/// </summary>
	[Serializable]
	public struct AlphaColor
	{
		private Color _color;

		private byte _alpha;

		public AlphaColor(Color color, byte alpha):
			this()
		{
			Color = color;
			Alpha = alpha;
		}

		public Color Color
		{
			get { return _color; }
			set { _color = value; }
		}

		public byte Alpha
		{
			get { return _alpha; }
			set { _alpha = value; }
		}
	}
}
