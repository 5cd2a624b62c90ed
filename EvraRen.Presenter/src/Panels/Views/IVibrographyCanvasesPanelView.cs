using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Interface for the exFreq panel.
    /// </summary>
    public interface IVibrographyCanvasesPanelView : IPanelView, IDisposable
    {
        /// <summary>
        /// Sets the displayed gray-scale image to the provided camera frame, with kept shear enabling the user
        /// to collect measurement points in the image.
        /// </summary>
        /// <param name="frame">
        /// Camera frame with the high-precision undistorted image to set to the canvas.
        /// </param>
        void DisplaySceneImage(CameraFrameData frame);

        /// <summary>
        /// Displays a very thin blue line under the provided (sub-pixel) location. This line is unzoomable,
        /// undraggable and constant-sized. Its purpose is to highlight a measuring probe.
        /// </summary>
        void DisplayPoint(string name, DoublePoint point);

        /// <summary>
        /// Displays a very thin blue line under the provided (sub-pixel) location. This line is unzoomable,
        /// undraggable and constant-sized. Its purpose is to highlight a measuring probe.
        /// </summary>
        void DisplayLine(string name, DoubleLine line);

        /// <summary>
        /// The validity flags and indices describe the grid cells of the polygonal area; invalid
        /// cells are skipped when the grid is drawn.
        /// </summary>
        void DisplayGrid(ReferencePolygonalArea polygonalArea, bool[] validityFlags, uint[] indices);

        /// <summary>
        /// Entries line up with the visible primitives, and a null entry means there is no value
        /// for that primitive.
        /// </summary>
        void UpdateValuesInVisiblePrimitives(double?[] amplitudes, double?[] phases, string physicalUnit);

        /// <summary>
        /// Phases use the circular scale, so that the colours wrap around and values near the two
        /// ends of the range look alike.
        /// </summary>
        void SetColorScheme(uint[] colorScale, uint[] circularColorScale);
    }
}
