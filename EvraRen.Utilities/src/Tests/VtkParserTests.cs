/*
 * Parses two VTK files from TestData and checks the returned model's title, point count, triangle
 * count and per-point values. Triangles holds three indices per triangle, so its count is divided
 * by 3.
 */
namespace EvraRen.Utilities.Tests
{
    using System;
    using NUnit.Framework;

    /// <summary>
    /// Tests <see cref="VtkParser"/> methods
    /// </summary>
    [TestFixture]
    public class VtkParserTests
    {
        private static readonly string FilePrefix = TestContext.CurrentContext.TestDirectory + "\\..\\..\\..\\EvraRen.Utilities\\TestData\\";

        [Test]
        public void VtkParseA()
        {
            var filename = FilePrefix + "rbc_001.vtk";
            var p = new VtkParser();
            var m = p.Parse(filename);
            // The title is compared verbatim, including the double space.
            Assert.AreEqual("rbc_001.vtk  3D Unstructured Grid of Triangles", m.Title);
            Assert.AreEqual(500, m.Points.Count);
            Assert.AreEqual(996, m.Triangles.Count/3);
            Assert.IsNull(m.Values);
        }

        [Test]
        public void VtkParseB()
        {
            var filename = FilePrefix + "triangle_mesh_linear.vtk";
            var p = new VtkParser();
            var m = p.Parse(filename);
            Assert.AreEqual("2D Unstructured Grid of Linear Triangles", m.Title);
            Assert.AreEqual(8, m.Points.Count);
            Assert.AreEqual(6, m.Triangles.Count / 3);
            // Values is null for the first file but here is a dictionary keyed by array name; the
            // pressure list has one entry per point, 8 for 8 points.
            Assert.IsNotNull(m.Values);
            Assert.IsTrue(m.Values.ContainsKey("pressure"));
            Assert.AreEqual(8, m.Values["pressure"].Count);
        }
    }
}
