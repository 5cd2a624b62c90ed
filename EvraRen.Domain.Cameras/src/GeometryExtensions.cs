/*
 * Clamps rectangles into an area of size maxSize. CreateWithAdjustedLocation keeps the clamped
 * size and slides the rectangle back inside. CreateWithAdjustedSize keeps the clamped position and
 * trims the size.
 */
using System.Drawing;

namespace EvraRen.Domain.Cameras
{
    public static class GeometryExtensions
    {
        /// <summary>
        /// With maxSize 100x80, rect (90,10,30,20) passes the clamp unchanged. Since 90+30 &gt;
        /// 100, X becomes 70, giving (70,10,30,20).
        /// </summary>
        public static Rectangle CreateWithAdjustedLocation(this Rectangle rect, Size maxSize)
        {
            rect = rect.LimitToFit(maxSize);
            if (rect.X + rect.Width > maxSize.Width)
            {
                rect.X = maxSize.Width - rect.Width;
            }
            if (rect.Y + rect.Height > maxSize.Height)
            {
                rect.Y = maxSize.Height - rect.Height;
            }
            return rect;
        }

        /// <summary>
        /// With the same inputs, Width becomes 100-90 = 10, giving (90,10,10,20).
        /// </summary>
        public static Rectangle CreateWithAdjustedSize(this Rectangle rect, Size maxSize)
        {
            rect = rect.LimitToFit(maxSize);
            if (rect.X + rect.Width > maxSize.Width)
            {
                rect.Width = maxSize.Width - rect.X;
            }
            if (rect.Y + rect.Height > maxSize.Height)
            {
                rect.Height = maxSize.Height - rect.Y;
            }
            return rect;
        }

        /// <summary>
        /// Clamps X to the range 0 to Width-1 and Y to the range 0 to Height-1, so the position
        /// always falls on a pixel inside the area.
        /// </summary>
        private static Point LimitToFit(this Point pos, Size maxSize)
        {
            if (pos.X < 0)
            {
                pos.X = 0;
            }
            else if (pos.X >= maxSize.Width)
            {
                pos.X = maxSize.Width - 1;
            }
            if (pos.Y < 0)
            {
                pos.Y = 0;
            }
            else if (pos.Y >= maxSize.Height)
            {
                pos.Y = maxSize.Height - 1;
            }
            return pos;
        }

        /// <summary>
        /// Clamps each dimension to the range 1 to the maximum. A zero or negative size becomes 1
        /// rather than empty.
        /// </summary>
        private static Size LimitToFit(this Size size, Size maxSize)
        {
            if (size.Width > maxSize.Width)
            {
                size.Width = maxSize.Width;
            }
            else if (size.Width <= 0)
            {
                size.Width = 1;
            }
            if (size.Height > maxSize.Height)
            {
                size.Height = maxSize.Height;
            }
            else if (size.Height <= 0)
            {
                size.Height = 1;
            }
            return size;
        }

        private static Rectangle LimitToFit(this Rectangle rect, Size maxSize)
        {
            return new Rectangle(rect.Location.LimitToFit(maxSize), rect.Size.LimitToFit(maxSize));
        }
    }
}
