using System;
using System.IO;
using System.Linq;
using System.Reflection;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Workflow;
using EvraRen.LicenseManager;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using ManagedIO;
using NUnit.Framework;

namespace EvraRen.Tests.Domain
{
    /// <summary>
    /// What the program has in place before 003's services start, for the live, recompute, tracker
    /// and vibrography tests: a licence built in memory (CONVENTIONS.md "Licence"), the three
    /// settings groups registered, a temporary folder, and 003's ApplicationDomainServices as
    /// 024's ApplicationUiServices builds it.
    /// </summary>
    internal sealed class DomainJobEnvironment : IDisposable
    {
        public DomainJobEnvironment()
        {
            Folder = Path.Combine(Path.GetTempPath(), "evraren-jobs-" + Guid.NewGuid().ToString("N"));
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
            ComputationSettings = new ComputationSettings();
            PresentationSettings = new PresentationSettings();
            SettingsLocator.Instance.RegisterSettings(SystemSettings);
            SettingsLocator.Instance.RegisterSettings(ComputationSettings);
            SettingsLocator.Instance.RegisterSettings(PresentationSettings);
        }

        public string Folder { get; }

        public SystemSettings SystemSettings { get; }

        public ComputationSettings ComputationSettings { get; }

        public PresentationSettings PresentationSettings { get; }

        /// <summary>Fake cameras (004) play the numbered images of the folder (or its sub-folders).</summary>
        public void UseFakeCameras(string imageFolder)
        {
            SystemSettings.ActiveCameraDevices = new ActiveCameraDevices(new[] { new DeviceCameraIdAndType(ActiveCameraDeviceBrandType.RegularFake, "RegularFake") });
            SystemSettings.CameraParameters.FakeCameraImageFolder = imageFolder;
        }

        /// <summary>ApplicationDomainServices with no test rig, as the program starts it.</summary>
        public ApplicationDomainServices StartServices()
        {
            var errors = new DeferredErrorLogger();
            var app = new ApplicationDomainServices(null, errors, SystemSettings);
            CollectionAssert.IsEmpty(errors.GetErrors());
            return app;
        }

        /// <summary>Writes 8-bit grey images 000001.png, ... drawn by pixel(n, x, y) for image n.</summary>
        public static string[] MakeImages(string folder, int count, int width, int height, Func<int, int, int, double> pixel)
        {
            Directory.CreateDirectory(folder);
            var paths = new string[count];
            for (var n = 0; n < count; n++)
            {
                var data = new byte[width * height];
                for (var y = 0; y < height; y++)
                    for (var x = 0; x < width; x++)
                        data[y * width + x] = (byte)Math.Max(0, Math.Min(255, Math.Round(pixel(n, x, y))));
                paths[n] = Path.Combine(folder, (n + 1).ToString("000000") + ".png");
                GrayScaleImageLoader.ImageToFile(paths[n], width, height, data, width);
            }
            return paths;
        }

        /// <summary>A smooth random-looking speckle: sums of sines of incommensurate frequencies.</summary>
        public static double Speckle(double x, double y)
        {
            var v = Math.Sin(x * 0.9 + 0.3 * y) + Math.Sin(y * 1.3 - 0.5 * x) + Math.Sin((x + y) * 0.47) + Math.Sin(x * 0.21 - y * 0.67);
            return 128 + 30 * v;
        }

        public void Dispose()
        {
            RegistrationManager.DisposeInstance();
            if (Environment.GetEnvironmentVariable("KEEP_JOB_DIRS") == null) try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
