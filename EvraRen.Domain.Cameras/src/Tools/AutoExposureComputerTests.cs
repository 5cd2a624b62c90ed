/*
 * Drives AutoExposureComputer.ComputeNewExposure with 256-byte Gray8 frames filled by a loop, and
 * checks the suggested exposure against a current exposure of 1. White frames must lower it and
 * black frames must raise it, while a 0 to 255 ramp or a uniform 130 must keep it close. Each test
 * builds the computer with the same arguments, passes 0 and null for the other inputs and disposes
 * the frame through its using block.
 */
namespace EvraRen.Domain.Cameras.Tools
{
    using NUnit.Framework;

    [TestFixture]
    public class AutoExposureComputerTests
    {
        [Test]
        public void AutoExposureComputer_Decrease()
        {
            using (var frame = new CameraFrameData(PixelDataTypes.Gray8, 256))
            {
                // white image so low exposure
                for (int i = 0; i < 256; i++)
                {
                    frame.Data[i] = 255;
                }

                double currentExposure = 1;
                var sut = new AutoExposureComputer(0.01, 100);
                // The result is nullable, so each test first asserts that a value came back before
                // comparing it.
                var output = sut.ComputeNewExposure(0, frame, null, currentExposure);
                Assert.IsTrue(output.HasValue);
                // Strictly lower, since every pixel is at the top of the byte range.
                Assert.IsTrue(currentExposure > output.Value);
            }
        }

        [Test]
        public void AutoExposureComputer_Increase()
        {
            using (var frame = new CameraFrameData(PixelDataTypes.Gray8, 256))
            {
                // all black so high exposure
                for (int i = 0; i < 256; i++)
                {
                    frame.Data[i] = 0;
                }

                double currentExposure = 1;
                var sut = new AutoExposureComputer(0.01, 100);
                var output = sut.ComputeNewExposure(0, frame, null, currentExposure);
                Assert.IsTrue(output.HasValue);
                Assert.IsTrue(currentExposure < output.Value);
            }
        }

        [Test]
        public void AutoExposureComputer_Stability()
        {
            using (var frame = new CameraFrameData(PixelDataTypes.Gray8, 256))
            {
                // pixel data range is 0 - 255
                for (int i = 0; i < 256; i++)
                {
                    // Each byte value appears once, so the mean level is 127.5.
                    frame.Data[i] = (byte)i;
                }

                double currentExposure = 1;
                var sut = new AutoExposureComputer(0.01, 100);
                var output = sut.ComputeNewExposure(0, frame, null, currentExposure);
                Assert.IsTrue(output.HasValue);
                // A tolerance of 0.1 on an exposure of 1 allows a change of up to 10 percent.
                Assert.AreEqual(currentExposure, output.Value, 1e-1);
            }
        }

        [Test]
        public void AutoExposureComputer_Stability2()
        {
            using (var frame = new CameraFrameData(PixelDataTypes.Gray8, 256))
            {
                for (int i = 0; i < 256; i++)
                {
                    frame.Data[i] = 130;
                }

                double currentExposure = 1;
                var sut = new AutoExposureComputer(0.01, 100);
                var output = sut.ComputeNewExposure(0, frame, null, currentExposure);
                Assert.IsTrue(output.HasValue);
                // This tolerance of 1e-5 is far tighter than the ramp's 0.1, so a uniform 130 must
                // leave the exposure practically unchanged.
                Assert.AreEqual(currentExposure, output.Value, 1e-5);
            }
        }
    }
}
