namespace EvraRen.Domain.DataTypes.Primitives
{
    /// <summary>
    /// How a deformed primitive starts out from its reference primitive
    /// (DeformedPrimitiveBase.Create). Line, polyline and force-gauge probes name the measured
    /// case differently; it is one category.
    /// </summary>
    public enum DeformedPrimitiveCategory
    {
        /// <summary>To be measured in a deformed image: only fixed points are taken from the reference.</summary>
        Normal = 0,
        PostFormingPrimitive = Normal,
        StrainedShapePrimitive = Normal,

        /// <summary>A copy of the reference primitive's geometry.</summary>
        CopiedImagePrimitive = 1,

        /// <summary>The primitive as measured in the reference image itself.</summary>
        ReferenceImage = 2,
    }
}
