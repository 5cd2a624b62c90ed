/*
 * Singleton graph-preset store built on PresetManager. At construction it loads presets from the
 * default folder and marks them read-only, then loads custom presets and sorts everything by name.
 * The public add, update and delete methods reject null and then delegate to the base class.
 * Saving writes only presets that are not read-only, into the custom folder, under a file name
 * derived from the preset name.
 */
using System;
using System.IO;
using EvraRen.LicenseManager;
using EvraRen.Domain.DataTypes;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Services
{
    public sealed class GraphPresetManager : PresetManager<GraphPreset>
    {
        /// <summary>
        /// Created when the type initializes, so both folder loads run once and before the first
        /// use of Instance.
        /// </summary>
        private static readonly GraphPresetManager _instance = new GraphPresetManager();
        private readonly string _customPresetsFolder;
        private readonly string _presetFileExtension;

        private GraphPresetManager() : base()
		{
            var appFilePaths = new AppFilePaths(RegistrationManager.Instance.CurrentMapper);
			_customPresetsFolder    = appFilePaths.GraphCustomPresetsFolder;
            _presetFileExtension    = appFilePaths.GraphPresetFileExtension;

            LoadAllFromFolder(appFilePaths.GraphDefaultPresetsFolder, _presetFileExtension);
            // The flag goes on everything in the list at this point, before the custom folder is
            // read, so only presets from the default folder become read-only.
            foreach (var preset in _presetList)
            {
                preset.IsReadOnly = true;
            }

            LoadAllFromFolder(_customPresetsFolder, _presetFileExtension);
            SortPresetsByName();
        }

        public static GraphPresetManager Instance => _instance;
        
        public void AddGraphPreset(GraphPreset preset)
        {
            if (preset == null)
            {
                throw new ArgumentNullException("preset");
            }
            AddPreset(preset);
        }

        public void UpdateAndSaveChangesIfEditable(GraphPreset originalPreset, GraphPreset newPreset)
        {
            if (originalPreset == null)
            {
                throw new ArgumentNullException("originalPreset");
            }
            if (newPreset == null)
            {
                throw new ArgumentNullException("newPreset");
            }
            UpdatePresetAndSave(originalPreset, newPreset);
        }

        public void DeleteGraphPreset(GraphPreset preset)
        {
            if (preset == null)
            {
                throw new ArgumentNullException("preset");
            }
            Delete(preset);
        }

        /// <summary>
        /// Presets always map into the custom folder. For example, the name "Tensile" with the
        /// extension "xml" gives &lt;custom folder&gt;/Tensile.xml, provided
        /// ReplaceInvalidCharacters leaves the name as is.
        /// </summary>
        protected override string GetFilePath(GraphPreset preset)
        {
            if (preset == null)
            {
                throw new ArgumentNullException("preset");
            }
            if (string.IsNullOrEmpty(preset.Name))
            {
                throw new ArgumentException("Invalid preset name. Must not be empty.");
            }
            return Path.Combine(_customPresetsFolder, preset.Name.ReplaceInvalidCharacters() + "." + _presetFileExtension);
        }

        /// <summary>
        /// Read-only presets are skipped without an exception, so files in the default folder are
        /// never written through this override.
        /// </summary>
        protected override void SaveToFile(GraphPreset preset)
        {
            if (preset == null)
            {
                throw new ArgumentNullException("preset");
            }
            if (!preset.IsReadOnly)
            {
                base.SaveToFile(preset);
            }
        }
    }
}
