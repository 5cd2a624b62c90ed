/*
 * Base class for overlays drawn on top of an interactive OpenGL canvas. Each overlay is bound at
 * construction to an IUserInteractive whose rendering service must already exist, and subclasses
 * implement DoRender and Destroy. Visibility changes and AutoRefreshWindow ask the canvas to
 * redraw, but only after the overlay has been marked registered and while auto-refresh is on.
 * Render is internal, so drawing is driven from inside the library, and both disposal paths end in
 * Destroy.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using OpenGLCanvasBase;

namespace OpenGLCanvas3DLib
{
    public abstract class GLOverlayBase : IDisposable
    {
        #region Member Variables

        private IUserInteractive m_userInteraction;
        /// <summary>
        /// Starts false, but the constructor sets it to true, so every successfully constructed
        /// overlay is visible.
        /// </summary>
        private bool m_visible = false;
        private bool m_overlayRegistered = false;
        private bool m_autoRefresh = true;

        #endregion Member Variables

        #region Abstract Methods

        protected abstract void DoRender();
        protected abstract void Destroy();

        #endregion Abstract Methods

        #region Properties

        public bool Visible
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_visible; }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Setting the same value does nothing, so no redundant refresh is requested.
                if (m_visible != value)
                {
                    m_visible = value;
                    // Before registration there is no redraw; for example, hiding an unregistered
                    // overlay only flips the flag.
                    if (m_overlayRegistered && m_autoRefresh)
                    {
                        m_userInteraction.RefreshWindow();
                    }
                }
            }
        }

        public bool OverlayRegistered
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_overlayRegistered; }
            [param: MarshalAs(UnmanagedType.U1)]
            internal set { m_overlayRegistered = value; }
        }

        public bool AutoRefresh
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_autoRefresh; }
            [param: MarshalAs(UnmanagedType.U1)]
            internal set { m_autoRefresh = value; }
        }

        public IUserInteractive UserInteractive
        {
            get { return m_userInteraction; }
        }

        public GLRenderingService3D RenderService
        {
            // Read through the canvas on each access rather than cached here.
            get { return m_userInteraction.RenderingService; }
        }

        #endregion Properties

        #region Construction and Destruction

        protected GLOverlayBase(IUserInteractive userInteraction, [MarshalAs(UnmanagedType.U1)] bool autoRefresh)
        {
            // Both the canvas and its rendering service must exist; otherwise construction fails
            // with InvalidOperationException and no state is kept.
            if (userInteraction != null && userInteraction.RenderingService != null)
            {
                m_userInteraction = userInteraction;
                m_visible = true;
                m_autoRefresh = autoRefresh;
            }
            else
            {
                throw new InvalidOperationException("OpenGL canvas is not properly initialized!" + "Please make sure that the InitGL() method of the control is called before creating overlays.");
            }
        }

        private void FinalizeOverlay()
        {
            Destroy();
        }

        #endregion Construction and Destruction

        #region Public Methods

        /// <summary>
        /// For subclasses to call after changing what they draw. Unlike the Visible setter, it also
        /// requires the overlay to be visible, because redrawing a hidden overlay would show
        /// nothing new.
        /// </summary>
        protected void AutoRefreshWindow()
        {
            if (m_visible && m_overlayRegistered && m_autoRefresh)
            {
                m_userInteraction.RefreshWindow();
            }
        }

        #endregion Public Methods

        #region Internal Methods

        internal void Render()
        {
            if (m_visible)
            {
                DoRender();
            }
        }

        #endregion Internal Methods

        #region IDisposable Members

        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches reach Destroy, either directly or through FinalizeOverlay.
            if (disposing)
            {
                Destroy();
            }
            else
            {
                FinalizeOverlay();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
