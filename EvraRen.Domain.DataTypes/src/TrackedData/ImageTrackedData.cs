/*
 * Image-based deformed tracked data that adds a perspective motion-removal matrix, set to identity
 * by both constructors, and an optional coordinate system.
 */
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Primitives;

namespace EvraRen.Domain.DataTypes.TrackedData
{
    [DataContract(Name = "ITD")]
    public sealed class ImageTrackedData : DeformedTrackedData
    {
        public ImageTrackedData()
        {
            this.MotionRemovalMatrix = PerspectiveTransformMatrix.Identity();
        }

        public ImageTrackedData(ReferenceTrackedData referenceData, DeformedPrimitiveCategory primitivesCategory)
            : base(referenceData, primitivesCategory)
        {
            this.MotionRemovalMatrix = PerspectiveTransformMatrix.Identity();
        }

        /// <summary>
        /// Deserialization skips the constructor, so when MRM is absent the property stays at its
        /// type's default instead of identity.
        /// </summary>
        [DataMember(Name = "MRM", EmitDefaultValue = false)]
        public PerspectiveTransformMatrix MotionRemovalMatrix { get; set; }

        [DataMember(Name = "MRS", EmitDefaultValue = false)]
        public DoubleCoordinateSystem? MotionRemovalSystem { get; set; }
    }
}
