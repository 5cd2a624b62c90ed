/*
 * Identifiers for seven computation setting groups, numbered implicitly from CorrelationParameters
 * = 0 to IOServiceOutputValues = 6.
 */
namespace EvraRen.Domain.DataTypes.Settings
{
    public enum ComputationSettingPropertyName
    {
        CorrelationParameters,
        WidthMeasurementParameters,
        CalibrationGridParameters,
        FullFieldMeasurementParameters,
        MarkerDetectionParameters,
        PointFilteringParameters,
        IOServiceOutputValues
    }
}
