using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.DataTypes
{
    /// <summary>
    /// This holds placement settings only; how they are applied is not part of this type.
    /// </summary>
    [DataContract]
    public struct FeaModelTransformationSettings
    {
        [DataMember(EmitDefaultValue = false)]
        public DoublePoint Translation;
        [DataMember(EmitDefaultValue = false)]
        public DoublePoint Rotation;
        [DataMember(EmitDefaultValue = false)]
        public bool Flipped;

        /// <summary>
        /// Clones the old settings (this) structure, chanes the translation and returns a new setting structure
        /// </summary>
        /// <param name="translation">The new translation vector</param>
        /// <returns>New settings structure with the new translation vector</returns>
        public FeaModelTransformationSettings ChangeTranslation(DoublePoint translation)
        {
            // Each Change method returns a full copy with one member replaced, so any new field
            // must be copied in all three.
            return new FeaModelTransformationSettings
            {
                Translation = translation,
                Rotation = Rotation,
                Flipped = Flipped
            };
        }

        /// <summary>
        /// Clones the old settings (this) structure, chanes the rotation and returns a new setting structure
        /// </summary>
        /// <param name="rotation">The new rotation vector</param>
        /// <returns>New settings structure with the new rotation vector</returns>
        public FeaModelTransformationSettings ChangeRotation(DoublePoint rotation)
        {
            return new FeaModelTransformationSettings
            {
                Translation = Translation,
                Rotation = rotation,
                Flipped = Flipped
            };
        }

        /// <summary>
        /// Clones the old settings (this) structure, chanes the flipped and returns a new setting structure
        /// </summary>
        /// <param name="flipped">The new flipped value</param>
        /// <returns>New settings structure with the new flipped value</returns>
        public FeaModelTransformationSettings Flip(bool flipped)
        {
            // Translation and rotation are copied unchanged.
            return new FeaModelTransformationSettings
            {
                Translation = Translation,
                Rotation = Rotation,
                Flipped = flipped
            };
        }
    }
}
