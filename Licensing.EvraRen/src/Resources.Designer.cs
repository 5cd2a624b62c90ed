namespace EvraRen.Licensing.EvraRen
{
    using System.Reflection;


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal  class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("EvraRen.Licensing.EvraRen.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static global::System.Drawing.Bitmap AnimSplashScreen => ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("AnimSplashScreen", resourceCulture)));
        internal static global::System.Drawing.Icon CameraCalibrationWinIcon => ((global::System.Drawing.Icon)(ResourceManager.GetObject("CameraCalibrationWinIcon", resourceCulture)));
        internal static global::System.Drawing.Icon CoordinateSystemWinIcon => ((global::System.Drawing.Icon)(ResourceManager.GetObject("CoordinateSystemWinIcon", resourceCulture)));
        internal static string DownloadsPage => ResourceManager.GetString("DownloadsPage", resourceCulture);
        internal static string ExamplesUrl => ResourceManager.GetString("ExamplesUrl", resourceCulture);
        internal static global::System.Drawing.Icon GraphIcon => ((global::System.Drawing.Icon)(ResourceManager.GetObject("GraphIcon", resourceCulture)));
        internal static string HomePage => ResourceManager.GetString("HomePage", resourceCulture);
        internal static global::System.Drawing.Icon LogoIcon => ((global::System.Drawing.Icon)(ResourceManager.GetObject("LogoIcon", resourceCulture)));
        internal static global::System.Drawing.Bitmap MercuryLogo => ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("MercuryLogo", resourceCulture)));
        internal static global::System.Drawing.Bitmap MercuryLogo_about => ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("MercuryLogo_about", resourceCulture)));
        internal static string ProductName => ResourceManager.GetString("ProductName", resourceCulture);
        internal static string ProductVendor => ResourceManager.GetString("ProductVendor", resourceCulture);
        internal static global::System.Drawing.Icon SceneWindowIcon => ((global::System.Drawing.Icon)(ResourceManager.GetObject("SceneWindowIcon", resourceCulture)));
        internal static string VersionPage => ResourceManager.GetString("VersionPage", resourceCulture);
    }
}
