/*
 * Keeps an in-memory list of presets, each stored in its own file at the path a subclass supplies
 * through GetFilePath. Adding, updating and deleting all change the list, write or delete the
 * matching file and raise PresetsChanged; adding and updating also re-sort the list by name. Names
 * are kept unique without regard to case, against both the existing presets and a set of reserved
 * names, by appending "(n)". LoadAllFromFolder fills the list from disk without sorting, renaming
 * or raising the event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EvraRen.Utilities
{
    /// <typeparam name="T">must implement IPreset </typeparam>
    public abstract class PresetManager<T> where T : class, IPreset
    {
        #region Declaration

        /// <summary>
        /// Stored with the default case-sensitive comparer, but IsReservedName matches entries
        /// without regard to case.
        /// </summary>
        private readonly HashSet<string> _reservedNames = new HashSet<string>();

        #endregion

        #region Properties

        public ReadOnlyCollection<T> Presets
        {
            get { return _presetList.AsReadOnly(); }
        }

        #endregion

        #region Events

        public event EventHandler PresetsChanged;

        protected void OnPresetChanged()
        {
            PresetsChanged.SafeInvoke(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Any deserialization failure is swallowed and yields null, which LoadAllFromFolder treats
        /// as a file to skip.
        /// </summary>
        public virtual T LoadFromFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException();
            }

            try
            {
                return ObjectSerializer<T>.DeserializeFromFile(filePath, false);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        protected void AddPreset(T preset)
        {
            if (preset == null)
            {
                throw new ArgumentNullException();
            }

            // The name is made unique before the preset joins the list, so it is never compared
            // with itself. With "Base" already present, a new "Base" becomes "Base(1)".
            preset.Name = GetUniqueName(preset.Name);
            _presetList.Add(preset);
            SaveToFile(preset);

            SortPresetsByName();
            OnPresetChanged();
        }

        protected void UpdatePresetAndSave(T originalPreset, T newPreset)
        {
            if (originalPreset == null)
            {
                throw new ArgumentNullException(nameof(originalPreset));
            }

            if (newPreset == null)
            {
                throw new ArgumentNullException(nameof(newPreset));
            }

            if (_presetList.IndexOf(originalPreset) == -1)
            {
                throw new ArgumentException("originalPreset is not in preset list.");
            }

            if (string.IsNullOrWhiteSpace(newPreset.Name))
            {
                throw new ArgumentException("Invalid preset name. Must not be empty.");
            }

            // Any name change, even one of letter case only, deletes the old file before the
            // updated preset is saved under its new path.
            if (newPreset.Name != originalPreset.Name)
            {
                // in this case the old archive file should be deleted and a new one will be created !
                FileManager.DeleteFile(GetFilePath(originalPreset));
                // A case-only rename such as "Base" to "BASE" would otherwise match originalPreset
                // itself in the list and gain a needless suffix, so it keeps its name unless the
                // new name is reserved.
                if (!string.Equals(newPreset.Name, originalPreset.Name, StringComparison.OrdinalIgnoreCase) || IsReservedName(newPreset.Name))
                {
                    newPreset.Name = GetUniqueName(newPreset.Name);
                }
            }

            // originalPreset stays the object held in the list; newPreset is only the source
            // handed to AssignFrom.
            originalPreset.AssignFrom(newPreset);
            SaveToFile(originalPreset);
            SortPresetsByName();

            OnPresetChanged();
        }

        protected void Delete(T preset)
        {
            if (preset == null)
            {
                throw new ArgumentNullException();
            }

            // Removing a preset that is not in the list changes nothing, yet the file delete and
            // the event still run.
            _presetList.Remove(preset);

            FileManager.DeleteFile(GetFilePath(preset));

            OnPresetChanged();
        }


        /// <summary>
        /// Affects only names chosen later through GetUniqueName; existing presets are not renamed.
        /// </summary>
        public void SetReservedPresetName(string reservedName)
        {
            _reservedNames.Add(reservedName);
        }

        protected void LoadAllFromFolder(string folderPath, string fileExtension)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                throw new ArgumentException(@"foldPath cannot be empty.");
            }

            if (string.IsNullOrEmpty(fileExtension))
            {
                throw new ArgumentException(@"fileExtension cannot be empty.");
            }

            var archiveFilePathList = FileManager.GetFilesInDirectoryByExtension(folderPath, fileExtension);
            foreach (var archiveFilePath in archiveFilePathList)
            {
                var preset = LoadFromFile(archiveFilePath);
                // When two files hold names that differ only in case, the one listed first by
                // FileManager wins and the other is skipped.
                if (preset != null && FindPresetByName(preset.Name) == null)
                {
                    _presetList.Add(preset);
                }
            }
        }

        /// <summary>
        /// Save a preset to a specific file.
        /// </summary>
        /// <param name="preset"> The preset to save. </param>
        protected virtual void SaveToFile(T preset)
        {
            if (preset == null)
            {
                throw new ArgumentNullException();
            }

            ObjectSerializer<T>.Serialize(GetFilePath(preset), preset, false);
        }

        protected abstract string GetFilePath(T preset);

        private T FindPresetByName(string name)
        {
            return _presetList.FirstOrDefault(item => name.Equals(item.Name, StringComparison.OrdinalIgnoreCase));
        }

        private string GetUniqueName(string name)
        {
            var uniqueName = name;
            var n = 0;
            // The suffix is always appended to the original name, never stacked. With "A" and
            // "A(1)" taken, the loop tries "A(1)" and then settles on "A(2)".
            while (FindPresetByName(uniqueName) != null || IsReservedName(uniqueName))
            {
                uniqueName = name + "(" + (++n) + ")";
            }
            return uniqueName;
        }

        protected virtual void SortPresetsByName()
        {
            // Replaces _presetList with a new list, so any reference a subclass held to the old
            // list no longer reflects later changes.
            _presetList = _presetList.OrderBy(preset => preset.Name).ToList();
        }

        private bool IsReservedName(string name)
        {
            return _reservedNames.Any(item => item.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region Fields

        /// <summary>
        /// Protected, so subclasses can read and change the list directly.
        /// </summary>
        protected List<T> _presetList = new List<T>();

        #endregion
    }
}
