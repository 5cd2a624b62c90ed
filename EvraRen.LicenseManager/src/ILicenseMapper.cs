using System.Drawing;
namespace EvraRen.LicenseManager
{
    /// <summary>
    /// License mapper interface.
    /// </summary>
    public interface ILicenseMapper
    {
        /// <summary>
        /// Product name.
        /// </summary>
        string ProductName { get; }

        /// <summary>
        /// Product home page URL.
        /// </summary>
        string ProductHomePage { get; }

        /// <summary>
        /// Product downloads page URL.
        /// </summary>
        string ProductDownloadsPage { get; }

        /// <summary>
        /// Product download URL for current version.
        /// </summary>
        string ProductVersionPage { get; }

        /// <summary>
        /// Product vendor.
        /// </summary>
        string ProductVendor { get; }

        /// <summary>
        /// License request e-mail address.
        /// </summary>
        string LicenseRequestMailAddress { get; }

        /// <summary>
        /// Where cool functions/modules can be downloaded
        /// </summary>
        string ExamplesUrl { get; }

        /// <summary>
        /// This mapper corresponds to OEM software, not the vendor's own software.
        /// </summary>
        bool IsOemSoftware { get; }

        /// <summary>
        /// Specifies if Subpixel Stereo Geometry shall be available for current License.
        /// </summary>
        bool SsgAvailable { get; }

        /// <summary>
        /// Specifies if Help shall be available
        /// </summary>
        bool HelpAvailable { get; }

        /// <summary>
        /// Main form icon.
        /// </summary>
        Icon MainWindowIcon { get; }

        /// <summary>
        /// Scene window icon.
        /// </summary>
        Icon SceneWindowIcon { get; }

        /// <summary>
        /// Camera calibration window icon.
        /// </summary>
        Icon CameraCalibrationWinIcon { get; }

        /// <summary>
        /// Coordinate system window icon.
        /// </summary>
        Icon CoordinateSystemWinIcon { get; }

        /// <summary>
        /// Graph icon.
        /// </summary>
        Icon GraphIcon { get; }

        /// <summary>
        /// Logos, splash screen and colors come from the imported mapper, so a mapper assembly can
        /// change the branding without changes to RegistrationManager.
        /// </summary>
        Image LogoWithText { get; }

        Image LargeLogo { get; }

        Image SplashScreen { get; }

        Color ControlColor { get; }

        Color TextColor { get; }

        /// <summary>
        /// called from RegistrationManager to tell the license mapper which licenses are enabled.
        /// </summary>
        void Initialize(AppLicenseType license, ModuleLicenseType modules);

        /// <summary>
        /// Called from code to find out whether the value of a given setting is enabled or disabled.
        /// </summary>
        /// <param name="licensedBoolFeature"> enum string-casted into a number from the Isettings interface </param>
        /// <returns> true or false </returns>
        bool GetFeatureBool(LicensedBoolFeature licensedBoolFeature);

        /// <summary>
        /// Called from code to find out the maximal allowed limits on counts of various objects.
        /// </summary>
        /// <param name="licensedIntFeature"> enum string-casted into a number from the Isettings interface </param>
        /// <returns> positive integer with the limit, or a negative value which is read as infinity. </returns>
        int GetFeatureInt(LicensedIntFeature licensedIntFeature);
    }
}
