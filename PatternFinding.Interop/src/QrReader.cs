using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Qualato.Geometry;
using ZXing;
using ZXing.Common;
using ZXing.Multi.QrCode;

namespace PatternFinding.Interop
{
	/// <summary>
	/// Reads the QR codes in an 8-bit grey image through ZXing.Net. A code that holds a number
	/// only (decimal digits, e.g. "37") is a custom code: IsCustom is set and IntData holds the
	/// number (grid size and spacing codes of the custom calibration are written this way).
	/// </summary>
	public class QrReader
	{
		/// <summary>
		/// Returns the codes found, or an empty array.
		/// </summary>
		public QrCode[] Read(Matrix<byte> image)
		{
			if (image == null) throw new ArgumentNullException("image");
			var source = new RGBLuminanceSource(image.Data, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.Gray8);
			var hints = new Dictionary<DecodeHintType, object> { { DecodeHintType.TRY_HARDER, true } };
			var results = new QRCodeMultiReader().decodeMultiple(new BinaryBitmap(new HybridBinarizer(source)), hints);
			if (results == null) return new QrCode[0];
			return results.Where(r => r.ResultPoints != null && r.ResultPoints.Length >= 3).Select(ToQrCode).ToArray();
		}

		private static QrCode ToQrCode(Result result)
		{
			// ZXing gives the finder patterns' centres as bottom-left, top-left, top-right.
			ResultPoint bottomLeft = result.ResultPoints[0], topLeft = result.ResultPoints[1], topRight = result.ResultPoints[2];
			var location = new Point2<float>((bottomLeft.X + topRight.X) / 2, (bottomLeft.Y + topRight.Y) / 2);
			double rotation = Math.Atan2(topRight.Y - topLeft.Y, topRight.X - topLeft.X) * 180 / Math.PI;
			int number = 0;
			// NumberStyles.None takes decimal digits only: no sign, space or empty text.
			bool isCustom = int.TryParse(result.Text, NumberStyles.None, CultureInfo.InvariantCulture, out number);
			return new QrCode(location, rotation, result.Text, isCustom, number);
		}
	}
}
