/*
 * Reads from, applies to, and saves a PersistentSettings object.
 */
namespace SpinnakerNET.GUI.WPFControls
{
    public interface ISettings
    {
        void FetchSettings(PersistentSettings settings);
        void ApplySettings(PersistentSettings settings);
        void SaveSettings();
    }
}
