/*
 * Tests Intersections.LineAndDatasetIntersection with a null argument, a hand-built dataset and
 * three XML-driven cases. Each data case uses its index to pick an input file, which holds the
 * line and points, and an output file, which holds the expected point and a tolerance per axis.
 * The case methods only pass that index, so a new case needs two more entries in paths and its own
 * test method.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using NUnit.Framework;
using TestFixtureAttribute = NUnit.Framework.TestFixtureAttribute;

namespace EvraRen.Domain.Computation.Geometry.Tests
{
    [TestFixture]
    public class IntersectionsUnitTests
    {
        /// <summary>
        /// Paths come in input and output pairs; case n reads entries 2n and 2n+1.
        /// </summary>
        static readonly string[] paths =
            {
                System.IO.Path.Combine(TestContext.CurrentContext.TestDirectory, "Domain", "Data", "LineAndDatasetIntersectionInput.xml"),
                System.IO.Path.Combine(TestContext.CurrentContext.TestDirectory, "Domain", "Data", "LineAndDatasetIntersectionOutput.xml"),
                System.IO.Path.Combine(TestContext.CurrentContext.TestDirectory, "Domain", "Data", "LineAndDatasetIntersectionInput01.xml"),
                System.IO.Path.Combine(TestContext.CurrentContext.TestDirectory, "Domain", "Data", "LineAndDatasetIntersectionOutput01.xml"),
                System.IO.Path.Combine(TestContext.CurrentContext.TestDirectory, "Domain", "Data", "LineAndDatasetIntersectionInput02.xml"),
                System.IO.Path.Combine(TestContext.CurrentContext.TestDirectory, "Domain", "Data", "LineAndDatasetIntersectionOutput02.xml"),
            };

        private void LineAndDatasetIntersection_Case(int icase)
        {
            // Parse input
            var serializer = new XmlSerializer(typeof(Data.LineAndDatasetIntersectionInput));
            Data.LineAndDatasetIntersectionInput input;
            // The index math requires paths to hold whole pairs; Case(3) would read paths[6] and
            // throw IndexOutOfRangeException.
            using (var reader = System.Xml.XmlReader.Create(paths[icase * 2 + 0]))
            {
                input = (Data.LineAndDatasetIntersectionInput)serializer.Deserialize(reader);
            }

            // Parse output
            serializer = new XmlSerializer(typeof(Data.LineAndDatasetIntersectionOutput));
            Data.LineAndDatasetIntersectionOutput output;
            using (var reader = System.Xml.XmlReader.Create(paths[icase * 2 + 1]))
            {
                output = (Data.LineAndDatasetIntersectionOutput)serializer.Deserialize(reader);
            }

            // The result comes only from the deserialized input; the output file is used for
            // nothing but the assertions below.
            var result = Intersections.LineAndDatasetIntersection(input.Line, input.Dataset);

            // Every data case must produce an intersection; the coordinates are then compared
            // within the tolerances stored in the output file.
            Assert.IsTrue(result.IsValid);
            // The three-argument AreEqual passes when the two values differ by at most the
            // tolerance, so a zero tolerance in the output file demands an exact match.
            Assert.AreEqual(output.Result.X, result.X, output.ResultXTolerance);
            Assert.AreEqual(output.Result.Y, result.Y, output.ResultYTolerance);
        }

        [Test]
        public void LineAndDatasetIntersection_ArgumentValidation()
        {
            // A null dataset must throw before any geometry is computed.
            Assert.Throws<ArgumentNullException>(() => Intersections.LineAndDatasetIntersection(new DoubleLineEquation(), null));
        }

        /// <summary>A dataset crossing y = 0 upwards, far above it, then back: only the first crossing counts.</summary>
        [Test]
        public void LineAndDatasetIntersection_StopsAboveTheLine()
        {
            // The first segment crosses y = 0 at ratio 0.5, giving x = 0.5. The second misses with
            // ratio -1/9, but it is not far enough to stop the scan: its nearer end is 1 from the
            // line, against a length of about 9.06. The third is parallel and 10 from the line,
            // longer than its length 1, so the scan stops before the last segment's crossing near
            // x = 3.91.
            var dataset = new[] { new PointF(0, -1), new PointF(1, 1), new PointF(2, 10), new PointF(3, 10), new PointF(4, -1) };
            var result = Intersections.LineAndDatasetIntersection(new DoubleLineEquation(0, 0), dataset);
            Assert.AreEqual(0.5, result.X, 1e-6);
        }

        [Test]
        public void LineAndDatasetIntersection_Case0()
        {
            LineAndDatasetIntersection_Case(0);
        }

        [Test]
        public void LineAndDatasetIntersection_Case1()
        {
            LineAndDatasetIntersection_Case(1);
        }

        [Test]
        public void LineAndDatasetIntersection_Case2()
        {
            LineAndDatasetIntersection_Case(2);
        }
    }
}
