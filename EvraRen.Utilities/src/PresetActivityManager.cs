/*
 * Marks presets active by name in a collection the derived class supplies, and GetActivePresets
 * filters the inherited preset list through that collection.
 */
using System.Collections.Generic;
using System.Linq;

namespace EvraRen.Utilities
{
    public abstract class PresetActivityManager<T> : PresetManager<T>, IActivityPresetManager
        where T : class, IPreset
    {
        protected abstract ICollection<string> GetActivePresetNames();

        public bool IsPresetNameActive(string name)
        {
            return GetActivePresetNames().Contains(name);
        }

        /// <summary>
        /// Writes straight into the collection returned by GetActivePresetNames, so that method
        /// must return a live, writable collection for the change to persist.
        /// </summary>
        public void SetPresetNameAsActive(string name, bool activeNotDeactive)
        {
            ICollection<string> activePresetNames = GetActivePresetNames();
            if (activeNotDeactive)
                activePresetNames.Add(name);
            else
                activePresetNames.Remove(name);
        }

        protected T[] GetActivePresets()
        {
            return _presetList.Where(preset => IsPresetNameActive(preset.Name)).ToArray();
        }
    }
}
