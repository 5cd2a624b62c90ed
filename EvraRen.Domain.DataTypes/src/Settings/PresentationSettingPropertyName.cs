/*
 * Identifiers for six presentation setting groups, from GraphParameters = 0 to
 * VibrographyParameters = 5.
 */
namespace EvraRen.Domain.DataTypes.Settings
{
    public enum PresentationSettingPropertyName
    {
        GraphParameters,
        ColorScaleParameters,
        MetrologyToolParameters,
        RecordedDataPlaybackParameters,
        PostProcessingParameters,
        VibrographyParameters
    }
}
