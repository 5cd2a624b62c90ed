using System.IO;
using System.Linq;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// Single shared preset manager. Initialize must run before any file path is built, because
    /// PresetFolder and the extension stay null until then.
    /// </summary>
    public class TestRigPresetManager : PresetManager<TestRigPreset>
    {
        private static readonly TestRigPresetManager _instance = new TestRigPresetManager();
        private string PresetFileExtension;
        private string PresetFolder;

        // ===============================
        // = Private variables:
        // ===============================

        private TestRigPreset _activePreset;

        private TestRigPresetManager()
        {
        }

        /// <summary>
        /// Loads every preset from the folder and then selects the one named last time. The order
        /// matters: selection searches the list that loading fills.
        /// </summary>
        public void Initialize(string presetFolder, string fileExtension, string lastActivePresetName)
        {
            if (string.IsNullOrEmpty(presetFolder)) { throw new System.ArgumentNullException("presetFolder"); }
            if (string.IsNullOrEmpty(fileExtension)) { throw new System.ArgumentNullException("fileExtension"); }
            if (string.IsNullOrEmpty(lastActivePresetName)) { throw new System.ArgumentNullException("lastActivePresetName"); }

            PresetFolder = presetFolder;
            PresetFileExtension = fileExtension;

            LoadAllFromFolder(PresetFolder, PresetFileExtension);
            SelectActivePreset(lastActivePresetName);
        }

        /// <summary>
        /// Sets the <see name="ActivePreset"/> to the preset that match the given filename.
        /// The preset will be found within the <see cref="PresetList"/>.
        /// </summary>
        /// <param name="lastActivePresetName">Name of the preset to select.</param>
        private void SelectActivePreset(string lastActivePresetName)
        {
            // Names match without regard to case. If several presets share a name ignoring case,
            // the first in the list wins.
            ActivePreset = _presetList.FirstOrDefault(item => item.Name.Equals(lastActivePresetName, System.StringComparison.OrdinalIgnoreCase));
            // If no preset matches, a new default is created and added to the list. ActivePreset
            // is therefore never null after Initialize.
            if (ActivePreset == null)
            {
                // Use a default config if no active could be found
                ActivePreset = new TestRigPreset();
                _presetList.Add(ActivePreset);
            }
        }

        // =============================================
        // = Public methods:
        // =============================================

        public void AddTestRigPreset(TestRigPreset preset)
        {
            if (preset == null) { throw new System.ArgumentNullException("preset"); }

            AddPreset(preset);
        }

        /// <summary>
        /// Deletes the <paramref name="preset"/> from the <see cref="PresetList"/>.
        /// </summary>
        /// <param name="preset">The <see cref="TestRigPreset"/> to delete.</param>
        public void DeleteTestRigPreset(TestRigPreset preset)
        {
            if (preset == null) { throw new System.ArgumentNullException("preset"); }

            Delete(preset);
        }

        /// <summary>
        /// Updates the given preset and saves it to disk.
        /// </summary>
        /// <param name="originalPreset">The preset to update.</param>
        /// <param name="newPreset">CLone of the preset containing changes to save.</param>
        public void UpdateAndSaveTestRigPreset(TestRigPreset originalPreset, TestRigPreset newPreset)
        {
            if (originalPreset == null) { throw new System.ArgumentNullException("originalPreset"); }
            if (newPreset == null) { throw new System.ArgumentNullException("newPreset"); }
            UpdatePresetAndSave(originalPreset, newPreset);
        }

        /// <summary>
        /// Checks if a new name is unique within the preset list.
        /// </summary>
        /// <param name="newName">New name to check for.</param>
        /// <param name="originalPreset">Original preset that the name is based on.</param>
        /// <returns>True if name is unique, false if name already exist.</returns>
        public bool HasUniqueName(string newName, TestRigPreset originalPreset)
        {
            // Skips the preset being renamed, matched by reference, so keeping its own name still
            // counts as unique.
            foreach (var preset in _presetList)
            {
                if (preset != originalPreset)
                {
                    // Compares without regard to case, the same way SelectActivePreset looks up
                    // names, so no two presets can become ambiguous there.
                    if (preset.Name.Equals(newName, System.StringComparison.OrdinalIgnoreCase))
                        return false;
                }
            }
            return true;
        }

        protected override string GetFilePath(TestRigPreset preset)
        {
            // An empty name would produce a file made only of the extension, so it is rejected.
            if (string.IsNullOrEmpty(preset.Name))
            {
                throw new System.ArgumentException("Invalid preset name. Must not be empty.");
            }

            // The file name is the preset name plus "." plus the extension. For example, "Steel"
            // with "trp" gives "Steel.trp" inside the folder.
            return Path.Combine(PresetFolder, preset.Name + "." + PresetFileExtension);
        }

        // ===============================
        // = Public properties:
        // ===============================

        /// <summary>
        /// The single instance of this class.
        /// </summary>
        public static TestRigPresetManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The preset currently in use for the test rig.
        /// </summary>
        public TestRigPreset ActivePreset
        {
            get { return _activePreset; }
            // Every assignment raises the change notification, including setting the same preset
            // again and the fallback in SelectActivePreset.
            set
            {
                _activePreset = value;
                OnPresetChanged();
            }
        }
    }
}
