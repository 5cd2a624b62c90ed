/*
 * Checks that StlParser reads three test models (an ANSYS ASCII file and one SolidWorks model in
 * both ASCII and binary form) into a face list plus a vertex list addressed through a flat index
 * list. Each test reads its file while Gen3dVector's comparison epsilon is zero, then restores the
 * tolerance. It then passes the expected face count and the expected first and last faces to
 * TestStl. TestStl checks the counts and then resolves each face's three vertices through the
 * index list with TestFace.
 */
namespace EvraRen.Utilities.Tests
{
    using NUnit.Framework;

    /// <summary>
    /// Tests <see cref="StlParser"/> methods
    /// </summary>
    [TestFixture]
    public class StlHelperTests
    {
        /// <summary>
        /// Finds TestData by climbing three directories from the test output directory with
        /// backslash separators, so the path depends on that folder layout.
        /// </summary>
        private static readonly string FilePrefix = TestContext.CurrentContext.TestDirectory + "\\..\\..\\..\\EvraRen.Utilities\\TestData\\";

        /// <summary>
        /// Compare epsilon
        /// </summary>
        private const double ComparisonEpsilon = 0.0001;

        /// <summary>
        /// Checks the faces of the SolidWorks test model
        /// </summary>
        private void SoliWorksStlFileParsedCorrectly(StlParser parser)
        {
            var firstFace = new Triangle3dFace(
                new Gen3dVector(25.5, 0, 0),
                new Gen3dVector(32.0, 0, 0),
                new Gen3dVector(32.0, 0, 158),
                new Gen3dVector(-5.782412e-16, -1, 0));

            var lastFace = new Triangle3dFace(
                new Gen3dVector(25.1708, 4, 975.6611),
                new Gen3dVector(25.1708, 0, 975.6611),
                new Gen3dVector(25.5, 4, 976.0902),
                new Gen3dVector(-0.7829375, 0, 0.6221004));

            // The ASCII and binary SolidWorks files must both yield these same 5966 faces.
            this.TestStl(parser, 5966, firstFace, lastFace);
        }

        private void TestStl(StlParser parser, int count, Triangle3dFace firstFace, Triangle3dFace lastFace)
        {
            Assert.AreEqual(count, parser.Triangle3dFaces.Count);
            // Each face owns three consecutive entries in TriangleVertexIndices, so 1764 faces
            // need 5292 indices.
            Assert.AreEqual(3 * count, parser.TriangleVertexIndices.Count);
            
            Assert.AreEqual(firstFace, parser.Triangle3dFaces[0]);
            this.TestFace(parser, firstFace, 0);

            Assert.AreEqual(lastFace, parser.Triangle3dFaces[parser.Triangle3dFaces.Count - 1]);
            // The last face starts three entries before the end of the index list; for 1764 faces
            // that is offset 5289.
            this.TestFace(parser, lastFace, parser.TriangleVertexIndices.Count - 3);
        }

        /// <summary>
        /// Test a face
        /// </summary>
        /// <param name="parser">The parser</param>
        /// <param name="face">The face to test</param>
        /// <param name="index">The index in faces</param>
        private void TestFace(StlParser parser, Triangle3dFace face, int index)
        {
            // index is an offset into TriangleVertexIndices (three times the face number), not a
            // face number; entries index to index+2 are cast to int and looked up in
            // TriangleVertices as P, Q and R.
            Assert.AreEqual(face.P, parser.TriangleVertices[(int)parser.TriangleVertexIndices[index]]);
            Assert.AreEqual(face.Q, parser.TriangleVertices[(int)parser.TriangleVertexIndices[index + 1]]);
            Assert.AreEqual(face.R, parser.TriangleVertices[(int)parser.TriangleVertexIndices[index + 2]]);
        }

        /// <summary>
        /// Checks if an ANSYS .stl file is parsed correctly
        /// </summary>
        [Test]
        public void AnsysStlASCIIFileIsParsedCorrectly()
        {
            // The epsilon is static and shared by every Gen3dVector comparison. It is zero while
            // Read runs and is set back to ComparisonEpsilon before the face assertions, so later
            // code inherits 0.0001 unless it sets its own value.
            Gen3dVector.SetComparisonEpsilon(0);
            var parser = new StlParser();
            Assert.IsTrue(parser.Read(FilePrefix + "model.stl"));
            Gen3dVector.SetComparisonEpsilon(ComparisonEpsilon);

            var firstFace = new Triangle3dFace(
                new Gen3dVector(42.89645845, 20.36403922, 0),
                new Gen3dVector(43.75065259, 19.71881082, 0),
                new Gen3dVector(44.1788105, 20.82082516, 0),
                new Gen3dVector(0, 0, 1.217593835));

            var lastFace = new Triangle3dFace(
                new Gen3dVector(66.45833333, 0, 0),
                new Gen3dVector(65.95198041, 3.093228393, 0),
                new Gen3dVector(64.9277709, 1.470257106, 0),
                new Gen3dVector(0, 0, 3.989910187));

            this.TestStl(parser, 1764, firstFace, lastFace);
        }

        /// <summary>
        /// Checks if a soliworks .stl file is parsed correctly
        /// </summary>
        [Test]
        public void SolidWorksStlASCIIFileIsParsedCorrectly()
        {
            Gen3dVector.SetComparisonEpsilon(0);
            var parser = new StlParser();
            Assert.IsTrue(parser.Read(FilePrefix + "80x40x4-1000.STL"));
            Gen3dVector.SetComparisonEpsilon(ComparisonEpsilon);
            this.SoliWorksStlFileParsedCorrectly(parser);
        }

        /// <summary>
        /// Checks if a soliworks .stl file is parsed correctly
        /// </summary>
        [Test]
        public void SolidWorksStlBinaryFileIsParsedCorrectly()
        {
            Gen3dVector.SetComparisonEpsilon(0);
            var parser = new StlParser();
            Assert.IsTrue(parser.Read(FilePrefix + "80x40x4-1000_bin.STL"));
            Gen3dVector.SetComparisonEpsilon(ComparisonEpsilon);
            this.SoliWorksStlFileParsedCorrectly(parser);
        }
    }
}
