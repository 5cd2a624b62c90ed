using CameraCalibration_NET;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Misc;
using EvraRen.Utilities;
using PatternFinding;
using Qualato.Geometry;
using System;
using System.Drawing;
using System.Globalization;

namespace EvraRen.Domain.Calibrations
{
	public class GridParameters
	{
		public Size GridSize { get; set; }
		public double SpacingMm { get; set; }
	}

	///	<summary>
	///	Encloses all calibration methods that are not from CameraCalibration_NET
	///	</summary>
	public static class CustomCalibrations
	{	
		/// <summary>
		/// Detect grid parameters (size and spacing) from a quad of two QR codes.
		/// </summary>
		public static GridParameters DetectGridParametersFromQr(CameraFrameData image)
		{
			// Expects exactly two QR codes of the same kind. Any other count, or a mix of custom
			// and plain codes, returns null.
			var mat = image.AsMatrix();

			var qrs = new PatternFinding.Interop.QrReader().Read(mat);
			if(qrs.Length != 2 || qrs[0].IsCustom != qrs[1].IsCustom)
				return null;

			if(qrs[0].IsCustom)
			{
				//Checks the orientation of the newly detected custom QR codes
				Point2<float> dir = qrs[1].Location - qrs[0].Location;
				// Normalised so that the dot product below only reflects direction.
				dir /= (float)dir.Length;

				//Check that orientation of QR code's are basically the same for horizontal and vertical inverval
				if(Math.Abs(qrs[1].RotationInDegrees - qrs[0].RotationInDegrees) > 30)
					return null;

				double rotationInDegrees = 0.5 * (qrs[0].RotationInDegrees + qrs[1].RotationInDegrees);

				rotationInDegrees *= Math.PI / 180.0;
				Point2<float> dir2 = new Point2<float>((float)Math.Cos(rotationInDegrees), (float)Math.Sin(rotationInDegrees));

				// Orders the codes along their common rotation direction. After this, qrs[0] holds
				// the size and qrs[1] the spacing.
				if(dir.Dot(dir2) <= 0.0)
					qrs.Swap(0, 1);

				return new GridParameters
				{
					GridSize = new Size(qrs[0].IntData % 16 + 6, qrs[0].IntData / 16 + 6),
					SpacingMm = qrs[1].IntData / 2.0
				};
			}
			else
			{
				// Uses the code whose text starts with 'T', otherwise the second one, and drops
				// that first character. An empty string would throw here.
				string[] substrings = (qrs[0].StringData[0] == 'T' ? qrs[0].StringData : qrs[1].StringData).Substring(1).Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);

				int width, height;
				double spacing;

				if(substrings.Length < 3)
					return null;

				// Uses the invariant culture, so the decimal separator of the spacing does not depend
				// on the machine's settings.
				if(!int.TryParse(substrings[0], out width) || !int.TryParse(substrings[1], out height) || !double.TryParse(substrings[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out spacing))
					return null;

				return new GridParameters
				{
					GridSize = new Size(width, height),
					SpacingMm = spacing
				};
			}
		}
	}
}
