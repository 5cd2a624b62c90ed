namespace EvraRen.Utilities.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using NUnit.Framework;

    /// <summary>
    /// Writes the large data files that StlHelperTests and VtkParserTests read, into
    /// tests/EvraRen.Utilities/TestData (kept out of git; the small triangle_mesh_linear.vtk is
    /// tracked there). Each STL model holds the first and last faces the tests expect, with a strip
    /// of triangles between them; rbc_001.vtk is a closed sphere mesh of 500 points.
    /// </summary>
    [SetUpFixture]
    public class GeneratedTestData
    {
        /// <summary>
        /// Numbers are written with '.' as the decimal separator on any machine culture.
        /// </summary>
        private static readonly CultureInfo C = CultureInfo.InvariantCulture;

        [OneTimeSetUp]
        public void WriteFiles()
        {
            var folder = Path.Combine(TestContext.CurrentContext.TestDirectory, "..", "..", "..", "EvraRen.Utilities", "TestData");
            Directory.CreateDirectory(folder);

            // 1764 faces in all: the first face, 1762 strip faces and the last face.
            var ansys = Model(1764,
                new[] { 0, 0, 1.217593835, 42.89645845, 20.36403922, 0, 43.75065259, 19.71881082, 0, 44.1788105, 20.82082516, 0 },
                new[] { 0, 0, 3.989910187, 66.45833333, 0, 0, 65.95198041, 3.093228393, 0, 64.9277709, 1.470257106, 0 });
            // "R" writes a double that parses back to the same value.
            File.WriteAllText(Path.Combine(folder, "model.stl"), AsciiStl("ANSYS model", ansys, v => v.ToString("R", C)));

            var solidWorks = Model(5966,
                new[] { -5.782412e-16, -1, 0, 25.5, 0, 0, 32.0, 0, 0, 32.0, 0, 158 },
                new[] { -0.7829375, 0, 0.6221004, 25.1708, 4, 975.6611, 25.1708, 0, 975.6611, 25.5, 4, 976.0902 });
            // The fixed exponent format writes 25.5 as 2.550000e+001.
            File.WriteAllText(Path.Combine(folder, "80x40x4-1000.STL"), AsciiStl("80x40x4-1000", solidWorks, v => v.ToString("0.000000e+000", C)));
            // The same faces in binary form, with every value rounded to single precision.
            File.WriteAllBytes(Path.Combine(folder, "80x40x4-1000_bin.STL"), BinaryStl("80x40x4-1000", solidWorks));

            File.WriteAllText(Path.Combine(folder, "rbc_001.vtk"), SphereVtk("rbc_001.vtk  3D Unstructured Grid of Triangles", 6, 83));
        }

        /// <summary>
        /// Faces as 12 numbers each (normal, then three vertices): the first, a strip, the last.
        /// </summary>
        private static List<double[]> Model(int faceCount, double[] first, double[] last)
        {
            var faces = new List<double[]> { first };
            // The loop stops one face short of faceCount to leave room for the last face. A
            // faceCount below 2 still gives two faces.
            for (var k = 0; faces.Count < faceCount - 1; k++)
            {
                // The strip lies at z = 500, apart from the first and last faces. For k = 0 the
                // vertices are (0, 100), (0.25, 101) and (0.5, 100); each triangle shares two
                // vertices with the next.
                faces.Add(new double[] { 0, 0, 1, StripX(k), StripY(k), 500, StripX(k + 1), StripY(k + 1), 500, StripX(k + 2), StripY(k + 2), 500 });
            }
            faces.Add(last);
            return faces;
        }

        private static double StripX(int i) => 0.25 * i;

        private static double StripY(int i) => i % 2 == 0 ? 100 : 101;

        private static string AsciiStl(string name, List<double[]> faces, Func<double, string> format)
        {
            var text = new StringBuilder("solid " + name + "\n");
            foreach (var f in faces)
            {
                text.Append("  facet normal ").Append(format(f[0])).Append(' ').Append(format(f[1])).Append(' ').Append(format(f[2])).Append("\n    outer loop\n");
                // The three vertices sit at indices 3, 6 and 9.
                for (var v = 3; v < 12; v += 3)
                    text.Append("      vertex ").Append(format(f[v])).Append(' ').Append(format(f[v + 1])).Append(' ').Append(format(f[v + 2])).Append('\n');
                text.Append("    endloop\n  endfacet\n");
            }
            return text.Append("endsolid ").Append(name).Append('\n').ToString();
        }

        private static byte[] BinaryStl(string name, List<double[]> faces)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                // The header must be exactly 80 bytes. PadRight does not shorten a longer name,
                // which would shift every later byte.
                writer.Write(Encoding.ASCII.GetBytes(name.PadRight(80)));
                // Little-endian throughout: a uint32 face count, then 12 floats and a 2-byte
                // attribute count per face. That is 50 bytes a face, so 84 + 50 × n bytes in all.
                writer.Write((uint)faces.Count);
                foreach (var f in faces)
                {
                    foreach (var value in f)
                        writer.Write((float)value);
                    writer.Write((ushort)0);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// A unit sphere: two poles and <paramref name="rings"/> rings of <paramref name="segments"/> points.
        /// </summary>
        private static string SphereVtk(string title, int rings, int segments)
        {
            // With 6 rings of 83 points: 2 + 6 × 83 = 500 points.
            var pointCount = 2 + rings * segments;
            var text = new StringBuilder("# vtk DataFile Version 3.0\n" + title + "\nASCII\nDATASET UNSTRUCTURED_GRID\n");
            text.Append("POINTS ").Append(pointCount).Append(" float\n0 0 1\n");
            for (var i = 1; i <= rings; i++)
            {
                // Dividing by rings + 1 keeps the rings off the poles: π/7 to 6π/7 for 6 rings.
                var theta = Math.PI * i / (rings + 1);
                for (var j = 0; j < segments; j++)
                {
                    var phi = 2 * Math.PI * j / segments;
                    text.AppendFormat(C, "{0:0.######} {1:0.######} {2:0.######}\n", Math.Sin(theta) * Math.Cos(phi), Math.Sin(theta) * Math.Sin(phi), Math.Cos(theta));
                }
            }
            text.Append("0 0 -1\n");

            var triangles = new List<int[]>();
            // The south pole is written last, so its index is 499 here.
            var south = pointCount - 1;
            for (var j = 0; j < segments; j++)
            {
                // Wraps around, so the last segment joins the first.
                var next = (j + 1) % segments;
                triangles.Add(new[] { 0, 1 + j, 1 + next });
                for (var i = 0; i < rings - 1; i++)
                {
                    // a and b are neighbouring points on ring i. Each quad between ring i and ring
                    // i + 1 is split into two triangles.
                    int a = 1 + i * segments + j, b = 1 + i * segments + next;
                    triangles.Add(new[] { a, a + segments, b });
                    triangles.Add(new[] { b, a + segments, b + segments });
                }
                triangles.Add(new[] { 1 + (rings - 1) * segments + j, south, 1 + (rings - 1) * segments + next });
            }

            // The size field counts 4 integers per cell: the vertex count 3 and three indices.
            // With 83 × (2 + 2 × 5) = 996 triangles, that is 3984.
            text.Append("CELLS ").Append(triangles.Count).Append(' ').Append(4 * triangles.Count).Append('\n');
            foreach (var t in triangles)
                text.Append("3 ").Append(t[0]).Append(' ').Append(t[1]).Append(' ').Append(t[2]).Append('\n');
            text.Append("CELL_TYPES ").Append(triangles.Count).Append('\n');
            foreach (var t in triangles)
                text.Append("5\n");
            return text.ToString();
        }
    }
}
