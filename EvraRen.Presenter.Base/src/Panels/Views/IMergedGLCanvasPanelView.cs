using System.Drawing;
using EvraRen.Domain.Computation;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Presenter.Base.DataTypes;

namespace EvraRen.Presenter.Base.Panels.Views
{
    /// <summary>
    /// View interface for Measurement Complex Panel view, that extends it with analysis specific part.
    /// </summary>
    public interface IMergedGLCanvasPanelView : IPanelView, IDisplayedCanvasImageProvider
    {
        /// <summary>
        /// If displays the lock icon.
        /// </summary>
        bool IsReferenceFrameLocked { set; }

        /// <summary>
        /// Enables or disables the metrology tool.
        /// </summary>
        void SetMetrologyToolEnabled(bool value);

        /// <summary>
        /// Enables or disables video saving from this panel.
        /// </summary>
        void SetVideoSavingEnabled(bool value);

        /// <summary>
        /// Enables the coordinate system button; its checked state is set separately.
        /// </summary>
        bool IsCoordinateSystemBtnEnabled { set; }


        /// <summary>
        /// When checkbox is checked top left corner is on origin, otherwise the reference area is top left corner.
        /// </summary>
        bool IsCoordinateSystemBtnChecked { set; }

        /// <summary>
        /// Shows or hides the stop-video control.
        /// </summary>
        void SetStopVideoVisible(bool visible);

        /// <summary>
        /// Controls whether the user can interact with overlay items.
        /// </summary>
        bool OverlayInteractivityEnabled { set; }

        /// <summary>
        /// Sets vector multiplier on canvas service.
        /// </summary>
        void SetVectorMultiplier(float vectorMultiplier, bool refreshCanvas);
        
        /// <summary>
        /// The color scale is packed colors; refreshCanvas chooses between redrawing now or waiting
        /// for a later RefreshCanvas.
        /// </summary>
        void SetColorScheme(uint[] colorScale, bool refreshCanvas);
        
        /// <summary>
        /// Tells the view whether drawing primitives are present.
        /// </summary>
        bool ArePrimitivesAdded { set; }

        /// <summary>
        /// Restores camera display parameters to the view.
        /// </summary>
        void RestoreCameraParameters(CameraUIParameters cameraParams);

        /// <summary>
        /// Reference data is given in pixel coordinates, one item per element.
        /// </summary>
        void InitReferenceData(params ReferenceTrackedData[] trackedDataPx);

        /// <summary>
        /// With the value is together also passed how was it triggered (mapping changed or not.)
        /// </summary>
        void SetCoordinateSystem2D(int index, CoordinateSystem2D coordSystem, bool mappingChanged, bool refreshCanvas);

        /// <summary>
        /// Resets the displayed value scale range.
        /// </summary>
        void ResetScaleRange();
        
        /// <summary>
        /// Redraws the canvas, e.g. after changes made with refreshCanvas set to false.
        /// </summary>
        void RefreshCanvas();

        /// <summary>
        /// Sets the template size and the width template size used in the display.
        /// </summary>
        void SetTemplateSize(Size templateSize, Size widthTemplateSize);

        /// <summary>
        /// Passes the camera frames to draw, possibly one per camera.
        /// </summary>
        void SetCameraFrameData(CameraFrameData[] frames);

        /// <summary>
        /// Tracked data are in pixels, graph data in millimetres.
        /// </summary>
        void ShowReferenceTrackedData(ReferenceTrackedData trackedDataPx, GraphFrameData graphDataMm);

        /// <summary>
        /// Tracked data may be in pixels or millimetres; isReference says whether the reference
        /// frame is shown.
        /// </summary>
        void ShowDeformedTrackedData(DeformedTrackedData trackedDataPxOrMm, GraphFrameData graphDataMm, bool isReference);
    }
}
