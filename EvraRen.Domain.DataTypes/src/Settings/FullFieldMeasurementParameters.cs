using System.ComponentModel;
using System.Runtime.Serialization;
using DigitalImageCorrelation;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>
    /// How full-field areas are measured: the grid, its triangulation, the strain tensor and the
    /// filtering of the values.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.DataTypes")]
    public class FullFieldMeasurementParameters : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// DataContractSerializer does not run this constructor, so these defaults reach only newly
        /// created objects. A member missing from stored data reads as 0 or false. The explicit
        /// contract namespace is what stored data is matched on, so it must stay as it is even if
        /// the class moves.
        /// </summary>
        public FullFieldMeasurementParameters()
        {
            MinimumAngleOfBorderTriangles = 10;
            DeformationComputationUsedNeighbors = 1;
            TensorType = TensorType.LagrangianFiniteStrain_E;
            Tensor3DComputationMethod = Tensor3DComputationMethod.FullUsingConstantVolume;
            AreaFilterSigma = 1.0;
            // 100 means a strain whose magnitude exceeds 100% is dropped, for example 120%.
            StrainCropFactorPercent = 100;
        }

        /// <summary>The grid spacing older settings held for every area; 0 where none was stored.</summary>
        [Browsable(false)]
        [DataMember(EmitDefaultValue = false)]
        public int LegacyGridDensity { get; set; }

        /// <summary>Border triangles with a smaller angle (degrees) are dropped from the mesh.</summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "MinimumAngleOfBorderTriangles")]
        [LocalizedDescription(ResourceType.Settings, "MinimumAngleOfBorderTrianglesDesc")]
        public float MinimumAngleOfBorderTriangles { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "DeformationComputationUsedNeighbors")]
        [LocalizedDescription(ResourceType.Settings, "DeformationComputationUsedNeighborsDesc")]
        public int DeformationComputationUsedNeighbors { get; set; }

        /// <summary>
        /// This is built anew on every read and is not a data member, so it is never stored. Change
        /// DeformationComputationUsedNeighbors instead.
        /// </summary>
        [Browsable(false)]
        public DeformationComputationParams FullfieldDeformationComputationParams =>
            new DeformationComputationParams { UsedNeighbors = DeformationComputationUsedNeighbors };

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "tensorType")]
        [LocalizedDescription(ResourceType.Settings, "tensorTypeDesc")]
        public TensorType TensorType { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "Tensor3DComputationMethod")]
        [LocalizedDescription(ResourceType.Settings, "Tensor3DComputationMethodDesc")]
        public Tensor3DComputationMethod Tensor3DComputationMethod { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "ComputeAllValues")]
        [LocalizedDescription(ResourceType.Settings, "ComputeAllValuesDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool ComputeAllValues { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "FilterAreas")]
        [LocalizedDescription(ResourceType.Settings, "FilterAreasDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool FilterAreas { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "AreaFilterSigma")]
        [LocalizedDescription(ResourceType.Settings, "AreaFilterSigmaDesc")]
        public double AreaFilterSigma { get; set; }

        /// <summary>Strains (%) of a larger magnitude are dropped.</summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "StrainCropFactorPercent")]
        [LocalizedDescription(ResourceType.Settings, "StrainCropFactorPercentDesc")]
        public double StrainCropFactorPercent { get; set; }

        /// <summary>
        /// This returns empty text rather than the type name wherever the object is turned into a
        /// string.
        /// </summary>
        public override string ToString() => string.Empty;
    }
}
