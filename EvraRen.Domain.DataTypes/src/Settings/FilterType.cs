/*
 * Filter options for data, with Disabled as the implicit zero default and CubicPolynomialFit last
 * at 6. Every member is a data-contract member under its own name and maps to a localized
 * description key in the settings resources.
 */
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract]
    [System.ComponentModel.TypeConverter(typeof(DescriptionEnumConverter))]
    public enum FilterType
    {
        [EnumMember, LocalizedDescription(ResourceType.Settings, "filterTypeDisabledDesc")]
        Disabled,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "filterTypeAveragingDesc")]
        Averaging,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "filterTypeGaussianSmoothingDesc")]
        GaussianSmoothing,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "filterTypeBatchesAveragingDesc")]
        BatchesAveraging,
        /// <summary>
        /// The polynomial fits run in order of degree: linear is 4, quadratic 5 and cubic 6.
        /// </summary>
        [EnumMember, LocalizedDescription(ResourceType.Settings, "filterTypeLinearPolynomialFit")]
        LinearPolynomialFit,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "filterTypeQuadraticPolynomialFit")]
        QuadraticPolynomialFit,
        [EnumMember, LocalizedDescription(ResourceType.Settings, "filterTypeCubicPolynomialFit")]
        CubicPolynomialFit
    }
}
