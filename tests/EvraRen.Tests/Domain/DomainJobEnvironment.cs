using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Workflow;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using ManagedIO;
using NUnit.Framework;

namespace EvraRen.Tests.Domain
{
    /// <summary>
    /// DomainEnvironment (licence, settings, folder) with the computation and presentation settings
    /// at hand, 003's ApplicationDomainServices as 024's ApplicationUiServices builds it, and made
    /// images of a speckle pattern drawn moved or stretched: for the live, recompute, tracker and
    /// vibrography tests.
    /// </summary>
    internal sealed class DomainJobEnvironment : IDisposable
    {
        private readonly DomainEnvironment _environment = new DomainEnvironment();

        public DomainJobEnvironment()
        {
            SettingsLocator.Instance.RegisterSettings(ComputationSettings);
            SettingsLocator.Instance.RegisterSettings(PresentationSettings);
        }

        public string Folder => _environment.Folder;

        public ComputationSettings ComputationSettings { get; } = new ComputationSettings();

        public PresentationSettings PresentationSettings { get; } = new PresentationSettings();

        public void UseFakeCameras(string imageFolder)
        {
            _environment.UseFakeCameras(imageFolder);
        }

        /// <summary>ApplicationDomainServices with no test rig, as the program starts it.</summary>
        public ApplicationDomainServices StartServices()
        {
            var errors = new DeferredErrorLogger();
            var app = new ApplicationDomainServices(null, errors, _environment.SystemSettings);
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

        /// <summary>
        /// Blob centres of the speckle, at random (fixed seed) over -40..360 x -40..360, filed by
        /// the 8 px cell they lie in.
        /// </summary>
        private static readonly List<double[]>[,] Blobs = MakeBlobs();

        private static List<double[]>[,] MakeBlobs()
        {
            var random = new Random(7);
            var cells = new List<double[]>[50, 50];
            for (var i = 0; i < 2400; i++)
            {
                var blob = new[] { random.NextDouble() * 400 - 40, random.NextDouble() * 400 - 40 };
                var cell = cells[(int)(blob[0] + 40) / 8, (int)(blob[1] + 40) / 8];
                if (cell == null)
                    cells[(int)(blob[0] + 40) / 8, (int)(blob[1] + 40) / 8] = cell = new List<double[]>();
                cell.Add(blob);
            }
            return cells;
        }

        /// <summary>
        /// A speckle pattern as painted on a specimen: dark Gaussian dots (radius about 2 px) on a
        /// light ground, defined at every real point of -30..350 so that it can be drawn moved or
        /// stretched.
        /// </summary>
        public static double Speckle(double x, double y)
        {
            var v = 0.0;
            int cx = (int)(x + 40) / 8, cy = (int)(y + 40) / 8;
            for (var i = Math.Max(0, cx - 1); i <= Math.Min(49, cx + 1); i++)
                for (var j = Math.Max(0, cy - 1); j <= Math.Min(49, cy + 1); j++)
                {
                    if (Blobs[i, j] == null)
                        continue;
                    foreach (var blob in Blobs[i, j])
                    {
                        double dx = x - blob[0], dy = y - blob[1];
                        v += Math.Exp(-(dx * dx + dy * dy) / 8.0);
                    }
                }
            return 220 - 160 * Math.Min(1.0, v);
        }

        public void Dispose()
        {
            _environment.Dispose();
        }
    }
}
