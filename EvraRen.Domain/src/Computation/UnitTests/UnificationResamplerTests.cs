/*
 * Tests UnificationResampler.Resample in NUnit with three cases read from paired input and
 * expected-output XML files. Further tests cover linear extrapolation beyond the data range,
 * rejection of invalid arguments, and cubic resampling with very small steps. Each test checks the
 * returned values one by one against expected values within a tolerance.
 */
using System;
using NUnit.Framework;
using SharedCvTypes;

using Data = EvraRen.Domain.Computation.UnitTests.Data;

namespace EvraRen.Domain.Computation.UnitTests
{
    [TestFixture]
    public class UnificationResamplerTests
    {
        /// <summary>
        /// Input and output files alternate, so case i reads entries 2i and 2i+1, e.g. case 1 reads
        /// Input01 and Output01.
        /// </summary>
        private static readonly string[] paths = {
            System.IO.Path.Combine(TestContext.CurrentContext.TestDirectory, "Domain", "Data", "UnificationResamplerTestsDataInput00.xml"),
            System.IO.Path.Combine(TestContext.CurrentContext.TestDirectory, "Domain", "Data", "UnificationResamplerTestsDataOutput00.xml"),
            System.IO.Path.Combine(TestContext.CurrentContext.TestDirectory, "Domain", "Data", "UnificationResamplerTestsDataInput01.xml"),
            System.IO.Path.Combine(TestContext.CurrentContext.TestDirectory, "Domain", "Data", "UnificationResamplerTestsDataOutput01.xml"),
            System.IO.Path.Combine(TestContext.CurrentContext.TestDirectory, "Domain", "Data", "UnificationResamplerTestsDataInput02.xml"),
            System.IO.Path.Combine(TestContext.CurrentContext.TestDirectory, "Domain", "Data", "UnificationResamplerTestsDataOutput02.xml")
        };

        private void UnificationResamplerTests_Case(int icase)
        {
            // given
            var serializer = new System.Runtime.Serialization.DataContractSerializer(
                typeof(Data.UnificationResamplerTestsInput));
            Data.UnificationResamplerTestsInput input;
            using (var sr = System.Xml.XmlReader.Create(paths[icase * 2]))
            {
                input = (Data.UnificationResamplerTestsInput)serializer.ReadObject(sr);
            }
            // A new serializer is needed because DataContractSerializer is bound to the type it
            // was created for.
            serializer = new System.Runtime.Serialization.DataContractSerializer(
                typeof(Data.UnificationResamplerTestsOutput));
            Data.UnificationResamplerTestsOutput expectedOutput;
            using (var sr = System.Xml.XmlReader.Create(paths[icase * 2 + 1]))
            {
                expectedOutput = (Data.UnificationResamplerTestsOutput)serializer.ReadObject(sr);
            }

            // when
            double[] testedOutput = UnificationResampler.Resample(
                input.Dataset, input.Interpolation, input.Sampling, input.Start, input.End);

            // then > output must correspond with the expected output
            Assert.AreEqual(expectedOutput.Dataset.Length, testedOutput.Length);
            // Only Y values are compared, each within ToleranceY; expected X values and ToleranceX
            // are not checked, since the result holds only values.
            for (int i = 0; i < testedOutput.Length; i++)
            {
                Assert.AreEqual(expectedOutput.Dataset[i].Y, testedOutput[i], expectedOutput.ToleranceY);
            }
        }

        [Test]
        public void UnificationResamplerTests_Case0()
        {
            UnificationResamplerTests_Case(0);
        }

        [Test]
        public void UnificationResamplerTests_Case1()
        {
            UnificationResamplerTests_Case(1);
        }

        [Test]
        public void UnificationResamplerTests_Case2()
        {
            UnificationResamplerTests_Case(2);
        }

        [Test]
        public void UnificationResamplerTests_Extrapolation()
        {
            // given
            PointD[] dataset = new PointD[]
                {
                    new PointD(1, 3),
                    new PointD(2, 4),
                    new PointD(3, 5),
                    new PointD(4, 6)
                };
            float start = 0;
            float end = 5;
            float step = 0.5f;

            // when
            double[] result = UnificationResampler.Resample(
                dataset, UnificationResampler.Interpolation.Linear, step, start, end);

            // then
            int istep = -1;
            // 0.5 is exact in float, so the loop visits the 11 positions 0, 0.5, ... 5 and
            // requires at least that many results.
            for (float x = start; x <= end; x += step)
            {
                istep++;
                Assert.IsTrue(result.Length > istep);
                Assert.AreEqual(x + 2, result[istep], 1e-6);
            }
        }

        [Test]
        public void UnificationResamplerTests_InputValidation()
        {
            // given
            PointD[] dataset = new PointD[1];

            Assert.Throws(typeof(ArgumentNullException), () =>
                UnificationResampler.Resample(null, UnificationResampler.Interpolation.Nearest, 0, 0, 0));

            Assert.Throws(typeof(ArgumentException), () =>
                UnificationResampler.Resample(dataset, UnificationResampler.Interpolation.Nearest, 0, 0, 0));

            dataset = new PointD[]
                {
                    new PointD(0, 1),
                    new PointD(1, 0),
                    new PointD(2, 2),
                    new PointD(3, 3)
                };

            // Zero step is rejected even for a dataset with increasing X values.
            Assert.Throws(typeof(ArgumentException), () =>
                UnificationResampler.Resample(dataset, UnificationResampler.Interpolation.Nearest, 0, 0, 0));
            // A start of 0.7 after an end of 0.5 is rejected.
            Assert.Throws(typeof(ArgumentException), () =>
                UnificationResampler.Resample(dataset, UnificationResampler.Interpolation.Nearest, 1, (float)0.7, 0.5));
        }

        [Test]
        public void UnificationResamplerTests_SmallSteps()
        {
            // given
            PointD[] dataset = new PointD[]
                {
                    new PointD(1, 1), new PointD(1.000001, 2), new PointD(1.000002, 3),
                    new PointD(1.000003, 4), new PointD(1.000004, 5)
                };
            double start = 1;
            double end = 1.000004;
            double step = 0.0000005;

            // when
            double[] result = UnificationResampler.Resample(
                dataset, UnificationResampler.Interpolation.Cubic, step, start, end);

            // then
            int istep = -1;
            // x accumulates rounding error from repeated addition, so the number of checked
            // positions depends on whether the last sum stays at or below end.
            for (double x = start; x <= end; x += step)
            {
                istep++;
                Assert.IsTrue(result.Length > istep);
                Assert.AreEqual(((x - 1) * 1000000) + 1, result[istep], 1e-6);
            }
        }
    }
}
