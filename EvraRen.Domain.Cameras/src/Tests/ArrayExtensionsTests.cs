/*
 * Checks CopyRoiTo, which copies a rectangle out of a row-major byte image of a given width into a
 * packed destination array, and the argument errors it raises. Every test reads the shared SrcData
 * as a 3-wide, 4-high image and sizes its destination to the rectangle's width times height.
 */
namespace EvraRen.Domain.Cameras.Tests
{
    using System;
    using System.Drawing;
    using NUnit.Framework;

    [TestFixture]
    public class ArrayExtensionsTests
    {
        /// <summary>
        /// Laid out at width 3, the rows are 11 22 33, 44 55 66, 77 88 99 and 100 110 120.
        /// </summary>
        private static readonly byte[] SrcData = new byte[] 
        {
            11, 22, 33, 44, 55, 66,
            77, 88, 99, 100, 110, 120
        };

        [Test]
        public void CopyByteDataRoiIntoArray_CopiesFullImageCorrectly()
        {
            var roi = new Rectangle(0, 0, 3, 4);
            byte[] copyToData = new byte[3 * 4];
            SrcData.CopyRoiTo(3, roi, copyToData);
            Assert.AreEqual(SrcData, copyToData);
        }

        [Test]
        public void CopyByteDataRoiIntoArray_CopiesBorderImageRoiCorrectly()
        {
            // Columns 1 and 2 of every row, so each 3-byte row gives its last two bytes, such as
            // 22 and 33 from the first row.
            var roi = new Rectangle(1, 0, 2, 4);
            byte[] copyToData = new byte[2 * 4];
            SrcData.CopyRoiTo(3, roi, copyToData);
            Assert.AreEqual(new byte[] { 22, 33, 55, 66, 88, 99, 110, 120 }, copyToData);
        }

        [Test]
        public void CopyByteDataRoiIntoArray_CopiesFullImageWidthCorrectly()
        {
            // Rows 1 and 2 whole, which are bytes 3 to 8 of the source in order.
            var roi = new Rectangle(0, 1, 3, 2);
            byte[] copyToData = new byte[3 * 2];
            SrcData.CopyRoiTo(3, roi, copyToData);
            Assert.AreEqual(new byte[] { 44, 55, 66, 77, 88, 99 }, copyToData);
        }

        [Test]
        public void CopyByteDataRoiIntoArray_CopiesImageRoiCorrectly()
        {
            // The single pixel at column 2, row 2 sits at index 2 * 3 + 2 = 8, which holds 99.
            var roi = new Rectangle(2, 2, 1, 1);
            byte[] copyToData = new byte[1];
            SrcData.CopyRoiTo(3, roi, copyToData);
            Assert.AreEqual(new byte[] { 99 }, copyToData);
        }

        [Test]
        public void CopyByteDataRoiIntoArray_ThrowsExceptionsOnInvalidInput()
        {
            byte[] nullData = null;
            byte[] fullDestData = new byte[3 * 4];
            byte[] validDestData = new byte[2 * 3];

            var outRoi = new Rectangle(-1, -1, 1, 1);
            // This rectangle lies inside the image, but its call pairs a 1-pixel area with a
            // 12-byte destination.
            var nullRoi = new Rectangle(1, 1, 1, 1);
            var fullRoi = new Rectangle(0, 0, 3, 4);
            var validRoi = new Rectangle(1, 1, 2, 3);

            Assert.Throws<ArgumentNullException>(
                () => nullData.CopyRoiTo(3, fullRoi, fullDestData));
            Assert.Throws<ArgumentException>(
                () => SrcData.CopyRoiTo(0, fullRoi, fullDestData));
            Assert.Throws<ArgumentException>(
                () => SrcData.CopyRoiTo(3, nullRoi, fullDestData));
            Assert.Throws<ArgumentException>(
                () => SrcData.CopyRoiTo(3, outRoi, fullDestData));
            Assert.Throws<ArgumentNullException>(
                () => SrcData.CopyRoiTo(3, fullRoi, nullData));
            // Width 9 with a 12-byte source cannot hold the 4 rows the full rectangle asks for.
            Assert.Throws<ArgumentException>(
                () => SrcData.CopyRoiTo(9, fullRoi, fullDestData));
            // This rectangle ends at x 3 and y 4, inside the image, so only its 6-pixel area
            // against the 12-byte destination sets this call apart.
            Assert.Throws<ArgumentException>(
                () => SrcData.CopyRoiTo(3, validRoi, fullDestData));
        }
    }
}
