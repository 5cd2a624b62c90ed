/*
 * Gives every primitive a validity flag and a kind, and defines the kinds. Each kind marked for
 * serialization maps through LocalizedDescription to a display text key in the data-types
 * resources.
 */
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IPrimitive : IValidity
    {
        PrimitiveType Type { get; }
    }

    /// <summary>
    /// Members after None are numbered implicitly, PointProbe = 1 through GaugeLine = 17, so
    /// inserting a member shifts every later value. Only members marked EnumMember are part of the
    /// data contract.
    /// </summary>
    [DataContract]
    public enum PrimitiveType
    {
        /// <summary>
        /// None carries no EnumMember, so it is the zero default but not a data-contract value.
        /// </summary>
        None = 0,
        [EnumMember, LocalizedDescription(ResourceType.DataTypes, "pointProbe")]
        PointProbe,
        [EnumMember, LocalizedDescription(ResourceType.DataTypes, "rigidPlaneProbe")]
        RigidPlaneProbe,
        [EnumMember, LocalizedDescription(ResourceType.DataTypes, "calibrationProbe")]
        CalibrationProbe,
        [EnumMember, LocalizedDescription(ResourceType.DataTypes, "lineProbe")]
        LineProbe,
        [EnumMember, LocalizedDescription(ResourceType.DataTypes, "chainProbe")]
        ChainProbe,
        [EnumMember, LocalizedDescription(ResourceType.DataTypes, "polylineProbe")]
        PolylineProbe,
        [EnumMember, LocalizedDescription(ResourceType.DataTypes, "forceGauge")]
        ForceGauge,
        [EnumMember, LocalizedDescription(ResourceType.DataTypes, "strainGauge")]
        StrainGauge,
        [EnumMember, LocalizedDescription(ResourceType.DataTypes, "neckGauge")]
        NeckGauge,
        /// <summary>
        /// Display keys need not match member names: Surface uses surfaceArea and PivField uses
        /// pivArea.
        /// </summary>
        [EnumMember, LocalizedDescription(ResourceType.DataTypes, "surfaceArea")]
        Surface,
        [EnumMember, LocalizedDescription(ResourceType.DataTypes, "gridArea")]
        GridArea,
        [EnumMember, LocalizedDescription(ResourceType.DataTypes, "pivArea")]
        PivField,
        [EnumMember, LocalizedDescription(ResourceType.DataTypes, "pointGroup")]
        PointGroup,
        [EnumMember, LocalizedDescription(ResourceType.DataTypes, "crackProbe")]
        CrackProbe,
        [EnumMember, LocalizedDescription(ResourceType.DataTypes, "crackDetectionConstraint")]
        CrackDetectionConstraint,
        // Kinds that 030's line and single-probe overlays tell apart; no primitive is of them.
        Circle,
        GaugeLine,
    }
}
