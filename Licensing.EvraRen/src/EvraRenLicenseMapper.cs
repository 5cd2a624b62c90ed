/*
 * Supplies the product's branding to the licensing layer through MEF as an ILicenseMapper. The
 * branding covers names, web pages, icons, logos and colors, mostly read from embedded resources,
 * plus fixed flags. Feature queries made through the interface are answered by the inherited
 * LicenseMapper.
 */
namespace EvraRen.Licensing.EvraRen
{
	using System.Drawing;
	using System.ComponentModel.Composition;

	using global::EvraRen.LicenseManager;


	/// <summary>
	/// License mapper for EvraRen
	/// </summary>
	[Export(typeof(ILicenseMapper))]
	internal class EvraRenLicenseMapper : LicenseMapper, ILicenseMapper
	{
		/// <summary>
		/// Resource-backed members query the resource manager on every access, using
		/// Resources.Culture, or the current UI culture when that is null.
		/// </summary>
		public string ProductName => Resources.ProductName;

		public string ProductHomePage => Resources.HomePage;

		public string ProductDownloadsPage => Resources.DownloadsPage;

		public string ProductVersionPage => Resources.VersionPage;

		public string ProductVendor => Resources.ProductVendor;

		public string LicenseRequestMailAddress => "licensing@vendor.example";

		public string ExamplesUrl => Resources.ExamplesUrl;

		public bool IsOemSoftware => false;

		public bool HelpAvailable => true;

		public Icon MainWindowIcon => Resources.LogoIcon;

		public Icon SceneWindowIcon => Resources.SceneWindowIcon;

		public Icon CameraCalibrationWinIcon => Resources.CameraCalibrationWinIcon;
		
		public Icon CoordinateSystemWinIcon => Resources.CoordinateSystemWinIcon;
		public Icon GraphIcon => Resources.GraphIcon;

		public Image LogoWithText => Resources.MercuryLogo;
		public Image LargeLogo => Resources.MercuryLogo_about;
		public Image SplashScreen => Resources.AnimSplashScreen;
		/// <summary>
		/// The three-argument FromArgb gives an opaque color (alpha 255), here red 0, green 103,
		/// blue 99.
		/// </summary>
		public Color ControlColor => Color.FromArgb(0, 103, 99);
		public Color TextColor => Color.FromArgb(202, 204, 201);

		public bool SsgAvailable => true;

		/// <summary>
		/// Interface callers get the inherited base-class feature rules unchanged.
		/// </summary>
		bool ILicenseMapper.GetFeatureBool(LicensedBoolFeature licensedBoolFeature)
		{
			return base.GetFeatureBool(licensedBoolFeature);
		}

		int ILicenseMapper.GetFeatureInt(LicensedIntFeature licensedIntFeature)
		{
			return base.GetFeatureInt(licensedIntFeature);
		}

	}

}
