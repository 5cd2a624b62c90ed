/*
 * Specimen shapes that each store their own dimensions and compute CrossSectionArea on every read,
 * for a model serialized as a data contract and shown in a property grid. The base keeps L0mm
 * non-zero by running the same hook from its constructor and after deserialization, because
 * DataContractSerializer creates objects without calling their constructors.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    [DataContract]
    public abstract class SpecimenBase : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Substituted for L0mm whenever it is zero.
        /// </summary>
        const double DefaultL0 = 10;

        protected SpecimenBase()
        {
            // New instances get the same default as deserialized ones; L0mm is still 0 here, so it
            // becomes 10.
            OnDeserialized(new StreamingContext());
        }        

        [DataMember]
        [Browsable(false)]
        public double L0mm { get; set; }

        [ReadOnly(true)]
        [LocalizedDisplayName("crossSectionArea")]
        public abstract double CrossSectionArea { get; }

        [OnDeserialized]
        public void OnDeserialized(StreamingContext context)
        {
            // Only an exact zero, positive or negative, is below double.Epsilon, so 0.001 is kept
            // while 0 becomes 10.
            if (Math.Abs(L0mm) < double.Epsilon)
            {
                L0mm = DefaultL0;
            }
        }
    }

    /// <summary>
    /// Marked DataContract like the other shapes, so it is serialized through the same member
    /// rules.
    /// </summary>
    [DataContract]
    public class CustomSpecimen : SpecimenBase
    {
        public CustomSpecimen()
        {
            CustomCrossSectionArea = 1;
        }

        [DataMember]
        [LocalizedDisplayName("crossSectionArea")]
        public double CustomCrossSectionArea { get; set; }

        /// <summary>
        /// Hidden from the grid so that only the editable CustomCrossSectionArea appears under the
        /// same display name.
        /// </summary>
        [Browsable(false)]
        public override double CrossSectionArea
        {
            get { return CustomCrossSectionArea; }
        }
    }

    [DataContract]
    public class RectangularSpecimen : SpecimenBase
    {
        public RectangularSpecimen()
        {
            A = 1;
            B = 1;
        }

        [DataMember]
        [LocalizedDisplayName("specimenWidth")]
        public double A { get; set; }

        [DataMember]
        [LocalizedDisplayName("specimenThickness")]
        public double B { get; set; }

        public override double CrossSectionArea
        {
            // The defaults give 1 × 1 = 1.
            get { return A * B; }
        }
    }

    [DataContract]
    public class CircularSpecimen : SpecimenBase
    {
        public CircularSpecimen()
        {
            Diameter = 1;
        }
        [DataMember]
        [LocalizedDisplayName("specimenDiameter")]
        public double Diameter { get; set; }

        public override double CrossSectionArea
        {
            get
            {
                var r = (Diameter / 2);
                // Diameter 2 gives r = 1 and an area of π.
                return Math.PI * r * r;
            }
        }
    }

    [DataContract]
    public class TubeSpecimen : SpecimenBase
    {
        public TubeSpecimen()
        {
            InnerDiameter = 1;
            OuterDiameter = 2;
        }

        [DataMember]
        [LocalizedDisplayName("specimenInnerDiameter")]
        public double InnerDiameter { get; set; }

        [DataMember]
        [LocalizedDisplayName("specimenOuterDiameter")]
        public double OuterDiameter { get; set; }

        public override double CrossSectionArea
        {
            get
            {
                var r = (InnerDiameter / 2);
                double r1 = (OuterDiameter / 2);
                // Outer disc area minus inner disc area: the defaults give r1 = 1 and r = 0.5, so
                // the area is π − 0.25π = 0.75π ≈ 2.356.
                return (Math.PI * r1 * r1) - (Math.PI * r * r);
            }
        }
    }
}
