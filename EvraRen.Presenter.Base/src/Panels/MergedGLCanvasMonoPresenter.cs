/*
 * Shows the coordinate systems of a scene whose storage implements IMonoStorage on a merged GL
 * canvas, along with reference and deformed tracked data. On project open it deep-copies the
 * storage's 2D coordinate systems, subscribes to each copy's PropertyChanged event and pushes
 * every copy to the master view. On closing it unsubscribes and then disposes the copies. The
 * visibility and metrology-tool toggles write to every copy. The change handler then turns each
 * resulting event back into a view update. Template sizes come from the computation settings, and
 * reference and deformed data come from the scene storage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Presenter.Base.Panels.Views;
using EvraRen.Presenter.Base.Properties;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Base.Panels {
	public class MergedGLCanvasMonoPresenter : MergedGLCanvasPresenter {
		private DisposableIList<CountedRef<CoordinateSystem2D>> _coordinateSystems;
		protected MergedGLCanvasMonoPresenter(ApplicationUiServices appServices, IMergedGLCanvasPanelView view) : base(appServices, view) {
		}

		/// <summary>
		/// Base setup runs first, so a storage that does not implement IMonoStorage throws only
		/// after the base presenter has opened the project. The toolbar button then mirrors the
		/// Shown flag of the first copy.
		/// </summary>
		protected override void OnProjectOpened() {
			base.OnProjectOpened();
			var monoStorage = SceneStorage as IMonoStorage;
			if (monoStorage == null) {
				throw new InvalidOperationException();
			}
			// make deep copies so views can be wrappers of disposable classes
			_coordinateSystems = monoStorage.CoordinateSystems.Copy().AsDisposable();
			_masterView.IsCoordinateSystemBtnChecked = _coordinateSystems[0].Value.Shown;
			for (int i = 0; i < _coordinateSystems.Count; i++) {
				CoordinateSystem2D coordinateSystem = _coordinateSystems[i].Value;
				coordinateSystem.PropertyChanged += CoordinateSystem_PropertyChanged;
				_masterView.SetCoordinateSystem2D(i, coordinateSystem, true, false);
			}
		}

		/// <summary>
		/// Handlers are removed before Dispose, so the disposed copies no longer call back into
		/// this presenter. The base closing runs last.
		/// </summary>
		protected override void OnProjectClosing() {
			foreach (CoordinateSystem2D coordinateSystem in _coordinateSystems.GetValues()) {
				coordinateSystem.PropertyChanged -= CoordinateSystem_PropertyChanged;
			}
			_coordinateSystems.Dispose();
			base.OnProjectClosing();
		}

		protected override IReadOnlyList<int> GetCameraFrameIndices() {
			return ProjectStorageOrNull.FrameStorage.GetCameraFrameIndices(_masterView.Id.SceneGroupIndex);
		}

		/// <summary>
		/// Turning visibility on while the metrology tool is already shown needs every shown frame
		/// to be loaded. A null entry in the shown-frame list reports the warning and returns false
		/// without touching any copy. Turning visibility off always proceeds. Setting Shown raises
		/// PropertyChanged on each copy, and the handler refreshes the view only for index 0.
		/// </summary>
		public override bool SetCoordSystemShown(bool value) {
			if (value && _coordinateSystems[0].Value.MetrologyToolShown) {
				using (DisposableIList<CountedRef<CameraFrameData>> shownFrames = ShownFramesManagerOrNull.GetShownFrames(_masterView.Id.SceneGroupIndex)) {
					if (shownFrames.Any(item => {
						return null == item;
					})) {
						MessageReporter.ReportWarning(PresenterBaseStrings.metrologyToolWarning, false);
						return false;
					}
				}
			}
			MessageReporter.RunBlockingWithReporting(() => {
				_coordinateSystems.ForEach(item => {
					item.Value.Shown = value;
				});
			}, null);
			return true;
		}

		/// <summary>
		/// This is the same guard as SetCoordSystemShown with the two flags swapped. Turning the
		/// tool on while the coordinate system is shown requires no null shown frame; otherwise the
		/// method warns and returns false.
		/// </summary>
		public override bool SetMetrologyToolShown(bool value) {
			if (value && _coordinateSystems[0].Value.Shown) {
				using (DisposableIList<CountedRef<CameraFrameData>> shownFrames = ShownFramesManagerOrNull.GetShownFrames(_masterView.Id.SceneGroupIndex)) {
					if (shownFrames.Any(item => {
						return null == item;
					})) {
						MessageReporter.ReportWarning(PresenterBaseStrings.metrologyToolWarning, false);
						return false;
					}
				}
			}
			MessageReporter.RunBlockingWithReporting(() => {
				_coordinateSystems.ForEach(item => {
					item.Value.MetrologyToolShown = value;
				});
			}, null);
			return true;
		}

		protected override void InitReferenceData() {
			_masterView.InitReferenceData(SceneStorage.CameraStorages.Select(item => {
				return item.ReferenceData;
			}).ToArray());
		}

		protected override void RefreshTemplates() {
			_masterView.SetTemplateSize(
				ComputationSettings.CorrelationParameters.SingleCameraCorrelationTemplate,
				ComputationSettings.WidthMeasurementParameters.WidthCorrelationTemplate
			);
		}

		protected override void ShowReferenceData() {
			_masterView.ShowDeformedTrackedData(SceneStorage.ReferenceComputedData, SceneStorage.GetReferenceGraphData(), true);
		}

		protected override void ShowDeformedData(int index) {
			_masterView.ShowDeformedTrackedData(SceneStorage.ComputedData[index], SceneStorage .GetGraphData(index), false);
		}

		/// <summary>
		/// The sender is located by reference in the copied list. Index stays -1 when no copy
		/// matches.
		/// </summary>
		void CoordinateSystem_PropertyChanged(object sender, PerspCoordSystemPropertyName name) {
			CoordinateSystem2D coordinateSystem = (CoordinateSystem2D) sender;
			int index = -1;
			for (int i = 0; i < _coordinateSystems.Count; i++) {
				if (coordinateSystem == _coordinateSystems[i].Value) {
					index = i;
					break;
				}
			}
			switch (name) {
			// Only the first coordinate system updates the view and the toolbar button on a
			// visibility change. The copies all receive the same value, so the events from the
			// other copies are ignored.
			case PerspCoordSystemPropertyName.Shown:
				if (0 != index) {
					return;
				}
				_masterView.SetCoordinateSystem2D(index, coordinateSystem, false, true);
				_masterView.IsCoordinateSystemBtnChecked = coordinateSystem.Shown;
				return;
			// Point changes always redraw the coordinate system. The reference data, templates and
			// canvas are refreshed only while the reference data is not locked.
			case PerspCoordSystemPropertyName.PointCoordinates:
				bool isReferenceLocked = ProjectStorageOrNull.ReferenceDataLocked;
				_masterView.SetCoordinateSystem2D(index, _coordinateSystems[index].Value, true, isReferenceLocked);
				if (isReferenceLocked) {
					return;
				}
				ShowReferenceDataWithTemplatesAndRefreshCanvasOnUiThread();
				return;
			case PerspCoordSystemPropertyName.AOI:
				if (0 == index) {
					_masterView.SetCoordinateSystem2D(index, coordinateSystem, false, true);
				}
				return;
			}
		}

		/// <summary>
		/// When metrology tool parameters change and every shown frame is present, the first
		/// coordinate system is re-sent if both it and its tool are visible. The frames are then
		/// pushed and the canvas redrawn on the UI thread. The base handler runs for every setting
		/// name.
		/// </summary>
		protected override void PresentationSettings_PropertyChanged(object sender, PresentationSettingPropertyName name) {
			switch (name) {
			case PresentationSettingPropertyName.MetrologyToolParameters:
				using (DisposableIList<CountedRef<CameraFrameData>> shownFrames = ShownFramesManagerOrNull.GetShownFrames(_masterView.Id.SceneGroupIndex)) {
					if (shownFrames.All(item => {
						return null != item;
					})) {
						MessageReporter.RunBlockingWithReporting(() => {
							CoordinateSystem2D firstCoordinateSystem = _coordinateSystems[0].Value;
							if (firstCoordinateSystem.Shown && firstCoordinateSystem.MetrologyToolShown) {
								_masterView.SetCoordinateSystem2D(0, firstCoordinateSystem, false, false);
							}
						}, null);
						_masterView.RunOnUiThread(() => {
							_masterView.SetCameraFrameData(shownFrames.GetValuesAndOrNulls());
							_masterView.RefreshCanvas();
						});
					}
				}
				break;
			}
			base.PresentationSettings_PropertyChanged(sender, name);
		}
	}
}
