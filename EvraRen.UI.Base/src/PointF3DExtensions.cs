using EvraRen.Domain.DataTypes.Geometry;
using OpenGLCanvasBase;

namespace EvraRen.UI.Base {
    /// <summary>
    /// Converts the domain's points to the 3D canvases' single-precision points.
    /// </summary>
    public static class PointF3DExtensions {
        /// <summary>
        /// The point's coordinates as floats; an invalid point keeps its stored coordinates.
        /// </summary>
        public static PointF3D ToPointF3D(this DoublePoint point) {
            return new PointF3D((float)point.X, (float)point.Y, (float)point.Z);
        }
    }
}
