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

        /// <summary>Blob centres of the speckle, at random (fixed seed) over -40..360 x -40..360.</summary>
        private static readonly double[][] Blobs = MakeBlobs();

        private static double[][] MakeBlobs()
        {
            var random = new Random(7);
            return Enumerable.Range(0, 2400).Select(i => new[] { random.NextDouble() * 400 - 40, random.NextDouble() * 400 - 40 }).ToArray();
        }

        /// <summary>
        /// A speckle pattern as painted on a specimen: dark Gaussian dots (radius about 2 px) on a
        /// light ground, defined at every real point so that it can be drawn moved or stretched.
        /// </summary>
        public static double Speckle(double x, double y)
        {
            var v = 0.0;
            foreach (var blob in Blobs)
            {
                double dx = x - blob[0], dy = y - blob[1];
                if (dx > 8 || dx < -8 || dy > 8 || dy < -8)
                    continue;
                v += Math.Exp(-(dx * dx + dy * dy) / 8.0);
            }
            return 220 - 160 * Math.Min(1.0, v);
        }

        public void Dispose()
        {
            RegistrationManager.DisposeInstance();
            if (Environment.GetEnvironmentVariable("KEEP_JOB_DIRS") == null) try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
