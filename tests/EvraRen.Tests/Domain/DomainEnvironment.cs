using System;
using System.IO;
using System.Linq;
using System.Reflection;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.LicenseManager;
using EvraRen.Utilities.DomainTools;
using ManagedIO;

namespace EvraRen.Tests.Domain
{
    /// <summary>
    /// What the program has in place before 003's services start, for the domain tests: a licence
    /// built in memory (CONVENTIONS.md "Licence"), the three settings groups registered, and a
    /// temporary folder for projects and made images.
    /// </summary>
    internal sealed class DomainEnvironment : IDisposable
    {
        public const int Width = 64, Height = 48;

        public DomainEnvironment()
        {
            Folder = Path.Combine(Path.GetTempPath(), "evraren-domain-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);

            RegistrationManager.CreateInstance(new Version(1, 0));
            var license = new LicenseInfo
            {
                AppLicenseType = AppLicenseType.Full,
                ModuleLicenseTypes = (ModuleLicenseType)Enum.GetValues(typeof(ModuleLicenseType)).Cast<int>().Aggregate(0, (a, b) => a | b),
                LicenseDesignation = LicenseDesignation.Commercial,
                AppVersion = new Version(1, 0),
                ExpirationDate = DateTime.MaxValue,
            };
            typeof(RegistrationManager).GetProperty("CurrentLicense", BindingFlags.Instance | BindingFlags.Public)
                .SetValue(RegistrationManager.Instance, license);

            SystemSettings = new SystemSettings();
            SettingsLocator.Instance.RegisterSettings(SystemSettings);
            SettingsLocator.Instance.RegisterSettings(new ComputationSettings());
            SettingsLocator.Instance.RegisterSettings(new PresentationSettings());
        }

        public string Folder { get; }

        public SystemSettings SystemSettings { get; }

        /// <summary>Fake cameras (004) play the numbered images of the folder's sub-folders.</summary>
        public void UseFakeCameras(string imageFolder)
        {
            SystemSettings.ActiveCameraDevices = new ActiveCameraDevices(new[] { new DeviceCameraIdAndType(ActiveCameraDeviceBrandType.RegularFake, "RegularFake") });
            SystemSettings.CameraParameters.FakeCameraImageFolder = imageFolder;
        }

        /// <summary>
        /// Writes count 8-bit grey images 000001.png, ... into the folder: a dotted pattern moved
        /// by shiftPx pixels to the right from one image to the next. Returns their paths.
        /// </summary>
        public static string[] MakeImages(string folder, int count, int shiftPx)
        {
            Directory.CreateDirectory(folder);
            var paths = new string[count];
            for (var n = 0; n < count; n++)
            {
                var data = new byte[Width * Height];
                for (var y = 0; y < Height; y++)
                    for (var x = 0; x < Width; x++)
                        data[y * Width + x] = Pattern(x - n * shiftPx, y);
                paths[n] = Path.Combine(folder, (n + 1).ToString("000000") + ".png");
                GrayScaleImageLoader.ImageToFile(paths[n], Width, Height, data, Width);
            }
            return paths;
        }

        /// <summary>A smooth random-looking speckle: sums of sines of incommensurate frequencies.</summary>
        public static byte Pattern(double x, double y)
        {
            var v = Math.Sin(x * 0.9 + 0.3 * y) + Math.Sin(y * 1.3 - 0.5 * x) + Math.Sin((x + y) * 0.47) + Math.Sin(x * 0.21 - y * 0.67);
            return (byte)(128 + 30 * v);
        }

        public void Dispose()
        {
            RegistrationManager.DisposeInstance();
            ForgetDisposedInstance<RegistrationManager>();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// A stale pointer that Mono's conservative collector still finds on a pool thread's stack
        /// can keep a disposed single instance reachable; the next test's must not take it for a
        /// live one.
        /// </summary>
        internal static void ForgetDisposedInstance<T>() where T : class
        {
            ((WeakReference)typeof(EvraRen.Utilities.SingleInstanceClass<T>).GetField("LiveInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Target = null;
        }
    }
}
