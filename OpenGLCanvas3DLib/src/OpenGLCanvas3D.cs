/*
 * A Windows Forms control that hosts a 3D OpenGL view through a GLNativeWindow3D and forwards view
 * settings to it: projection mode, rotation pivot, bounding box behaviour, and the label and color
 * options of its rendering service. Most setters change native window state and then redraw only
 * when AutoRefresh is on. Mouse input drives the camera. A left or middle press claims the shared
 * MovementLock, moves rotate or pan by the distance since the previous event, and release drops
 * the lock, committing the rotation in two-level mode. The wheel scales zoom within fixed bounds,
 * and canvas mouse and zoom events let host code react.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using OpenGLCanvasBase;

namespace OpenGLCanvas3DLib
{
    /// <summary>
    /// This class allows rendering of 3D scenes in an OpenGL canvas, which can be used as a Forms control.
    /// </summary>
    public class OpenGLCanvas3D : GLCanvasBase, IUserInteractive
    {
        #region Fields

        /// <summary>
        /// Set by SetCursor and cleared at the start of each mouse move. If no CanvasMouseMove
        /// handler sets a cursor during that move, the default cursor is restored.
        /// </summary>
        bool m_customCursor;
        /// <summary>
        /// True after SetRotationPivot has run, and cleared by CenterRotationPivot and
        /// LockRotationPivot. Together with LockOrigin it decides whether a later SetRotationPivot
        /// call moves the pivot.
        /// </summary>
        bool m_customRotationPivot;

        /// <summary>
        /// When set, a left drag pans instead of rotating.
        /// </summary>
        bool m_lockRotation;
        /// <summary>
        /// When set, left-drag rotations are committed only when the left button is released;
        /// otherwise every handled move commits them.
        /// </summary>
        bool m_twoLevelRotation;

        float m_vectorMultiplier = 1.0f;

        /// <summary>
        /// Position of the previous handled mouse event during a drag. Each move measures its delta
        /// from here and then overwrites it, so deltas never accumulate twice.
        /// </summary>
        Point m_buttonDownPoint;
        #endregion

        #region Constructors
        public OpenGLCanvas3D()
            : base()
        {
        }
        #endregion

        #region Properties
        public bool LockRotation
        {
            get { return m_lockRotation; }
            set { m_lockRotation = value; }
        }

        public bool TwoLevelRotation
        {
            get { return m_twoLevelRotation; }
            set { m_twoLevelRotation = value; }
        }

        public bool Ortho
        {
            get { return NativeWindow.Ortho; }
            set
            {
                // An unchanged value returns early, so it causes no redraw.
                if (NativeWindow.Ortho == value)
                    return;

                NativeWindow.Ortho = value;

                if (AutoRefresh)
                    RefreshWindow();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool HideLabels
        {
            // Without a rendering service the getter reports false and the setter does nothing.
            get { return RenderingService == null ? false : RenderingService.HideLabels; }
            set
            {
                if (RenderingService == null || RenderingService.HideLabels == value)
                    return;

                RenderingService.HideLabels = value;

                if (AutoRefresh)
                    RefreshWindow();
            }
        }

        /// <summary>
        /// Get/set color inversion setting. Inverting colors can help with visibility when
        /// displaying overlays that may be obscured in regular color mode.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool InvertColors
        {
            get { return RenderingService == null ? false : RenderingService.InvertColors; }
            set
            {
                if (RenderingService == null || RenderingService.InvertColors == value)
                    return;

                RenderingService.InvertColors = value;

                if (AutoRefresh)
                    RefreshWindow();
            }
        }

        public float Zoom
        {
            get { return NativeWindow.Zoom; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual GLRenderingService3D RenderingService
        {
            get { return NativeWindow.RenderingService; }
        }
        #endregion

        #region Public functions

        #region Setup
        /// <summary>
        /// Register an overlay with the native window. Given overlay must not be null.
        /// </summary>
        public void RegisterOverlay(GLOverlayBase overlay)
        {
            NativeWindow.RegisterOverlay(overlay);

            // A hidden overlay does not change the picture, so registering one triggers no redraw.
            if(overlay.Visible && AutoRefresh)
                RefreshWindow();
        }

        /// <summary>
        /// Register the events of the canvas now.
        /// </summary>
        public void RegisterEvents()
        {
            NativeWindow.RegisterEvents();
        }

        public void SetRotationPivot(PointF3D value)
        {
            // The pivot moves unless the origin is locked and a custom pivot is already set. For
            // example, with LockOrigin true the first call moves the pivot, and later calls are
            // ignored until CenterRotationPivot or LockRotationPivot clears the flag.
            if (!NativeWindow.LockOrigin || !m_customRotationPivot)
            {
                NativeWindow.Origin = value;
                // Centering is switched off so the explicit origin is kept.
                NativeWindow.CenterOrigin = false;

                if (AutoRefresh)
                    RefreshWindow();
            }

            // The flag is set even when the call was ignored.
            m_customRotationPivot = true;
        }

        public void CenterRotationPivot()
        {
            NativeWindow.CenterOrigin = true;

            if (AutoRefresh)
                RefreshWindow();

            m_customRotationPivot = false;
        }

        public void LockRotationPivot([MarshalAs(UnmanagedType.U1)] bool value)
        {
            NativeWindow.LockOrigin = value;
            // Unlocking recenters only when no custom pivot was set. The flag is then cleared in
            // every case, so the next SetRotationPivot call takes effect even under a lock.
            if (!value && !m_customRotationPivot)
                CenterRotationPivot();

            m_customRotationPivot = false;
        }

        public void EnableBoundingBoxExpansionAndReset()
        {
            // The box is reset to a default RectangleF3D before expansion is switched on, so
            // earlier extents are dropped.
            NativeWindow.BoundingBox = new RectangleF3D();
            NativeWindow.ExpandBoundingBox = true;

            if (AutoRefresh)
                RefreshWindow();
        }

        public void DisableBoundingBoxExpansion()
        {
            NativeWindow.ExpandBoundingBox = false;

            if (AutoRefresh)
                RefreshWindow();
        }

        /// <summary>
        /// Enables on-demand bounding box computation and recomputes the bounding box.
        /// </summary>
        public void EnableOnDemandBBComputationAndRecomputeBoundingBox()
        {
            NativeWindow.ComputeBBOnDemand = true;
            NativeWindow.RecomputeBoundingBox();

            if (AutoRefresh)
                RefreshWindow();
        }

        /// <summary>
        /// Disables on-demand bounding box computation.
        /// </summary>
        public void DisableOnDemandBBComputation()
        {
            NativeWindow.ComputeBBOnDemand = false;

            if (AutoRefresh)
                RefreshWindow();
        }
        #endregion

        #region Common asynchronous functions
        void ResetView([MarshalAs(UnmanagedType.U1)] bool forceRefresh)
        {
            NativeWindow.ResetView();

            // forceRefresh lets the double-click handler redraw even when AutoRefresh is off. This
            // path calls the native window's refresh directly.
            if (AutoRefresh || forceRefresh)
                NativeWindow.RefreshWindow();
        }

        /// <summary>
        /// Resets the view, separately executes a refresh if <see cref="GLCanvasBase.AutoRefresh"/> is true.
        /// </summary>
        public void ResetView()
        {
            // ZoomChanged is raised after every reset so listeners can reread Zoom. The
            // double-click path does not raise it.
            ResetView(false);

            // Raise event.
            this.raise_ZoomChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Vector field applications
        /// <summary>
        /// Gets or sets the multiplier for a vector's length.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual float VectorMultiplier
        {
            get { return m_vectorMultiplier; }
            set { m_vectorMultiplier = value; }
        }
        #endregion

        #region Scene bounding box
        /// <summary>
        /// Gets or sets the bounding box of the scene's underlying data.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public virtual RectangleF3D BoundingBox
        {
            get { return NativeWindow.BoundingBox; }
            set { NativeWindow.BoundingBox = value; }
        }
        #endregion

        #region Screen coordinates
        /// <summary>
        /// Returns the GDI+ window coordinates of the given NDC coordinate pair.
        /// </summary>
        public virtual PointF GetWindowCoords(PointF3D pointInNDC)
        {
            // Maps NDC from -1..1 to 0..size; e.g. X = 0 on a 400 pixel wide canvas gives 200. Y
            // is flipped because window Y grows downward, so NDC +1 maps to the top row.
            PointF point = new PointF(
                (float)(Width * (pointInNDC.X * 0.5 + 0.5)),
                (float)(Height * (0.5 - pointInNDC.Y * 0.5)));

            // Only X and Y of the input are used; Z does not affect the result.
            return point;
        }
        #endregion

        #region RC operation release
        /// <summary>
        /// Executes given action on the RC-bound thread. Use this function to be able to call
        /// OpenGL functions from outside the engine.
        /// </summary>
        public virtual void RunOnRCThread(Action action)
        {
            NativeWindow.RunOnRCThread(action);
        }
        #endregion

        public virtual void SetCursor(Cursor cursor)
        {
            // Only the first call between two mouse moves applies. Later calls are ignored until
            // OnMouseMove clears the flag.
            if (m_customCursor)
                return;

            Cursor = cursor;
            m_customCursor = true;
        }
        #endregion

        #region Events

        public virtual event MouseEventHandler CanvasMouseDown;
        protected virtual void raise_CanvasMouseDown(object value0, MouseEventArgs value1)
        {
            // Copying the delegate to a local before the null check means a handler removed
            // between the check and the call cannot cause a null invocation.
            MouseEventHandler value2 = this.CanvasMouseDown;
            if (value2 == null)
                return;
            value2(value0, value1);
        }

        public virtual event MouseEventHandler CanvasMouseUp;
        protected virtual void raise_CanvasMouseUp(object value0, MouseEventArgs value1)
        {
            MouseEventHandler value2 = this.CanvasMouseUp;
            if (value2 == null)
                return;
            value2(value0, value1);
        }

        public virtual event MouseEventHandler CanvasMouseMove;
        protected virtual void raise_CanvasMouseMove(object value0, MouseEventArgs value1)
        {
            MouseEventHandler value2 = this.CanvasMouseMove;
            if (value2 == null)
                return;
            value2(value0, value1);
        }

        public virtual event MouseEventHandler CanvasMouseClick;
        protected virtual void raise_CanvasMouseClick(object value0, MouseEventArgs value1)
        {
            MouseEventHandler value2 = this.CanvasMouseClick;
            if (value2 == null)
                return;
            value2(value0, value1);
        }

        /// <summary>
        /// Occurs when the canvas' zoom setting is changed.
        /// </summary>
        public event EventHandler ZoomChanged;
        protected void raise_ZoomChanged(object value0, EventArgs value1)
        {
            EventHandler value2 = this.ZoomChanged;
            if (value2 == null)
                return;
            value2(value0, value1);
        }
        #endregion

        #region Utility functions

        void ReleaseResources()
        {
            ReleaseUnmanagedResources();
        }

        void ReleaseUnmanagedResources()
        {
        }

        protected override GLNativeWindowBase CreateNativeWindow()
        {
            return new GLNativeWindow3D(this);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Taking focus lets the control receive later keyboard and wheel input.
            base.Focus();

            this.raise_CanvasMouseDown(this, e);
            // A drag starts only if no control holds MovementLock and the button is left or
            // middle. Other buttons still raise CanvasMouseDown but start no drag.
            if (MovementLock == null && (e.Button == MouseButtons.Left || e.Button == MouseButtons.Middle))
            {
                this.m_buttonDownPoint = new Point(e.X, e.Y);
                MovementLock = this;
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            this.raise_CanvasMouseClick(this, e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            // The redraw is forced regardless of AutoRefresh.
            this.ResetView(forceRefresh: true);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            this.raise_CanvasMouseUp(this, e);

            // Only the control that owns the lock ends the drag and releases it for other
            // controls.
            if (MovementLock == this)
            {
                // In two-level mode the rotation accumulated during a left drag is committed here.
                if (e.Button == MouseButtons.Left && this.m_twoLevelRotation)
                    NativeWindow.CommitRotation();

                MovementLock = null;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // The flag is cleared before handlers run, so a handler's SetCursor call is accepted
            // and kept for this move.
            m_customCursor = false;
            raise_CanvasMouseMove(this, e);

            if (!m_customCursor)
                this.Cursor = Cursors.Default;

            // A move with no position change since the last handled event is skipped, avoiding a
            // redraw.
            if (MovementLock == this && (m_buttonDownPoint.X != e.X || m_buttonDownPoint.Y != e.Y))
            {
                if (e.Button == MouseButtons.Left && !m_lockRotation)
                {
                    // Each pixel adds 0.2 to the rotation; for example, a 10 pixel move to the
                    // right adds 2 to RotationY. Horizontal motion changes RotationY and vertical
                    // motion changes RotationX.
                    float dx = (e.X - m_buttonDownPoint.X) * 0.2f, dy = (e.Y - m_buttonDownPoint.Y) * 0.2f;
                    NativeWindow.RotationX += dy;
                    NativeWindow.RotationY += dx;

                    if (!m_twoLevelRotation)
                        NativeWindow.CommitRotation();
                }

                // Panning happens with the left button when rotation is locked, or with the middle
                // button. The branches exclude each other, so a left drag either rotates or pans.
                if (e.Button == MouseButtons.Left && m_lockRotation || e.Button == MouseButtons.Middle)
                {
                    float zoom = NativeWindow.Zoom;
                    // The pan step scales with zoom; for example, at zoom 2 a 50 pixel move gives
                    // 50 × 2 × 0.002 = 0.2.
                    float dx = (e.X - m_buttonDownPoint.X) * zoom * 0.002f, dy = (e.Y - m_buttonDownPoint.Y) * zoom * 0.002f;
                    NativeWindow.TranslationX += dx;
                    // Y is subtracted because window Y grows downward.
                    NativeWindow.TranslationY -= dy;
                }

                m_buttonDownPoint = new Point(e.X, e.Y);

                // A drag redraws even when AutoRefresh is off.
                RefreshWindow();
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            float defaultZoom = NativeWindow.DefaultZoom;
            float zoom = NativeWindow.Zoom;
            double oldZoom = zoom;
            // Delta / 120 is integer division, so one notch (120) changes zoom by a fifth. For
            // example, zoom 1.0 becomes 0.8 on a notch forward and 1.2 on a notch back. A delta
            // below 120 gives 0 and leaves zoom unchanged.
            zoom = (float)(oldZoom - (e.Delta / 120) * oldZoom / 5.0d);
            // The result is clamped between 1/8 and five times DefaultZoom; for example, with a
            // default of 1 the zoom stays in 0.125..5.
            zoom = Math.Max(Math.Min(zoom, defaultZoom * 5.0f), 1.0f / 8.0f);

            NativeWindow.Zoom = zoom;

            // The wheel redraws regardless of AutoRefresh.
            RefreshWindow();

            this.raise_ZoomChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Properties

        GLNativeWindow3D NativeWindow
        {
            // The cast requires m_nativeWindow to be a GLNativeWindow3D, the type
            // CreateNativeWindow returns; any other type throws InvalidCastException.
            get { return (GLNativeWindow3D)this.m_nativeWindow; }
        }
        #endregion

        #region Overrides
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            // Disposing releases resources through ReleaseResources, while the finalizer path
            // calls only ReleaseUnmanagedResources. In both branches base.Dispose runs in finally,
            // so base cleanup happens even if the release throws.
            if (A_0)
            {
                try
                {
                    this.ReleaseResources();
                }
                finally
                {
                    base.Dispose(A_0);
                }
            }
            else
            {
                try
                {
                    this.ReleaseUnmanagedResources();
                }
                finally
                {
                    base.Dispose(A_0);
                }
            }
        }
        #endregion
    }
}
