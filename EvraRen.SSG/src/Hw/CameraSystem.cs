using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using EvraRen.Utilities;

namespace EvraRen.SSG.Hw {
	/// <summary>
	/// Describes the sensor of a camera product.
	/// </summary>
	[System.ComponentModel.ImmutableObject(true)]
	public class CameraSystem : IEquatable<CameraSystem> {
		/// <summary>
		/// Cameras are equal by Name alone, whatever their other values; the static constructor
		/// therefore requires unique names.
		/// </summary>
		static readonly EntityEqualityComparer<CameraSystem> DefaultEqualityComparer = new EntityEqualityComparer<CameraSystem>((camera) => camera.Name);
		/// <summary>
		/// A public read only list of supported camera products.
		/// </summary>
		public static readonly IReadOnlyList<CameraSystem> Cameras = new[] {
			new CameraSystem("----/MCR030",   new Size(640, 480),   new SizeF( 4.74f,  3.55f), 300.0,  HwInterface.GigE,  200.0,  4500.0),
			new CameraSystem("BFLY/MCR050",   new Size(1280, 960),  new SizeF( 4.80f,  3.60f),  52.0,  HwInterface.GigE,  100.0,  1200.0),
			new CameraSystem("BFLY/MCR050-S", new Size(1280, 1024), new SizeF( 6.14f,  4.91f), 150.0, HwInterface.Usb3,  150.0,  1200.0),
			new CameraSystem("BFLY/MCR100",   new Size(1920, 1200), new SizeF(11.33f,  7.08f),  41.0,  HwInterface.GigE,  160.0,  1200.0),
			new CameraSystem("BFLY/MCR100-S", new Size(1920, 1200), new SizeF( 9.22f,  5.76f), 150.0, HwInterface.Usb3,  200.0,  1200.0),
			new CameraSystem("BFLY/MCR125",   new Size(2048, 1088), new SizeF(11.26f,  5.98f),  50.0,  HwInterface.GigE,  240.0,  1200.0),
			new CameraSystem("BFLY/MCR125-S", new Size(2048, 1088), new SizeF(11.26f,  5.98f), 165.0, HwInterface.Usb3,  250.0,  1200.0),
			new CameraSystem("BFLY/MCR125-SQ", new Size(2048, 2048), new SizeF(11.26f,  11.26f), 90.0, HwInterface.Usb3,  380.0,  1200.0),
			new CameraSystem("BFLY/MCR150",   new Size(2590, 2048), new SizeF(12.44f,  9.83f),  20.0,  HwInterface.Usb3,  390.0,  1200.0),
			CreateCameraForMevix("BFLY/MCR150-S", 390.0, CameraSystemApplicability.CreateWithNoLimitations(), 1),
			new CameraSystem("----/MCR200",   new Size(3376, 2704), new SizeF(12.47f,  9.98f),  12.0,  HwInterface.GigE,  580.0,  1200.0),
			new CameraSystem("----/MCR250",   new Size(4240, 2824), new SizeF(13.20f,  8.80f),   9.0,  HwInterface.GigE,  900.0,  1200.0),
			new CameraSystem("----/MCR300",   new Size(4896, 3264), new SizeF(26.93f, 17.95f),   7.5,  HwInterface.GigE, 1100.0,  1200.0),
			new CameraSystem("----/MCR400",   new Size(6576, 4384), new SizeF(36.17f, 24.11f),   4.0,  HwInterface.GigE, 1300.0,  1200.0),
			CreateCameraForMevix("MEVIX 100-0.5", 10.0, CreateApplicabilityForMevix05(100.0), 1),
			CreateCameraForMevix("MEVIX 200-0.5", 20.0, CreateApplicabilityForMevix05(200.0), 2),
			CreateCameraForMevix("MEVIX 200-1",   10.0, CreateApplicabilityForMevix10(200.0), 1),
			CreateCameraForMevix("MEVIX 400-1",   20.0, CreateApplicabilityForMevix10(400.0), 2),
			CreateCameraForMevix("MEVIX 600-1",   30.0, CreateApplicabilityForMevix10(600.0), 3),
		};


		/// <summary>
		/// Initializes the static fields <see cref="CameraSystem.Cameras"/>.
		/// </summary>
		static CameraSystem() {
			// Field initializers run before this body, so Cameras and the comparer are already
			// built here.
			if (Cameras == null) {
				throw new NullReferenceException("Cameras must be initialized at this point.");
			}
			// A duplicate name throws here, and the runtime reports it as a
			// TypeInitializationException on the first use of CameraSystem.
			if (Cameras.Distinct(DefaultEqualityComparer).Count() != Cameras.Count) {
				throw new ArgumentException("Cameras items must have unique names.");
			}
		}


		/// <summary>
		/// A camera measurement and sensor related information.
		/// </summary>
		/// <remarks>
		///	Source: http://www.framos.com/files/datasheet/FRAMOS_GigE_Camera_Selection_WhitePaper_Rev1.1.pdf
		///	</remarks>
		/// <param name="name">Camera name.</param>
		/// <param name="res">Camera resolution (number of sensor cells, e.g. a 6 Megapixel camera with a resolution of 1536x3036 pixel = 1536*3063 sensor cells = 5.9 Megapixel).</param>
		/// <param name="sensor">Sensor dimension in mm (e.g. 1/2" sensor: 6,4mm x 4,8mm).</param>
		/// <param name="fps">The maximum number of images that can be transferred per second with full resolution.</param> 
		/// <param name="intf">Camera interface (USB, GigE Vision, USB 3.0 etc).</param>
		/// <param name="price">The cost of the camera..</param>
		/// <param name="maxFps">The absolute maximum frames per second supported by the camera.</param>
		/// <exception cref="ArgumentException">Thrown if <paramref name="name"/> is <see cref="String.Empty"/>, or any of the other parameters are empty.</exception>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="fps" /> or <paramref name="price" />, or <paramref name="maxFps" /> is zero or negative.</exception>
		CameraSystem(string name, Size res, SizeF sensor, double fps, HwInterface intf, double price, double maxFps, CameraSystemApplicability applicability) {
			if (String.IsNullOrWhiteSpace(name)) {
				throw new ArgumentException("Value cannot be null or whitespace.", "name");
			}
			// Size.IsEmpty is true only when both sides are zero, so this rejects 0x0 and nothing
			// else.
			if (res.IsEmpty) {
				throw new ArgumentException("Sensor resolution must be specified,", "res");
			}
			// SizeF.IsEmpty likewise rejects only a sensor size where both sides are zero.
			if (sensor.IsEmpty) {
				throw new ArgumentException("Sensor size must be specified,", "sensor");
			}
			if (fps <= 0) {
				throw new ArgumentOutOfRangeException("fps", "Fps must be positive.");
			}
			if (price <= 0) {
				throw new ArgumentOutOfRangeException("price", "Price must be positive.");
			}
			if (maxFps <= 0) {
				throw new ArgumentOutOfRangeException("maxFps", "MaxFps must be positive.");
			}
			// Applicability is never null after construction; the shorter overload passes a value
			// with no limitations.
			if (applicability == null) {
				throw new ArgumentNullException("applicability");
			}
			Name = name;
			FullSensorResolutionPx = res;
			FullSensorSizeMm = sensor;
			MaxFpsHzAtFullResolution = fps;
			Interface = intf;
			RelativePriceFactor = price;
			AbsoluteFpsMax = maxFps;
			Applicability = applicability;
		}


		CameraSystem(string name, Size res, SizeF sensor, double fps, HwInterface intf, double price, double maxFps)
			: this(name, res, sensor, fps, intf, price, maxFps, CameraSystemApplicability.CreateWithNoLimitations()) {
		}


		/// <summary>
		/// Copies an existing camera systen.
		/// </summary>
		/// <remarks>
		/// Used to create virutal camera systems for specific <see cref="OverlapType"/>.</remarks>
		/// <param name="camera">The camera system to copy the information out of.</param>
		protected CameraSystem(CameraSystem camera)
			: this(camera.Name, camera.FullSensorResolutionPx, camera.FullSensorSizeMm, camera.MaxFpsHzAtFullResolution, camera.Interface, camera.RelativePriceFactor, camera.AbsoluteFpsMax, camera.Applicability) {
		}


		/// <summary>
		/// Gets the camera name.
		/// </summary>
		public string Name { get; private set; }


		/// <summary>
		/// The maximum camera resolution in pixels.
		/// </summary>
		protected Size FullSensorResolutionPx { get; private set; }


		/// <summary>
		/// The camera sensor diemnsions in millimeters.
		/// </summary>
		public SizeF FullSensorSizeMm { get; private set; }


		/// <summary>
		/// The maximum FPS achieveable for this camera at full resolution.
		/// </summary>
		protected double MaxFpsHzAtFullResolution { get; private set; }


		/// <summary>
		/// Gets the camera interface.
		/// </summary>
		/// <value>The camera interface.</value>
		public HwInterface Interface { get; private set; }


		/// <summary>
		/// The relative price factor of the camera.
		/// </summary>
		public double RelativePriceFactor { get; private set; }


		/// <summary>
		/// Absolute maximum FPS supported by the camera.
		/// </summary>
		protected double AbsoluteFpsMax { get; private set; }


		/// <summary>
		/// Gets limitations to how this cemra system and configuration can be applied.
		/// </summary>
		public CameraSystemApplicability Applicability { get; private set; }


		/// <summary>
		/// Indicates whether this instance is equal to the specified <see cref="CameraSystem" />.
		/// </summary>
		/// <param name="other">The other camera system to compare.</param>
		/// <returns><see langword="true"/> if equal; otherwise <see langword="false"/></returns>
		public bool Equals(CameraSystem other) {
			return DefaultEqualityComparer.Equals(this, other);
		}


        /// <summary>
        /// MEVIX entries share a height of 2048 px, a 12.44 x 9.83 mm sensor, 60 fps and USB3; only
        /// the pixel width, price and applicability differ.
        /// </summary>
        static CameraSystem CreateSingleCameraForMevix(string name, double price, int widthResolution, CameraSystemApplicability applicability) {
			return new CameraSystem(name,
				new Size(widthResolution, 2048),
				new SizeF(12.44f, 9.83f),
				60.0,
				HwInterface.Usb3,
				price,
				1200.0,
				applicability);
		}


		static CameraSystem CreateCameraForMevix(string name, double price, CameraSystemApplicability applicability, int stitchingCount) {
			// Each extra stitched camera adds 2590 / OverlapPoint(1) px, truncated to int. A
			// single camera is always 2590 px wide; three cameras give 2590 + 2 * slideWidth.
			var slideWidth = (int)(2590.0 / CameraLayout.OverlapPoint(1d));
			var widthResolution = (stitchingCount - 1 ) * slideWidth + 2590;
			return CreateSingleCameraForMevix(name, price, widthResolution, applicability);
		}


		static CameraSystemApplicability CreateApplicabilityForMevix05(double maxFoVMm) {
			// TestingNorm.GetByName runs while Cameras is being built, so anything it throws
			// surfaces as a type initialization failure of CameraSystem.
			return new CameraSystemApplicability(maxFoVMm, new[] { TestingNorm.GetByName("0.5") }, new[] { 140.0, 220.0, 340.0, 540.0 }, false);
		}


		static CameraSystemApplicability CreateApplicabilityForMevix10(double maxFoVMm) {
			return new CameraSystemApplicability(maxFoVMm, new[] { TestingNorm.GetByName("1") }, new[] { 200.0, 340.0, 500.0, 740.0 }, false);
		}


		/// <summary>
		/// Calculates the length on the sensor, corresponding to a length at the field of view.
		/// </summary>
		/// <param name="lengthMm">The length parameter</param>
		/// <param name="fovMm">The field of view in mm.</param>
		/// <returns>A distance in number of pixels, corresponding to <paramref name="lengthMm"/> millimeters..</returns>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="lengthMm" /> or <paramref name="fovMm" /> is 0 or negative.</exception>
		public double GetPixelLength(double lengthMm, double fovMm) {
			// Both lengths must be positive; zero or negative values throw instead of giving zero,
			// infinite or negative pixel counts.
			if (lengthMm <= 0) {
				throw new ArgumentOutOfRangeException("lengthMm");
			}
			if (fovMm <= 0) {
				throw new ArgumentOutOfRangeException("fovMm");
			}
			// Takes the FoV as spanning the full sensor width. Example: width 1280 px, 10 mm of a
			// 100 mm FoV gives 128 px.
			return lengthMm / fovMm * FullSensorResolutionPx.Width;
		}


		/// <summary>
		/// Returns the expected optical resolution in micro meters for the combination of 
		/// camera and lens.
		/// </summary>
		/// <param name="fovSizeMm">The field of view (e.g. distance between the two furthest measurement points) in mm.</param>
		/// <param name="numberOfParticipatingCameras">Number of cameras. For two cameras or more there is an extra factor of uncertainty in the resolution.</param>
		/// <returns>The adjusted resolution in micro meters</returns>.
		/// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="fovSizeMm"></paramref> is 0 or negative.</exception>
		public double GetAdjustedResolutionMicroMeters(double fovSizeMm, int numberOfParticipatingCameras) {
			if (fovSizeMm <= 0) {
				throw new ArgumentOutOfRangeException("fovSizeMm");
			}
			// Example: width 1920 px, FoV 192 mm, one camera gives 1000 * 192 * 0.01 / 1920 = 1.0
			// um; two cameras give 1.1 um. A camera count below 1 throws ArgumentException.
			return Get2PointMultiCameraResolutionDegradationFactor(numberOfParticipatingCameras) * 1000.0 * fovSizeMm * SensitivityPerPx / FullSensorResolutionPx.Width;
		}


		/// <summary>
		/// Returns the expected field of view for this camera system, adjusted for desired optical resolution in micro meters.
		/// </summary>
		/// <param name="resolutionMicroMeters">The desired resolution to aim for in micro meters.</param>
		/// <param name="numberOfParticipatingCameras">Number of participating cameras.</param>
		/// <returns> Distance between the two furthest measurement points in mm</returns>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="resolutionMicroMeters"/><see langword="&lt;="/>0.</exception>
		public double GetFieldOfViewMmForAdjustedResolution(double resolutionMicroMeters, int numberOfParticipatingCameras) {
			if (resolutionMicroMeters <= 0) {
				throw new ArgumentOutOfRangeException("resolutionMicroMeters");
			}
			var multiCameraResolutionDegradationFactor = Get2PointMultiCameraResolutionDegradationFactor(numberOfParticipatingCameras);
			// Inverse of GetAdjustedResolutionMicroMeters. Example: width 1920 px, 1.0 um, one
			// camera gives 1920 * 1.0 / (1000 * 0.01) = 192 mm.
			return FullSensorResolutionPx.Width * resolutionMicroMeters / (multiCameraResolutionDegradationFactor * 1000.0 * SensitivityPerPx);
		}


		/// <summary>
		/// Calculations of the "2 points in the FoV" resolution degradation factor from implemented stitching correction, 
		/// should always give a number higher than 1. 
		/// <remarks>The degradation factor for calculating multi-camera resolutions differs 
		/// between imaging- and dispersion- based systems, however only dispersion-systems will currently be supported. </remarks>
		/// </summary>
		/// <param name="numberOfParticipatingCameras">Number of participating cameras with stitched FoV image.</param>
		/// <returns>Resolution degradation factor (number higher than 1).</returns>
		protected static double Get2PointMultiCameraResolutionDegradationFactor(int numberOfParticipatingCameras) {
			if (numberOfParticipatingCameras < 1) {
				throw new ArgumentException("One or more camera(s) are needed.");
			}
			// Math.Sqrt(1.0) is 1, so the result equals the dispersion term.
			var imagingResolutionDegradationFactor = Math.Sqrt(1.0);
			// Grows by 0.1 for each camera after the first: 1 camera gives 1.0, 3 cameras give
			// 1.2. It is never below 1 because the count is at least 1.
			var dispersionResolutionDegradationFactor = 1.0 + 0.1 * (numberOfParticipatingCameras - 1);
			return imagingResolutionDegradationFactor * dispersionResolutionDegradationFactor;
		}


		/// <summary>
		/// Gets the resolution expressed as a percentage of the given measurement length.
		/// </summary>
		/// <remarks>
		/// This indication of resolution will typically disregard the uncertainties associated with multi camera
		/// stitching. This definition is currently used by test plans.
		/// </remarks>
		/// <param name="resolutionMicroMeters">The optical resolution in micro meters.</param>
		/// <param name="lengthMm">The length to calculate the resolution relative to in millimeters.</param>
		/// <returns>resolution expressed as a percentage of the given measurement length.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Thrown if <paramref name="resolutionMicroMeters"/>/> or <paramref name="lengthMm"/> is zero or negative.</exception>
		public static double GetResolutionPercent(double resolutionMicroMeters, double lengthMm) {
			if (resolutionMicroMeters <= 0) {
				throw new ArgumentOutOfRangeException("resolutionMicroMeters");
			}
			if (lengthMm <= 0) {
				throw new ArgumentOutOfRangeException("lengthMm");
			}
			// Dividing um by mm * 1000 and multiplying by 100 reduces to um / mm / 10. Example: 5
			// um over 50 mm gives 0.01 %.
			return resolutionMicroMeters / lengthMm / 10.0;
		}


		/// <summary>
		/// Determines whether the specified System.Object is equal to the current System.Object.
		/// </summary>
		/// <param name="obj">The System.Object to compare with the current System.Object.</param>
		/// <returns>true if the specified System.Object is equal to the current System.Object; otherwise, false.</returns>
		public override bool Equals(object obj) {
			// Any object that is not a CameraSystem becomes null here and goes through the name
			// comparer.
			return Equals(obj as CameraSystem);
		}


		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>A hash code for the current System.Object.</returns>
		public override int GetHashCode() {
			// Hashing uses the same name comparer as Equals, so cameras that compare equal also
			// hash equal.
			return DefaultEqualityComparer.GetHashCode(this);
		}


		/// <summary>
		/// Returns a System.String that represents the current System.Object.
		/// </summary>
		/// <returns>A System.String that represents the current System.Object.</returns>
		public override string ToString() {
			// ActualFps is virtual, so a derived camera prints its own reduced rate as ReducedFPS.
			var builder = new StringBuilder();
			builder.AppendLine(Name);
			builder.AppendLine("Resolution[px]: " + FullSensorResolutionPx);
			builder.AppendLine("SensorDiagonal[mm]: " + FullSensorDiagonalMm);
			builder.AppendLine("SensorSize[mmXmm]: " + FullSensorSizeMm);
			builder.AppendLine("SensorRatio: " + SensorRatio);
			builder.AppendLine("FullFPS[Hz]: " + MaxFpsHzAtFullResolution);
			builder.AppendLine("ReducedFPS[Hz]: " + ActualFps);
			builder.AppendLine("HWInterface: " + Interface);
			builder.AppendLine("RelativeCost: " + RelativePriceFactor);
			return builder.ToString();
		}


		/// <summary>
		/// Gets the diagonal size of the sensor in total pixel length.
		/// </summary>
		/// <value>pixel diagonal pixel length in mm.</value>
		protected double FullSensorDiagonalMm { get { return Math.Sqrt(Math.Pow(FullSensorSizeMm.Width, 2) + Math.Pow(FullSensorSizeMm.Height, 2)); } }

		public const double CircleOfConfusionFactor = 1500.0;
		/// <summary>
		/// Example: a 4.80 x 3.60 mm sensor has a 6.0 mm diagonal, which gives 6.0 / 1500 = 0.004
		/// mm.
		/// </summary>
		public double CircleOfConfusionMm { get { return FullSensorDiagonalMm / CircleOfConfusionFactor; } }
		/// <summary>
		/// Both resolution formulas use this value, so changing it scales both and they stay
		/// inverse to each other.
		/// </summary>
		public const double SensitivityPerPx = 0.01;


		/// <summary>
		/// Gets the camera sensor aspect ratio.
		/// </summary>
		/// <value>The camera sensor aspect ratio.</value>
		protected double SensorRatio { get { return (double)FullSensorResolutionPx.Width / FullSensorResolutionPx.Height; } }


		/// <summary>
		/// Gets the actual sensor height applied by the software, might scale with the specified Fov.
		/// </summary>
		/// <value> Pixel height of the stitched sensor</value>
		public virtual int ActualSensorHeightPx { get { return FullSensorResolutionPx.Height; } }


		/// <summary>
		/// Gets the actual sensor height applied by the software in mm. 
		/// </summary>
		/// <value> Height of the stitched sensor.</value>
		public virtual double ActualSensorHeightMm { get { return FullSensorSizeMm.Height; } }


		/// <summary>
		/// Gets the camera's actual FPS.
		/// </summary>
		/// <returns><see cref="MaxFpsHzAtFullResolution"/></returns>
		public virtual double ActualFps { get { return MaxFpsHzAtFullResolution; } }


		/// <summary>
		/// Hardware interface that defines the camera.
		/// </summary>
		public enum HwInterface {
			/// <summary>
			/// Camera with GigE interface.
			/// </summary>
			GigE,
			/// <summary>
			/// Camera with Usb3.0 interface.
			/// </summary>
			Usb3
		}
	}
}
