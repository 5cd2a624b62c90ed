/*
 * Copies a rectangular region out of a row-major byte buffer into a caller-allocated array,
 * treating each ROI unit as one byte. The method checks all its arguments first and then copies. A
 * full-width ROI is copied in one block; any other ROI is copied row by row.
 */
using System;
using System.Drawing;

namespace EvraRen.Domain.Cameras
{
    public static class ArrayExtensions
    {
        public static void CopyRoiTo(this byte[] srcData, int srcRowByteLength, Rectangle srcRoi, byte[] allocatedDestData)
        {
            if (srcData == null)
            {
                throw new ArgumentNullException("srcData");
            }
            if (allocatedDestData == null)
            {
                throw new ArgumentNullException("allocatedDestData");
            }
            if (srcRowByteLength <= 0 || srcRowByteLength > srcData.Length)
            {
                throw new ArgumentException("srcRowByteLength is invalid.");
            }
            // The source must hold a whole number of rows. For example, a length of 50 with rows
            // of 10 bytes gives 5 rows, while a length of 55 is rejected.
            int rows = srcData.Length / srcRowByteLength;
            if (rows * srcRowByteLength != srcData.Length)
            {
                throw new ArgumentException("srcRowByteLength is invalid: srcData would have non-integral number of rows.");
            }
            int destDataLength = srcRoi.Width * srcRoi.Height;
            if (destDataLength <= 0)
            {
                throw new ArgumentException("srcRoi cannot be empty.");
            }
            if (destDataLength != allocatedDestData.Length)
            {
                throw new ArgumentException("ROI size must be the same as the size of the output array.");
            }
            // The ROI must lie wholly inside the grid of srcRowByteLength columns by rows rows.
            // Because of this check, no BlockCopy can run past the source array.
            if (!new Rectangle(0, 0, srcRowByteLength, rows).Contains(srcRoi))
            {
                throw new ArgumentException("ROI is not entirely contained within the source data array.");
            }
            // Example: with rows of 10 bytes, ROI (2,1,3,2) starts at byte 12. It copies 3 bytes
            // from 12 and from 22 into destination offsets 0 and 3.
            int srcArrayPos = (srcRoi.Top * srcRowByteLength) + srcRoi.Left;
            if (srcRowByteLength == srcRoi.Width)
            {
                // It's the entire width, so we can copy all at once.
                System.Buffer.BlockCopy(srcData, srcArrayPos, allocatedDestData, 0, srcRoi.Width * srcRoi.Height);
                return;
            }
            // Copy row by row.
            int destArrayPos = 0;
            for (int y = 0; y < srcRoi.Height; y++)
            {
                System.Buffer.BlockCopy(srcData, srcArrayPos, allocatedDestData, destArrayPos, srcRoi.Width);
                srcArrayPos += srcRowByteLength;
                destArrayPos += srcRoi.Width;
            }
        }
    }
}
