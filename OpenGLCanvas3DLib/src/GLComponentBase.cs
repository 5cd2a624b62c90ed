/*
 * Base class for scene components that report a center point and draw themselves through a
 * rendering service. Render is the public entry point: it skips hidden components, and subclasses
 * supply the drawing in DoRender.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using OpenGLCanvasBase;

namespace OpenGLCanvas3DLib
{
    public abstract class GLComponentBase : IDisposable
    {
        #region Member Variables

        private string m_name = default(string);
        /// <summary>
        /// New components start visible.
        /// </summary>
        private bool m_visible = true;

        #endregion Member Variables

        #region Abstract Methods and Properties

        /// <summary>
        /// Center point that subclasses must provide; this base class never reads it.
        /// </summary>
        public abstract PointF3D Center
        {
            get;
        }

        /// <summary>
        /// Called only from Render, and only while Visible is true, so implementations need not
        /// check visibility themselves.
        /// </summary>
        protected abstract void DoRender(GLRenderingService3D renderService);

        #endregion Abstract Methods and Properties

        #region Properties

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public bool Visible
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_visible; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_visible = value; }
        }

        #endregion Properties

        #region Construction and Destruction

        protected GLComponentBase()
        {
        }

        #endregion Construction and Destruction

        #region Internal Methods

        public void Render(GLRenderingService3D renderService)
        {
            // A hidden component does nothing at all, and the service is not touched.
            if (m_visible)
            {
                DoRender(renderService);
            }
        }

        #endregion Internal Methods

        #region IDisposable Members

        private void FinalizeComponent()
        {
        }

        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                FinalizeComponent();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to finalize this object once it has been disposed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
