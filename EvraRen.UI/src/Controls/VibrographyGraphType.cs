namespace EvraRen.UI.Controls
{
    /// <summary>
    /// The types of vibration data we can pass to the 2D plot
    /// </summary>
    public enum VibrographyGraphType
    {
        /// <summary>
        /// Each member's LocalizedDescription key names the title text resource, so renaming a key
        /// needs a matching resource entry.
        /// </summary>
        [LocalizedDescription("amplitudeGraphTitle")]
        AmplitudeValues,
        [LocalizedDescription("phaseGraphTitle")]
        PhaseValues,
        [LocalizedDescription("powerGraphTitle")]
        PowerValues,
        [LocalizedDescription("energyGraphTitle")]
        EnergyValues
    }
}
