using Qualato.Geometry;

namespace PatternFinding
{
	/// <summary>
	/// A QR code read from an image.
	/// </summary>
	public class QrCode
	{
		public QrCode(Point2<float> location, double rotationInDegrees, string stringData, bool isCustom, int intData)
		{
			Location = location;
			RotationInDegrees = rotationInDegrees;
			StringData = stringData;
			IsCustom = isCustom;
			IntData = intData;
		}

		/// <summary>
		/// The centre of the code, in pixels.
		/// </summary>
		public Point2<float> Location { get; }

		/// <summary>
		/// The angle of the code's top edge (from its top-left towards its top-right corner),
		/// measured from the image's X axis towards its Y axis (clockwise on screen).
		/// </summary>
		public double RotationInDegrees { get; }

		/// <summary>
		/// The text the code holds.
		/// </summary>
		public string StringData { get; }

		/// <summary>
		/// True for a code that holds a number only (see QrReader); its number is IntData.
		/// </summary>
		public bool IsCustom { get; }

		public int IntData { get; }
	}
}
