namespace EvraRen.Utilities
{
    /// <summary>
    /// A named preset that <see cref="PresetManager{T}"/> stores in its own file.
    /// </summary>
    public interface IPreset
    {
        string Name { get; set; }

        /// <summary>
        /// Takes over the data of another preset of the same kind.
        /// </summary>
        void AssignFrom(IPreset preset);
    }

    /// <summary>
    /// A preset that knows the manager keeping track of which presets are active.
    /// </summary>
    public interface IManagedPreset : IPreset
    {
        void SetManager(IActivityPresetManager manager);
    }

    public interface IActivityPresetManager
    {
        bool IsPresetNameActive(string name);
        void SetPresetNameAsActive(string name, bool activeNotDeactive);
    }
}
