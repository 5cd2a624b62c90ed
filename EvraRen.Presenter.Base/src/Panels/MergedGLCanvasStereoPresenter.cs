/*
 * Adapts the merged canvas presenter to stereo by driving the master view only from the first
 * camera: it uses one frame index, camera 0's reference and computed image data, and template
 * sizes from the left-to-right correlation and width measurement settings. Toggling the coordinate
 * system or metrology tool is rejected.
 */
#region Using directives

using System;
using System.Collections.Generic;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Presenter.Base.Panels.Views;

#endregion

namespace EvraRen.Presenter.Base.Panels
{
    public class MergedGLCanvasStereoPresenter : MergedGLCanvasPresenter
    {
        #region Constructors

        protected MergedGLCanvasStereoPresenter(ApplicationUiServices appServices, IMergedGLCanvasPanelView view)
            : base(appServices, view)
        { 
			
		}
        #endregion

        protected override IReadOnlyList<int> GetCameraFrameIndices()
        {
            // Keeps only the first camera frame index of the master view's scene group, returned
            // as a one-element array.
            return new[] { ProjectStorageOrNull.FrameStorage.GetCameraFrameIndices(_masterView.Id.SceneGroupIndex)[0]};
        }

        public override bool SetCoordSystemShown(bool value)
        {
            // Callers get an exception instead of a bool result.
            throw new NotSupportedException();
        }

        public override bool SetMetrologyToolShown(bool value)
        {
            throw new NotSupportedException();
        }

        protected override void InitReferenceData()
        {
            // Only camera 0's reference data is passed to the view, wrapped in a one-element
            // array.
            _masterView.InitReferenceData(new ReferenceTrackedData[] {SceneStorage.CameraStorages[0].ReferenceData});
        }

        protected override void RefreshTemplates()
        {
            _masterView.SetTemplateSize(ComputationSettings.CorrelationParameters.LeftToRightCameraCorrelationTemplate,
                ComputationSettings.WidthMeasurementParameters.WidthCorrelationTemplate);
        }

        protected override void ShowReferenceData()
        {
            _masterView.ShowReferenceTrackedData(SceneStorage.CameraStorages[0].ReferenceData, 
                                                 SceneStorage.GetReferenceGraphData());
        }

        protected override void ShowDeformedData(int index)
        {
            // The same index selects both camera 0's computed image data and the scene's graph
            // data, so both must be indexed alike.
            _masterView.ShowDeformedTrackedData(SceneStorage.CameraStorages[0].ComputedImageData[index], 
                                                              SceneStorage.GetGraphData(index), 
                                                              false);
        }
    }
}
