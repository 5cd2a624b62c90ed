using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using OpenGLCanvasBase;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace OpenGLCanvas3DLib
{
    /// <summary>
    /// The drawing side of OpenGLCanvas3D: the view (zoom, rotation, panning, rotation pivot,
    /// ortho or perspective), the scene bounding box, the registered overlays and their input.
    /// The scene is moved so that the pivot (Origin) is at the centre and scaled so that the
    /// longest side of the bounding box is one unit; it is turned by the committed rotation and
    /// the rotation of the drag, panned by TranslationX/Y and seen from a distance of Zoom * 1.5
    /// units (the ortho view shows the same height as the perspective view does at the pivot).
    /// </summary>
    internal class GLNativeWindow3D : GLNativeWindowBase
    {
        private const float FieldOfViewY = 45.0f;
        private const float DistancePerZoom = 1.5f;

        private readonly OpenGLCanvas3D m_canvas;
        private readonly List<GLOverlayBase> m_overlays = new List<GLOverlayBase>();
        private GLRenderingService3D m_renderingService;
        private Matrix4 m_committedRotation = Matrix4.Identity;
        private bool m_eventsRegistered;

        public GLNativeWindow3D(OpenGLCanvas3D owner)
            : base(owner)
        {
            m_canvas = owner;
            Zoom = DefaultZoom;
            CenterOrigin = true;
        }

        public bool Ortho { get; set; }

        public float Zoom { get; set; }

        public float DefaultZoom
        {
            get { return 1.0f; }
        }

        /// <summary>
        /// Degrees of the drag not yet committed, about the window's X and Y axes.
        /// </summary>
        public float RotationX { get; set; }

        public float RotationY { get; set; }

        /// <summary>
        /// Panning of the view, in scaled scene units.
        /// </summary>
        public float TranslationX { get; set; }

        public float TranslationY { get; set; }

        /// <summary>
        /// The rotation pivot, used unless CenterOrigin puts it at the bounding box centre.
        /// </summary>
        public PointF3D Origin { get; set; }

        public bool CenterOrigin { get; set; }

        public bool LockOrigin { get; set; }

        public RectangleF3D BoundingBox { get; set; }

        /// <summary>
        /// While set, each frame grows the bounding box to the extent of the scene overlays.
        /// </summary>
        public bool ExpandBoundingBox { get; set; }

        /// <summary>
        /// While set, the bounding box is computed only when RecomputeBoundingBox is called;
        /// otherwise an empty box is computed from the scene overlays when a frame is drawn.
        /// </summary>
        public bool ComputeBBOnDemand { get; set; }

        public GLRenderingService3D RenderingService
        {
            get { return m_renderingService; }
        }

        public void RegisterOverlay(GLOverlayBase overlay)
        {
            if (overlay == null)
            {
                throw new ArgumentNullException("overlay");
            }
            m_overlays.Add(overlay);
            overlay.OverlayRegistered = true;
            if (m_eventsRegistered)
            {
                RegisterEvents();
            }
        }

        /// <summary>
        /// Hands the canvas mouse input on to the visible screen overlays, the topmost (last
        /// registered) first. Calling it again does not hand anything on twice.
        /// </summary>
        public override void RegisterEvents()
        {
            m_canvas.CanvasMouseDown -= OnCanvasMouseDown;
            m_canvas.CanvasMouseUp -= OnCanvasMouseUp;
            m_canvas.CanvasMouseMove -= OnCanvasMouseMove;
            m_canvas.CanvasMouseClick -= OnCanvasMouseClick;
            m_canvas.CanvasMouseDown += OnCanvasMouseDown;
            m_canvas.CanvasMouseUp += OnCanvasMouseUp;
            m_canvas.CanvasMouseMove += OnCanvasMouseMove;
            m_canvas.CanvasMouseClick += OnCanvasMouseClick;
            m_eventsRegistered = true;
        }

        public void RecomputeBoundingBox()
        {
            RectangleF3D? box = ComputeBoundingBox();
            BoundingBox = box.HasValue ? box.Value : new RectangleF3D();
        }

        public void ResetView()
        {
            Zoom = DefaultZoom;
            RotationX = 0.0f;
            RotationY = 0.0f;
            TranslationX = 0.0f;
            TranslationY = 0.0f;
            m_committedRotation = Matrix4.Identity;
        }

        /// <summary>
        /// Adds the rotation of the drag to the committed rotation.
        /// </summary>
        public void CommitRotation()
        {
            m_committedRotation = m_committedRotation * DragRotation();
            RotationX = 0.0f;
            RotationY = 0.0f;
        }

        protected override GLRenderingServiceBase CreateRenderingService()
        {
            m_renderingService = new GLRenderingService3D(HDeviceContext, RenderingContext);
            return m_renderingService;
        }

        protected override void RenderScene()
        {
            UpdateBoundingBox();
            Size size = m_canvas.ClientSize;
            int width = Math.Max(1, size.Width);
            int height = Math.Max(1, size.Height);
            float aspect = width / (float)height;
            float distance = Zoom * DistancePerZoom;

            RectangleF3D box = BoundingBox;
            PointF3D pivot = CenterOrigin
                ? new PointF3D(box.X + box.SizeX * 0.5f, box.Y + box.SizeY * 0.5f, box.Z + box.SizeZ * 0.5f)
                : Origin;
            float extent = Math.Max(box.SizeX, Math.Max(box.SizeY, box.SizeZ));
            float scale = extent > 0.0f ? 1.0f / extent : 1.0f;

            // Row vectors (OpenTK): the leftmost matrix acts first.
            Matrix4 modelView = Matrix4.CreateTranslation(-pivot.X, -pivot.Y, -pivot.Z)
                * Matrix4.Scale(scale)
                * m_committedRotation * DragRotation()
                * Matrix4.CreateTranslation(TranslationX, TranslationY, -distance);
            Matrix4 projection;
            if (Ortho)
            {
                float halfHeight = distance * (float)Math.Tan(FieldOfViewY * Math.PI / 360.0);
                projection = Matrix4.CreateOrthographicOffCenter(-halfHeight * aspect, halfHeight * aspect, -halfHeight, halfHeight, 0.01f, distance + 100.0f);
            }
            else
            {
                projection = Matrix4.CreatePerspectiveFieldOfView((float)(FieldOfViewY * Math.PI / 180.0), aspect, 0.01f, distance + 100.0f);
            }

            LoadTransforms(modelView, projection);
            GL.Enable(EnableCap.DepthTest);
            GL.DepthFunc(DepthFunction.Lequal);
            GL.LineStipple(2, 0x0F0F);
            m_renderingService.SetInvariantRenderingParams(Ortho, pivot, height);
            foreach (GLOverlayBase overlay in m_overlays.ToArray())
            {
                if (!(overlay is GLScreenOverlayBase))
                {
                    overlay.Render();
                }
            }

            // Screen overlays: window pixels, y down, over the whole scene.
            LoadTransforms(Matrix4.Identity, Matrix4.CreateOrthographicOffCenter(0.0f, width, height, 0.0f, -1.0f, 1.0f));
            GL.Disable(EnableCap.DepthTest);
            foreach (GLOverlayBase overlay in m_overlays.ToArray())
            {
                if (overlay is GLScreenOverlayBase)
                {
                    overlay.Render();
                }
            }
        }

        private void LoadTransforms(Matrix4 modelView, Matrix4 projection)
        {
            GL.MatrixMode(MatrixMode.Projection);
            GL.LoadMatrix(ref projection);
            GL.MatrixMode(MatrixMode.Modelview);
            GL.LoadMatrix(ref modelView);
            var mv = new ManagedMatrix(4);
            mv.LoadMatrix(ToArray(modelView));
            var mvp = new ManagedMatrix(4, mv);
            mvp.LoadMatrix(ToArray(projection));
            m_renderingService.SetTransforms(mv, mvp);
        }

        /// <summary>
        /// OpenTK keeps a row-vector matrix row by row, which is the column-major order of the
        /// same transform for column vectors.
        /// </summary>
        private static float[] ToArray(Matrix4 m)
        {
            return new[]
            {
                m.M11, m.M12, m.M13, m.M14,
                m.M21, m.M22, m.M23, m.M24,
                m.M31, m.M32, m.M33, m.M34,
                m.M41, m.M42, m.M43, m.M44
            };
        }

        private Matrix4 DragRotation()
        {
            return Matrix4.CreateRotationX((float)(RotationX * Math.PI / 180.0))
                * Matrix4.CreateRotationY((float)(RotationY * Math.PI / 180.0));
        }

        private void UpdateBoundingBox()
        {
            RectangleF3D box = BoundingBox;
            bool empty = box.SizeX <= 0.0f && box.SizeY <= 0.0f && box.SizeZ <= 0.0f;
            if (ExpandBoundingBox)
            {
                RectangleF3D? computed = ComputeBoundingBox();
                if (computed.HasValue)
                {
                    BoundingBox = empty ? computed.Value : Union(box, computed.Value);
                }
            }
            else if (!ComputeBBOnDemand && empty)
            {
                RecomputeBoundingBox();
            }
        }

        private RectangleF3D? ComputeBoundingBox()
        {
            RectangleF3D? result = null;
            foreach (GLOverlayBase overlay in m_overlays)
            {
                GLSceneOverlayBase sceneOverlay = overlay as GLSceneOverlayBase;
                RectangleF3D? box = sceneOverlay != null ? sceneOverlay.CalculateBoundingBox() : null;
                if (box.HasValue)
                {
                    result = result.HasValue ? Union(result.Value, box.Value) : box.Value;
                }
            }
            return result;
        }

        private static RectangleF3D Union(RectangleF3D a, RectangleF3D b)
        {
            float x = Math.Min(a.X, b.X), y = Math.Min(a.Y, b.Y), z = Math.Min(a.Z, b.Z);
            return new RectangleF3D(x, y, z,
                Math.Max(a.X + a.SizeX, b.X + b.SizeX) - x,
                Math.Max(a.Y + a.SizeY, b.Y + b.SizeY) - y,
                Math.Max(a.Z + a.SizeZ, b.Z + b.SizeZ) - z);
        }

        private IEnumerable<GLScreenOverlayBase> InputOverlays()
        {
            var result = new List<GLScreenOverlayBase>();
            for (int i = m_overlays.Count - 1; i >= 0; i--)
            {
                GLScreenOverlayBase overlay = m_overlays[i] as GLScreenOverlayBase;
                if (overlay != null && overlay.Visible)
                {
                    result.Add(overlay);
                }
            }
            return result;
        }

        private void OnCanvasMouseDown(object sender, MouseEventArgs e)
        {
            foreach (GLScreenOverlayBase overlay in InputOverlays())
            {
                overlay.HandleMouseDown(sender, e);
            }
        }

        private void OnCanvasMouseUp(object sender, MouseEventArgs e)
        {
            foreach (GLScreenOverlayBase overlay in InputOverlays())
            {
                overlay.HandleMouseUp(sender, e);
            }
        }

        private void OnCanvasMouseMove(object sender, MouseEventArgs e)
        {
            foreach (GLScreenOverlayBase overlay in InputOverlays())
            {
                overlay.HandleMouseMove(sender, e);
            }
        }

        private void OnCanvasMouseClick(object sender, MouseEventArgs e)
        {
            foreach (GLScreenOverlayBase overlay in InputOverlays())
            {
                overlay.HandleMouseClick(sender, e);
            }
        }
    }
}
