/*
 * Drives a single-view GL canvas for a mono scene and keeps the view in step with the 2D
 * coordinate system taken from the scene's MonoSceneStorage. The reference is acquired and
 * subscribed to in OnWindowOpen and released in OnWindowClose, so every other member assumes the
 * window is open and the field is set. Changes to the coordinate system arrive through
 * CoordinateSystem_PropertyChanged. It pushes the system back into the view, redraws the
 * distortions map or, when the position is unlocked, may clear computed data. Caliper lengths,
 * tool visibility toggles and metrology settings changes all read or write that same coordinate
 * system instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.Computation;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.DataTypes;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Panels
{
    public class GLCanvasWithToolsMonoPresenter : GLCanvasWithToolsPresenter
    {
        /// <summary>
        /// Holds the reference obtained through Copy on the scene's coordinate system. It is null
        /// before OnWindowOpen and after OnWindowClose, so members that dereference it throw
        /// outside that span.
        /// </summary>
        private CountedRef<CoordinateSystem2D> _coordinateSystem2D;

        #region construction, deconstruction

        /// <summary>
        /// The base receives a one-element array, so index 0 is the only view index this class ever
        /// uses.
        /// </summary>
        protected GLCanvasWithToolsMonoPresenter(ApplicationUiServices appServices, IGLCanvasWithToolsView view) : base(appServices, new[] { view })
        {
        }

        private IGLCanvasWithToolsView View => _views[0];

        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();

            // Only mono scenes are supported: any other storage type, or null, ends in
            // InvalidOperationException before anything is subscribed.
            var monoSceneStorage = _sceneStorage as MonoSceneStorage;
            if (monoSceneStorage == null)
            {
                throw new InvalidOperationException();
            }

            _coordinateSystem2D = monoSceneStorage.CoordinateSystem.Copy();
            // Subscribing before the calls below means that any change event raised during them,
            // such as a reset of DistortionsMapShown, already reaches the handler.
            _coordinateSystem2D.Value.PropertyChanged += CoordinateSystem_PropertyChanged;

            // An empty size makes ShowOrHideDistortionsMap look up the shown frame's resolution
            // itself.
            ShowOrHideDistortionsMap(0, System.Drawing.Size.Empty);
            View.SetCoordinateSystem2D(_coordinateSystem2D.Value, false);
            View.IsCoordinateSystemBtnChecked = _coordinateSystem2D.Value.Shown;

            if (ProjectStorage.IsEmpty) ShowReferenceDataOnUiThreadAndRefreshCanvas();
        }

        protected override void OnWindowClose()
        {
            // The handler is removed before Dispose so no event reaches it through a released
            // reference. The base runs last here, mirroring OnWindowOpen where it runs first.
            _coordinateSystem2D.Value.PropertyChanged -= CoordinateSystem_PropertyChanged;

            _coordinateSystem2D.Dispose();
            _coordinateSystem2D = null;

            base.OnWindowClose();
        }
        #endregion construction, deconstruction

        #region msg/events from the Model

        #endregion msg/events from the Model

        #region msg/events from the GUI

        #endregion msg/events from the GUI

        #region event handlers
        /// <summary>
        /// Converts both pixel points to millimetres with the coordinate system and returns the
        /// Euclidean distance; viewIndex is not used and both found flags are always set to true.
        /// Example: points mapping to (1, 2) mm and (4, 6) mm differ by (3, 4), giving a length of
        /// 5.
        /// </summary>
        public override System.Nullable<double> GetCaliperLengthMm(int viewIndex, DoublePoint startPointPx, DoublePoint endPointPx, out bool startPointFound, out bool endPointFound)
        {
            var cs = _coordinateSystem2D.Value;

            var startPointMm = cs.ConvertPxToMm(startPointPx);
            var endPointMm = cs.ConvertPxToMm(endPointPx);
            startPointFound = endPointFound = true;

            return (endPointMm - startPointMm).Length;
        }
        /// <summary>
        /// Turning the coordinate system on while the metrology tool is already on needs a shown
        /// frame. Without one, a warning is reported, nothing changes and false is returned.
        /// Turning it off, or on with the tool off, always returns true.
        /// </summary>
        public override bool SetCoordSystemShown(bool value)
        {
            if (value && _coordinateSystem2D.Value.MetrologyToolShown)
            {
                // The frame is only tested for null and is disposed at the end of the using block.
                using (var shownFrame = ShownFramesManager.GetShownFrame(View.Id.SceneGroupIndex, View.Id.CamStorageIndex))
                {
                    if (shownFrame == null)
                    {
                        MessageReporter.ReportWarning(PresenterBaseStrings.metrologyToolWarning, false);
                        return false;
                    }
                }
            }

            MessageReporter.RunBlockingWithReporting(
                () => _coordinateSystem2D.Value.Shown = value);

            return true;
        }

        /// <summary>
        /// Mirror of SetCoordSystemShown: the metrology tool needs a shown frame only when the
        /// coordinate system is also shown.
        /// </summary>
        public override bool SetMetrologyToolShown(bool value)
        {
            if (value && _coordinateSystem2D.Value.Shown)
            {
                using (var shownFrame = ShownFramesManager.GetShownFrame(View.Id.SceneGroupIndex, View.Id.CamStorageIndex))
                {
                    if (shownFrame == null)
                    {
                        MessageReporter.ReportWarning(PresenterBaseStrings.metrologyToolWarning, false);
                        return false;
                    }
                }
            }

            MessageReporter.RunBlockingWithReporting(
                () => _coordinateSystem2D.Value.MetrologyToolShown = value);

            return true;
        }

        /// <summary>
        /// Rescales only a coordinate system still in its default state; a non-default one is left
        /// untouched whatever the frame size.
        /// </summary>
        public override void RescaleCoordSystem(int frameWidth, int frameHeight)
        {
            if (_coordinateSystem2D.Value.Default)
            {
                _coordinateSystem2D.Value.RescaleToFrameAndReset(frameWidth, frameHeight);
            }
        }

        /// <summary>
        /// If the setter raises PropertyChanged, the DistortionsMapShown case of the handler then
        /// hides the map in the view.
        /// </summary>
        public override void HideDistortionMapForLackingSupport()
        {
            _coordinateSystem2D.Value.DistortionsMapShown = false;
            MessageReporter.ReportWarning(Properties.PresenterStrings.notSupportedWarning, false);
        }

        /// <summary>
        /// Shows the map only while DistortionsMapShown is set. An empty frameResolution means the
        /// shown frame's resolution for this scene is looked up; if that is empty too, there is no
        /// size to build the map from, so the flag is cleared instead.
        /// </summary>
        public override void ShowOrHideDistortionsMap(int viewIndex, System.Drawing.Size frameResolution)
        {
            if (_coordinateSystem2D.Value.DistortionsMapShown)
            {
                var frameSize = frameResolution.IsEmpty ? ShownFramesManager.GetShownFrameResolution(_sceneIndex, View.Id.CamStorageIndex) : frameResolution;

                if (frameSize.IsEmpty)
                {
                    _coordinateSystem2D.Value.DistortionsMapShown = false;
                }
                else
                {
                    double distortionOriginXPx;
                    double distortionOriginYPx;

                    // The map is built for the frame's width and height, and the distortion origin
                    // comes back in pixels to be passed to the view along with it.
                    var map = _coordinateSystem2D.Value.CreateDistortionsMap(frameSize.Width, frameSize.Height, out distortionOriginXPx, out distortionOriginYPx);

                    View.ShowOrHideDistortionsMap(true, map, distortionOriginXPx, distortionOriginYPx);
                }
            }
            else
            {
                View.ShowOrHideDistortionsMap(false, null, 0, 0);
            }
        }
        #endregion event handlers

        #region helper methods

        protected override IReadOnlyCollection<IDisplayedCanvasImageProvider> GetImageProviders()
        {
            return new[] { View };
        }

        /// <summary>
        /// Reacts to each listed coordinate-system change by handing the system back to the view;
        /// names not listed are ignored.
        /// </summary>
        private void CoordinateSystem_PropertyChanged(object sender, Domain.Computation.PerspCoordSystemPropertyName name)
        {
            switch (name)
            {
                case Domain.Computation.PerspCoordSystemPropertyName.Shown:
                    View.SetCoordinateSystem2D(_coordinateSystem2D.Value, true);
                    View.IsCoordinateSystemBtnChecked = _coordinateSystem2D.Value.Shown;
                    break;

                case Domain.Computation.PerspCoordSystemPropertyName.PointCoordinates:
                    {
                        // While reference data is locked, moved points only update the view;
                        // otherwise the reference data is shown again and the canvas refreshed.
                        var referenceDataLocked = ProjectStorage.ReferenceDataLocked;
                        View.SetCoordinateSystem2D(_coordinateSystem2D.Value, referenceDataLocked);

                        if (!referenceDataLocked)
                        {
                            ShowReferenceDataOnUiThreadAndRefreshCanvas();
                        }

                        break;
                    }

                case Domain.Computation.PerspCoordSystemPropertyName.PositionLocked:
                    // Only unlocking the position while reference data is locked is checked; in
                    // every other case the view is simply updated below.
                    if (!_coordinateSystem2D.Value.PositionLocked && ProjectStorage.ReferenceDataLocked)
                    {
                        // The cast requires the reference computed data to be DeformedTrackedData;
                        // any other type throws InvalidCastException.
                        var refDataTrackedData = (DeformedTrackedData)_sceneStorage.ReferenceComputedData;

                        var anyChainProbesCreated = refDataTrackedData.GetChainProbes().Any();
                        var anyPolylineProbesCreated = refDataTrackedData.GetPolylineProbes().Any();
                        var anyStrainGaugesCreated = refDataTrackedData.GetStrainGauges().Any();
                        var anyNeckGaugesCreated = refDataTrackedData.GetNeckGauges().Any();

                        // Any one of the four kinds of probe or gauge is enough to raise the
                        // question; with none, unlocking goes ahead without a prompt.
                        var anyComputedPrimitivesCreated =
                            anyChainProbesCreated ||
                            anyPolylineProbesCreated ||
                            anyStrainGaugesCreated ||
                            anyNeckGaugesCreated;

                        if (anyComputedPrimitivesCreated)
                        {
                            var systemSettings = SettingsLocator.Instance.GetSettings<Domain.DataTypes.Settings.SystemSettings>();
                            // The dialog can be suppressed through
                            // DoNotShowClearComputedDataDialog in the debugging settings. A yes
                            // clears all project data and reports that the reference is unlocked.
                            if (MessageReporter.ShowYesNoDialogIfNecessary(
                                $"{PresenterBaseStrings.clearComputedDataQuestion}\n\n{PresenterBaseStrings.computedPrimitivesWarning}",
                                systemSettings.DebuggingParameters,
                                x => x.DoNotShowClearComputedDataDialog))
                            {
                                ProjectStorage.ClearAllData(false, false);
                                MessageReporter.ReportInfoSilent(PresenterBaseStrings.referenceUnlockedInfo, true);
                            }
                            else
                            {
                                // On no, the lock is restored and the break skips the view update
                                // below.
                                _coordinateSystem2D.Value.PositionLocked = true;
                                break;
                            }
                        }
                    }

                    View.SetCoordinateSystem2D(_coordinateSystem2D.Value, false);
                    break;

                case Domain.Computation.PerspCoordSystemPropertyName.AOI:
                case Domain.Computation.PerspCoordSystemPropertyName.FreeEditingEnabled:
                    View.SetCoordinateSystem2D(_coordinateSystem2D.Value, true);
                    break;

                case Domain.Computation.PerspCoordSystemPropertyName.CameraCalibration:
                    View.SetCoordinateSystem2D(_coordinateSystem2D.Value, false);
                    break;

                case Domain.Computation.PerspCoordSystemPropertyName.DistortionsMapShown:
                    ShowOrHideDistortionsMap(0, System.Drawing.Size.Empty);
                    break;
            }
        }

        /// <summary>
        /// Only the metrology tool parameters need handling here; the base handler runs afterwards
        /// for every setting name.
        /// </summary>
        protected override void PresentationSettings_PropertyChanged(
            object sender,
            Domain.DataTypes.Settings.PresentationSettingPropertyName name)
        {
            switch (name)
            {
                case Domain.DataTypes.Settings.PresentationSettingPropertyName.MetrologyToolParameters:
                    // With a frame on screen, the coordinate system is re-sent only when both it
                    // and the metrology tool are shown, then the frame is redrawn on the UI thread
                    // with the first view's motion data. With no frame, the tool is switched off
                    // instead.
                    using (var shownFrame = ShownFramesManager.GetShownFrame(View.Id.SceneGroupIndex, View.Id.CamStorageIndex))
                    {
                        if (shownFrame != null)
                        {
                            MessageReporter.RunBlockingWithReporting(
                                () =>
                                {
                                    if (_coordinateSystem2D.Value.Shown && _coordinateSystem2D.Value.MetrologyToolShown)
                                    {
                                        View.SetCoordinateSystem2D(_coordinateSystem2D.Value, false);
                                    }

                                    View.RunOnUiThread(() =>
                                    {
                                        View.DisplaySceneImage(
                                            shownFrame.GetValueOrNull(),
                                            _shownFrameMotionMatrices[0],
                                            _shownFrameMotionSystems[0]);

                                        View.RefreshCanvas();
                                    });
                                });
                        }
                        else
                        {
                            _coordinateSystem2D.Value.MetrologyToolShown = false;
                        }
                    }
                    break;
            }

            base.PresentationSettings_PropertyChanged(sender, name);
        }
        #endregion helper methods
    }
}
