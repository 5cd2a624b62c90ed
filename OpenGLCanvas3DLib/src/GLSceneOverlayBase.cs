/*
 * Base class for overlays that occupy space in the 3D scene, adding an optional bounding-box query
 * to the overlay contract. Its disposal runs the subclass teardown first and then always hands
 * over to the base overlay disposal.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using OpenGLCanvasBase;

namespace OpenGLCanvas3DLib
{
    public abstract class GLSceneOverlayBase : GLOverlayBase
    {
        #region Public Methods

        /// <summary>
        /// The default of null means the overlay reports no extent; subclasses override this to
        /// report one.
        /// </summary>
        public virtual RectangleF3D? CalculateBoundingBox()
        {
            return null;
        }

        #endregion Public Methods

        #region Construction and Destruction

        protected GLSceneOverlayBase(IUserInteractive userInteraction, [MarshalAs(UnmanagedType.U1)] bool autoRefresh)
            : base(userInteraction, autoRefresh)
        {
        }

        private void FinalizeSceneOverlay()
        {
            Destroy();
        }

        #endregion Construction and Destruction

        #region IDisposable Members

        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The try/finally guarantees that base disposal runs even if Destroy throws.
                try
                {
                    Destroy();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    // The non-disposing path uses the same ordering: teardown first, then
                    // base.Dispose(false) in the finally block.
                    FinalizeSceneOverlay();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
        #endregion
    }
}
