/*
 * Connects the graph configurator view to the shared GraphPresetManager and to the open project's
 * reference graph data. When a project opens, the combo boxes are initialized first, and then the
 * preset list is filled from the manager. Adding, importing, deleting and updating presets are all
 * forwarded to the manager. A delete first asks the user and reports a failure instead of throwing
 * it. The series that can be chosen come only from the reference graph data, filtered by unit and
 * category.
 */
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Properties;
using EvraRen.Presenter.Services;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Presenter.Dialogs {
    public class GraphConfiguratorPresenter : MasterViewProjectLifetimeAwarePresenter<IGraphConfiguratorView> {
        /// <summary>
        /// Holds the singleton instance, so every call here works on the same preset list as any
        /// other code that uses GraphPresetManager.Instance.
        /// </summary>
        private readonly GraphPresetManager _presetManager = GraphPresetManager.Instance;

        protected GraphConfiguratorPresenter(ApplicationUiServices appServices, IGraphConfiguratorView view)
            : base(appServices, view) {
        }

        public IReadOnlyList<GraphPreset> GraphPresets {
            get {
                return _presetManager.Presets;
            }
        }

        protected override void OnProjectOpened() {
            _masterView.InitializeComboboxes();
            _masterView.PopulateGraphPresetList(GraphPresets);
        }

        protected override void OnProjectClosing() {
            
        }

        /// <summary>
        /// Returns null, not an empty list, when no project is open, so callers must check for
        /// null.
        /// </summary>
        public List<GraphDataSeriesIdentifier> GetAvailableValues(GraphPhysicalUnit unit, GraphDataCategoryType category) {
            if (ProjectStorageOrNull == null) {
                return null;
            }
            // Keeps only the enabled data units that match both the physical unit and the
            // category, and projects each one to its series identifier.
            var fromRef = ProjectStorageOrNull.GetReferenceGraphData().GetEnabledGraphDataUnits(unit, category).Select(item => item.SeriesIdentifier);
            return fromRef.ToList();
        }

        public void AddNewGraphPreset(GraphPreset preset) {
            _presetManager.AddGraphPreset(preset);
        }

        public GraphPreset ImportGraphPreset(string fileName) {
            var preset = _presetManager.LoadFromFile(fileName);
            // A null result from LoadFromFile is returned unchanged and is never added to the
            // manager.
            if (preset != null) {
                AddNewGraphPreset(preset);
            }
            return preset;
        }

        public void DeletePresetWithConfirmation(GraphPreset preset) {
            // Only an explicit Yes answer deletes; any other answer leaves the preset in place.
            if (MessageReporter.AskYesNoQuestion(PresenterStrings.graphPresetRemovalConfirmation).Result == EnhancedDialogResult.Yes) {
                try {
                    _presetManager.DeleteGraphPreset(preset);
                }
                catch (System.Exception e) {
                    MessageReporter.ReportError(PresenterStrings.cannotRemoveGraphPreset, e);
                }
            }
        }

        public void UpdateAndSaveChangesIfEditable(GraphPreset originalPreset, GraphPreset updatedPreset) {
            _presetManager.UpdateAndSaveChangesIfEditable(originalPreset, updatedPreset);
        }
    }
}
