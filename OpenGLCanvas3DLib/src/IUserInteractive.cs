using System;
using System.Drawing;
using System.Windows.Forms;
using OpenGLCanvasBase;

namespace OpenGLCanvas3DLib
{
    /// <summary>
    /// What a 3D overlay sees of its canvas: the drawing service, the movement lock, the scene
    /// box, window coordinates and the RC thread.
    /// </summary>
    public interface IUserInteractive
    {
        void RefreshWindow();

        GLRenderingService3D RenderingService { get; }

        object MovementLock { get; set; }

        Size CanvasSize { get; }

        void RunOnRCThread(Action action);

        void SetCursor(Cursor cursor);

        PointF GetWindowCoords(PointF3D pointInNDC);

        RectangleF3D BoundingBox { get; }

        float VectorMultiplier { get; }
    }
}
