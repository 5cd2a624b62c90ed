/*
 * Base for the deformed counterpart of a reference primitive, built from that reference by the
 * Create factory, and reporting its own type and validity. Measured and correlable points move
 * through shared queues. Callers collect points with the Append methods across primitives, process
 * them, and hand the same queue back to the Update methods. Each primitive must therefore dequeue
 * exactly as many points, in the same order, as it enqueued for the same reasonIsMotionRemoval
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using ResourcesDataTypes = EvraRen.Domain.DataTypes.Properties.DataTypes;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract(Name = "P")]
    public abstract class DeformedPrimitiveBase : IPrimitive, IValidity
    {
        #region Construction and Destruction

        protected DeformedPrimitiveBase()
        {
        }
        #endregion
        #region Abstract

        public abstract PrimitiveType Type { get; }

        public abstract bool IsValid { get; }

        #endregion

        #region Factory
        /// <summary>
        /// Picks the deformed class by refPrimitive.Type and passes the category through;
        /// refPrimitive must not be null, since Type is read first. Types without a deformed class
        /// here, such as CrackDetectionConstraint, get a NullDeformedPrimitive that carries only
        /// the type, rather than an exception.
        /// </summary>
        public static DeformedPrimitiveBase Create(ReferencePrimitiveBase refPrimitive, DeformedPrimitiveCategory primitiveCategory)
        {
            switch (refPrimitive.Type)
            {
                case PrimitiveType.PointProbe:
                    // Each case casts with as, so refPrimitive must be the reference class that
                    // matches its Type; any other class would reach the constructor as null.
                    return new DeformedPointProbe(refPrimitive as ReferencePointProbe, primitiveCategory);
                case PrimitiveType.RigidPlaneProbe:
                    return new DeformedRigidPlaneProbe(refPrimitive as ReferenceRigidPlaneProbe, primitiveCategory);
                case PrimitiveType.CalibrationProbe:
                    return new DeformedCalibrationProbe(refPrimitive as ReferenceCalibrationProbe, primitiveCategory);
                case PrimitiveType.LineProbe:
                    return new DeformedLineProbe(refPrimitive as ReferenceLineProbe, primitiveCategory);
                case PrimitiveType.ChainProbe:
                    return new DeformedChainProbe(refPrimitive as ReferenceChainProbe, primitiveCategory);
                case PrimitiveType.PolylineProbe:
                    return new DeformedPolylineProbe(refPrimitive as ReferencePolylineProbe, primitiveCategory);
                case PrimitiveType.ForceGauge:
                    return new DeformedForceGauge(refPrimitive as ReferenceForceGauge, primitiveCategory);
                case PrimitiveType.StrainGauge:
                    return new DeformedStrainGauge(refPrimitive as ReferenceStrainGauge, primitiveCategory);
                case PrimitiveType.NeckGauge:
                    return new DeformedNeckGauge(refPrimitive as ReferenceNeckGauge, primitiveCategory);
                case PrimitiveType.Surface:
                    return new DeformedSurface(refPrimitive as ReferenceSurface, primitiveCategory);
                case PrimitiveType.GridArea:
                    return new DeformedGridArea(refPrimitive as ReferenceGridArea, primitiveCategory);
                case PrimitiveType.PivField:
                    return new DeformedPivField(refPrimitive as ReferencePivField, primitiveCategory);
                case PrimitiveType.PointGroup:
                    return new DeformedPointGroup(refPrimitive as ReferencePointGroup, primitiveCategory);
                case PrimitiveType.CrackProbe:
                    return new DeformedCrackProbe(refPrimitive as ReferenceCrackProbe, primitiveCategory);
                default:
                    return new NullDeformedPrimitive(refPrimitive.Type);
            }
        }
        #endregion

        #region Virtuals
        /// <summary>
        /// The default consumes nothing, so primitives without correlable points leave the queue
        /// position unchanged for the next primitive.
        /// </summary>
        internal virtual void UpdateCorrelablePoints(Queue<DoublePoint> queue)
        { }
        #endregion
        #region Abstracts

        internal abstract IList<PrimitiveGraphDataUnit> GetGraphData(ReferencePrimitiveBase refPrimitiveInfo, DeformedPrimitiveBase refPrimitiveData);
        /// <summary>
        /// An implementation may add nothing for one flag value, as the rigid plane probe does when
        /// reasonIsMotionRemoval is false; the matching Update method must then read nothing for
        /// that value too.
        /// </summary>
        internal abstract void AppendAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval);
        internal abstract void UpdateAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval);
        #endregion
    }
}
