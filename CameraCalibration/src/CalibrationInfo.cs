using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CameraCalibration_NET
{
	/// <summary>
	/// A computed calibration: the intrinsics of each camera, where each camera stands (a world to
	/// camera transformation; the first camera defines the world) and the quality figures.
	/// It is stored as XML:
	/// <code>
	/// &lt;CameraCalibration Type="Mono|Stereo" ReprojectionError="…"&gt;
	///   &lt;Camera FocalLengthX="…" FocalLengthY="…" CenterX="…" CenterY="…" K1="…" K2="…" K3="…"
	///           Rotation="9 numbers, row by row" Translation="3 numbers" /&gt; (one per camera)
	/// &lt;/CameraCalibration&gt;
	/// </code>
	/// </summary>
	public abstract class CalibrationInfo
	{
		internal CalibrationInfo(CameraInfo[] cameras, RT[] positions, CalibrationProperties properties)
		{
			if (cameras == null) {
				throw new ArgumentNullException(nameof (cameras));
			}
			if (positions == null || positions.Length != cameras.Length) {
				throw new ArgumentException("Each camera needs its position.", nameof (positions));
			}
			Cameras = cameras;
			Positions = positions;
			Properties = properties;
		}

		public CameraInfo[] Cameras { get; }

		public CalibrationProperties Properties { get; }

		/// <summary>
		/// World to camera transformation of each camera; the first is the identity.
		/// </summary>
		internal RT[] Positions { get; }

		internal abstract string TypeName { get; }

		public void Save(string xmlFilePath)
		{
			var root = new XElement("CameraCalibration",
				new XAttribute("Type", TypeName),
				new XAttribute("ReprojectionError", Format(Properties != null ? Properties.ReprojectionError : 0.0)));
			for (int i = 0; i < Cameras.Length; i++) {
				CameraMatrix m = Cameras[i].CameraMatrix;
				RadialDistortionCoefficients d = Cameras[i].RadialDistortionCoefficients;
				RT p = Positions[i];
				root.Add(new XElement("Camera",
					new XAttribute("FocalLengthX", Format(m.FocalLengthX)),
					new XAttribute("FocalLengthY", Format(m.FocalLengthY)),
					new XAttribute("CenterX", Format(m.CenterX)),
					new XAttribute("CenterY", Format(m.CenterY)),
					new XAttribute("K1", Format(d.K1)),
					new XAttribute("K2", Format(d.K2)),
					new XAttribute("K3", Format(d.K3)),
					new XAttribute("Rotation", string.Join(" ", p.R.Cast<double>().Select(Format))),
					new XAttribute("Translation", string.Join(" ", p.T.Select(Format)))));
			}
			new XDocument(root).Save(xmlFilePath);
		}

		/// <summary>
		/// Reads a file written by Save; it must hold a calibration of the given type.
		/// </summary>
		internal static void Read(string xmlFilePath, string typeName, out CameraInfo[] cameras, out RT[] positions, out CalibrationProperties properties)
		{
			XElement root = XDocument.Load(xmlFilePath).Root;
			if (root == null || root.Name != "CameraCalibration" || (string)root.Attribute("Type") != typeName) {
				throw new InvalidDataException("The file holds no " + typeName.ToLowerInvariant() + " camera calibration.");
			}
			properties = new CalibrationProperties(Parse((string)root.Attribute("ReprojectionError")));
			XElement[] elements = root.Elements("Camera").ToArray();
			cameras = new CameraInfo[elements.Length];
			positions = new RT[elements.Length];
			for (int i = 0; i < elements.Length; i++) {
				XElement e = elements[i];
				cameras[i] = new CameraInfo(
					new CameraMatrix(Parse(e, "FocalLengthX"), Parse(e, "FocalLengthY"), Parse(e, "CenterX"), Parse(e, "CenterY")),
					new RadialDistortionCoefficients(Parse(e, "K1"), Parse(e, "K2"), Parse(e, "K3")));
				double[] r = ParseList((string)e.Attribute("Rotation"), 9);
				double[] t = ParseList((string)e.Attribute("Translation"), 3);
				var rotation = new double[3, 3];
				for (int k = 0; k < 9; k++) {
					rotation[k / 3, k % 3] = r[k];
				}
				positions[i] = new RT(rotation, t);
			}
		}

		/// <summary>
		/// The same camera seen through an area of interest that starts at aoi.X, aoi.Y: only the
		/// principal point moves.
		/// </summary>
		internal static CameraInfo ShiftToAoi(CameraInfo camera, Rectangle aoi)
		{
			CameraMatrix m = camera.CameraMatrix;
			return new CameraInfo(
				new CameraMatrix(m.FocalLengthX, m.FocalLengthY, m.CenterX - aoi.X, m.CenterY - aoi.Y),
				camera.RadialDistortionCoefficients);
		}

		/// <summary>
		/// What the calibration windows show of it (003's camera calibrations pass it on).
		/// </summary>
		public override string ToString()
		{
			string text = string.Format(CultureInfo.CurrentCulture, "{0} calibration, reprojection error {1:0.###} px",
				TypeName, Properties != null ? Properties.ReprojectionError : 0.0);
			for (int i = 0; i < Cameras.Length; i++) {
				CameraMatrix m = Cameras[i].CameraMatrix;
				text += string.Format(CultureInfo.CurrentCulture, "{0}Camera {1}: focal length {2:0.#} x {3:0.#} px, centre {4:0.#}, {5:0.#}",
					Environment.NewLine, i + 1, m.FocalLengthX, m.FocalLengthY, m.CenterX, m.CenterY);
			}
			return text;
		}

		private static string Format(double value)
		{
			return value.ToString("R", CultureInfo.InvariantCulture);
		}

		private static double Parse(string value)
		{
			if (value == null) {
				throw new InvalidDataException("A calibration value is missing.");
			}
			return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		private static double Parse(XElement element, string name)
		{
			return Parse((string)element.Attribute(name));
		}

		private static double[] ParseList(string value, int count)
		{
			double[] values = (value ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Parse).ToArray();
			if (values.Length != count) {
				throw new InvalidDataException("A calibration matrix has the wrong size.");
			}
			return values;
		}
	}

	/// <summary>
	/// Calibration of one camera.
	/// </summary>
	public class MonoCalibrationInfo : CalibrationInfo
	{
		internal MonoCalibrationInfo(CameraInfo camera, CalibrationProperties properties)
			: base(new[] { camera }, new[] { RT.Identity }, properties)
		{
		}

		internal override string TypeName => "Mono";

		public static MonoCalibrationInfo Load(string xmlFilePath)
		{
			Read(xmlFilePath, "Mono", out CameraInfo[] cameras, out RT[] positions, out CalibrationProperties properties);
			if (cameras.Length != 1) {
				throw new InvalidDataException("A mono calibration holds one camera.");
			}
			return new MonoCalibrationInfo(cameras[0], properties);
		}

		public MonoCalibrationInfo Clone()
		{
			return new MonoCalibrationInfo(Cameras[0], Properties);
		}

		public MonoCalibrationInfo CreateAoiCalibration(Rectangle aoi)
		{
			return new MonoCalibrationInfo(ShiftToAoi(Cameras[0], aoi), Properties);
		}
	}

	/// <summary>
	/// Calibration of a camera pair: the left camera (index 0) defines the world, Positions[1]
	/// maps it to the right camera.
	/// </summary>
	public class StereoCalibrationInfo : CalibrationInfo
	{
		internal StereoCalibrationInfo(CameraInfo[] cameras, RT rightCameraPosition, CalibrationProperties properties)
			: base(cameras, new[] { RT.Identity, rightCameraPosition }, properties)
		{
			if (cameras.Length != 2) {
				throw new ArgumentException("A stereo calibration holds two cameras.", nameof (cameras));
			}
		}

		internal override string TypeName => "Stereo";

		public static StereoCalibrationInfo Load(string xmlFilePath)
		{
			Read(xmlFilePath, "Stereo", out CameraInfo[] cameras, out RT[] positions, out CalibrationProperties properties);
			if (cameras.Length != 2) {
				throw new InvalidDataException("A stereo calibration holds two cameras.");
			}
			return new StereoCalibrationInfo(cameras, positions[1], properties);
		}

		public StereoCalibrationInfo Clone()
		{
			return new StereoCalibrationInfo((CameraInfo[])Cameras.Clone(), Positions[1], Properties);
		}

		/// <summary>
		/// One area of interest per camera, left first.
		/// </summary>
		public StereoCalibrationInfo CreateAoiCalibration(Rectangle[] aois)
		{
			if (aois == null || aois.Length != 2) {
				throw new ArgumentException("Two areas of interest are expected.", nameof (aois));
			}
			return new StereoCalibrationInfo(new[] { ShiftToAoi(Cameras[0], aois[0]), ShiftToAoi(Cameras[1], aois[1]) }, Positions[1], Properties);
		}
	}
}
