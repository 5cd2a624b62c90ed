using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace EvraRen.UI.Controls
{
    /// <summary>
    /// General utility class for laying out application main and auxiliary windows.
    /// </summary>
    public static class WindowLayoutEngine
    {
        /// <summary>
        /// Stored scene window positions for refilling.
        /// </summary>
        private static readonly Queue<Point> StoredSceneWindowPositions = new Queue<Point>();

        /// <summary>
        /// Counts every scene window placed, including reused positions, and so sets how far the
        /// next new window cascades.
        /// </summary>
        private static int SceneWindowCount;

        /// <summary>
        /// Primary screen working area for placing new windows
        /// </summary>
        private static Rectangle Area = Screen.PrimaryScreen.WorkingArea;

        /// <summary>
        /// Lays out window centered on top of the primary screen.
        /// </summary>
        /// <param name="window"></param>
        public static void PlaceMainWindow(Form window)
        {
            // average of left and right boundaries minus half width of the window -- get left coordinate of the window to place it horizontally centered
            int xStart = Area.Left + (Area.Width - window.Width)/2;

            // place the window so that it denotes top left corner
            int yStart = Area.Top;

            window.Location = new Point(xStart, yStart);
            // Manual start position is needed, otherwise Windows ignores the Location set here
            // when the form is shown.
            window.StartPosition = FormStartPosition.Manual;
        }

        /// <summary>
        /// Lays out newly created scene window. New scene windows will be drawn so that they cascade to the left bottom corner of the screen.
        /// </summary>
        /// <param name="window"></param>
        public static void PlaceSceneWindow(Form window)
        {
            int xStart;
            int yStart;

            // if there is a removed scene window position available in the queue, use it
            if (StoredSceneWindowPositions.Count > 0)
            {
                // Freed positions are reused in first-in, first-out order before any new cascade
                // slot is used.
                Point storedPosition = StoredSceneWindowPositions.Dequeue();
                xStart = storedPosition.X;
                yStart = storedPosition.Y;
            }
            else // there are no removed scene windows, we have to place it somewhere
            {
                // Each new window moves right by a third of its own width; with a width of 300,
                // the third window (count 2) starts 200 pixels in from the left edge.
                xStart = Area.Left + (window.Width/3)*SceneWindowCount;
                // Windows climb upward by one title bar each, so they cascade up from the bottom
                // left corner; the first one sits flush with the bottom.
                yStart = Area.Bottom - window.Height - SceneWindowCount*GetTitleBarHeight(window);
            }

            SceneWindowCount++;

            window.Location = new Point(xStart, yStart);
            window.StartPosition = FormStartPosition.Manual;
        }

        private static int GetTitleBarHeight(Form window)
        {
            // Distance from the window's outer top edge to the top of its client area in screen
            // coordinates, which is the title bar plus the top border.
            return window.RectangleToScreen(window.ClientRectangle).Top - window.Top;
        }

        /// <summary>
        /// Places any window horizontally centered and vertically approximately one third from top, and sets form start position to manual.
        /// </summary>
        /// <param name="window"></param>
        public static void PlaceWindowToCenter(Form window)
        {
            // average of left and right boundaries minus half width of the window -- get left coordinate of the window to place it horizontally centered
            int xStart = Area.Left + (Area.Width - window.Width)/2;

            // top boundary plus 30 % of the area height -- get top coordinate of the window
            int yStart = Area.Top + (int) (Area.Height*0.3);

            window.Location = new Point(xStart, yStart);
            window.StartPosition = FormStartPosition.Manual;
        }

        /// <summary>
        /// Clear any stored scene window positions and sets the counter back to zero.
        /// </summary>
        public static void ResetSceneWindowCounter()
        {
            // Clearing the queue as well stops old freed positions from being handed out after the
            // reset.
            StoredSceneWindowPositions.Clear();
            SceneWindowCount = 0;
        }

        /// <summary>
        /// Places to the internal storage position prepared for reusing.
        /// </summary>
        /// <param name="position">Position to put.</param>
        public static void ReuseSceneWindowPosition(Point position)
        {
            // No check is made, so the same position can be queued twice and given to two windows.
            StoredSceneWindowPositions.Enqueue(position);
        }
    }
}
