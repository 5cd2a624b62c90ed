/*
 * Writes correlation inputs and intermediate results to files in the process's current directory.
 * These include the options as XML and point and index arrays as YAML with a %YAML:1.0 header.
 * Transformation estimations are written as 3×3 matrices tagged opencv-matrix, and 2D point lists
 * go to plain text in a temporary file. The static counter _indexOfComputedPoints numbers
 * successive correlated-point files. ResetComputedPointsIndexForExport sets the counter and
 * removes earlier files, and each ExportComputedPoints call writes one file and then moves the
 * counter on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities.Contracts;
using SharedCvTypes;

namespace EvraRen.Domain.Computation
{
    public static class CorrelationInputExporter
    {
        /// <summary>
        /// The next number to use in correlated_points file names; it is static, so all callers in
        /// the process share it.
        /// </summary>
        static int _indexOfComputedPoints;

        static string ExportPath
        {
            get
            {
                // The current directory is read on every call, so changing it redirects later
                // exports.
                return Environment.CurrentDirectory;
            }
        }

        public static void ExportOptions(ISaveable options)
        {
            string filename = Path.Combine(ExportPath, "correlation_options.xml");
            options.Save(filename);
        }

        public static void ExportPoints(DoublePoint[] points, string filename)
        {
            if (points == null) throw new ArgumentNullException("points");
            if (String.IsNullOrEmpty(filename)) throw new ArgumentException("filename");

            // The StreamWriter path constructor overwrites any existing file with the same name.
            using (var file = new StreamWriter(Path.Combine(ExportPath, filename)))
            {
                file.WriteLine("%YAML:1.0");
                file.WriteLine("Data:");
                file.Write("   validity: [");
                // Validity flags are comma separated, with a line break before every tenth flag.
                // For example, 12 points give a line of ten flags followed by a line of two.
                for (int i = 0; i < points.Length; ++i)
                {
                    if (i != 0)
                        file.Write(",");

                    if (i % 10 == 0)
                    {
                        file.WriteLine();
                        file.Write("     ");
                    }

                    file.Write(" " + (points[i].IsValid ? "1" : "0"));
                }
                file.WriteLine(" ]");

                // Each point goes on its own line as "x, y, z", and the invariant culture keeps
                // the decimal separator a dot whatever the system locale is.
                file.Write("   points: [");
                for (int i = 0; i < points.Length; ++i)
                {
                    if (i != 0)
                        file.Write(",");

                    file.WriteLine();
                    file.Write("      ");
                    var p = points[i];
                    file.Write(String.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}", p.X, p.Y, p.Z));
                }
                file.WriteLine(" ]");
            }
        }

        public static void ExportVectors(Vec3I[] vectors, string filename)
        {
            if (vectors == null) throw new ArgumentNullException("vectors");
            if (String.IsNullOrEmpty(filename)) throw new ArgumentException("filename");

            using (var file = new StreamWriter(Path.Combine(ExportPath, filename)))
            {
                file.WriteLine("%YAML:1.0");
                file.WriteLine("Data:");
                file.Write("   vectors: [");
                for (int i = 0; i < vectors.Length; ++i)
                {
                    if (i != 0)
                        file.Write(",");

                    file.WriteLine();
                    file.Write("      ");
                    var v = vectors[i];
                    // Each vector is written as its three integers A, B and C on its own line.
                    file.Write("{0}, {1}, {2}", v.A, v.B, v.C);
                }
                file.WriteLine(" ]");
            }
        }

        /// <summary>
        /// Serializes points into a temporary file. It is caller's responsibility to delete the file after it is not used.
        /// </summary>
        public static string ExportPoints(ICollection<PointD> points, string format = "F2")
        {
            // GetTempFileName creates an empty file with a unique name, and the writer below
            // overwrites it.
            var tempFileName = System.IO.Path.GetTempFileName();

            using (var file = new StreamWriter(tempFileName))
            {
                // The first line holds the point count and each following line holds "x y". With
                // the default "F2" format, 1.234 is written as 1.23.
                file.WriteLine(points.Count);
                foreach (var p in points)
                    file.WriteLine("{0} {1}", p.X.ToString(format, CultureInfo.InvariantCulture), p.Y.ToString(format, CultureInfo.InvariantCulture));
            }

            return tempFileName;
        }

        /// <summary>
        /// Sets the computed points index to the given value and deletes all computed points from the export directory.
        /// </summary>
        public static void ResetComputedPointsIndexForExport(int nextIndex)
        {
            LegacyContract.Requires<ArgumentException>(nextIndex >= 0);

            _indexOfComputedPoints = nextIndex;
            // Files left by earlier exports are removed so that numbering can restart without
            // stale files mixing in.
            var files = System.IO.Directory.GetFiles(ExportPath, "correlated_points_*.yaml");
            foreach (var file in files)
                System.IO.File.Delete(file);
        }

        public static void ExportComputedPoints(DataTypes.Geometry.DoublePoint[] points)
        {
            // The index is zero-padded to three digits, so 7 gives correlated_points_007.yaml and
            // 1000 gives correlated_points_1000.yaml.
            var filename = String.Format("correlated_points_{0:000}.yaml", _indexOfComputedPoints);
            ExportPoints(points, filename);
            _indexOfComputedPoints++;
        }

        public static void ExportTransformationEstimations(Transformation[] estimations)
        {
            if (estimations == null) throw new ArgumentNullException("estimations");

            using (var file = new StreamWriter(Path.Combine(ExportPath, "transformation_estimations.yaml")))
            {
                file.WriteLine("%YAML:1.0");
                file.WriteLine("Transformations:");
                // The count is written first, followed by one block per estimation named T0, T1
                // and so on, in array order.
                file.WriteLine("   size: " + estimations.Length);
                for (int i = 0; i < estimations.Length; ++i)
                {
                    Transformation t = estimations[i];
                    file.WriteLine("   T" + i + ":");
                    // A null estimation is still listed with is_valid 0 and no matrix, so the
                    // block names stay aligned with array indexes.
                    file.WriteLine("      is_valid: " + (t != null ? 1 : 0));
                    if (t != null)
                    {
                        file.WriteLine("      transformation: !!opencv-matrix");
                        file.WriteLine("         rows: 3");
                        file.WriteLine("         cols: 3");
                        file.WriteLine("         dt: d");
                        // The nine values fill the matrix row by row: Sxx Sxy Tx, then Syx Syy Ty,
                        // then Px Py 1.
                        string data = String.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, 1", t.Sxx, t.Sxy, t.Tx, t.Syx, t.Syy, t.Ty, t.Px, t.Py);
                        file.WriteLine("         data: [ " + data + " ]");
                    }
                }
            }
        }
    }
}
