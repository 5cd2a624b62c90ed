using System.Collections.Generic;

namespace EvraRen.Domain.DataTypes.GraphData
{
    /// <summary>One measured quantity of a frame (MeasuredData.GetGraphData).</summary>
    public class MeasuredGraphDataUnit : GraphDataUnitBase
    {
        /// <summary>
        /// Every MeasuredQuantityType passed to the constructor needs an entry here. A missing one
        /// throws KeyNotFoundException when the unit is built. Sensors 3 to 7 are non-dimensional.
        /// </summary>
        private static readonly Dictionary<MeasuredQuantityType, CategorizedGraphPhysicalUnit> QuantityToCategorizedUnit =
            new Dictionary<MeasuredQuantityType, CategorizedGraphPhysicalUnit>
            {
                {MeasuredQuantityType.FrameRelativeTimeSeconds, new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.Second, GraphDataCategoryType.None)},
                {MeasuredQuantityType.TestRigLoadN, new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.Newton, GraphDataCategoryType.None)},
                {MeasuredQuantityType.TestRigPositionMm, new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.Millimeter, GraphDataCategoryType.Absolute)},
                {MeasuredQuantityType.TestRigExtensionMm, new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.Millimeter, GraphDataCategoryType.Relative)},
                {MeasuredQuantityType.TestRigExtensionPercentage, new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.Percentage, GraphDataCategoryType.Strain)},
                {MeasuredQuantityType.TestRigStressMPa, new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.MegaPascal, GraphDataCategoryType.None)},
                {MeasuredQuantityType.TestRigSensor3, new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.NonDimensional, GraphDataCategoryType.None)},
                {MeasuredQuantityType.TestRigSensor4, new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.NonDimensional, GraphDataCategoryType.None)},
                {MeasuredQuantityType.TestRigSensor5, new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.NonDimensional, GraphDataCategoryType.None)},
                {MeasuredQuantityType.TestRigSensor6, new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.NonDimensional, GraphDataCategoryType.None)},
                {MeasuredQuantityType.TestRigSensor7, new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.NonDimensional, GraphDataCategoryType.None)},
                {MeasuredQuantityType.SynchronizedTimestampSeconds, new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.Second, GraphDataCategoryType.None)},
                {MeasuredQuantityType.ExcitationFrequencyHz, new CategorizedGraphPhysicalUnit(GraphPhysicalUnit.Hertz, GraphDataCategoryType.None)},
            };

        private readonly MeasuredGraphDataSeriesIdentifier _identifier;
        private readonly bool _referenceHasValue;

        /// <param name="referenceHasValue">Whether the reference frame has this quantity; the
        /// series is shown only then.</param>
        public MeasuredGraphDataUnit(double? dataValue, MeasuredQuantityType type, bool referenceHasValue)
            : base(dataValue, QuantityToCategorizedUnit[type].Category)
        {
            // Unit and category come from the same entry, so the identifier's unit always matches
            // the category given to the base class.
            _identifier = new MeasuredGraphDataSeriesIdentifier(type, QuantityToCategorizedUnit[type].Unit);
            _referenceHasValue = referenceHasValue;
        }

        public MeasuredQuantityType Type
        {
            // The type is read back from the identifier, which has a public setter, so a change
            // made there shows here too.
            get { return _identifier.Type; }
        }

        public override GraphDataSeriesIdentifier SeriesIdentifier
        {
            get { return _identifier; }
        }

        /// <summary>
        /// This depends only on the reference frame. A unit whose own value is null is still
        /// enabled when the reference has the quantity, and one with a value is not when the
        /// reference lacks it.
        /// </summary>
        public override bool Enabled
        {
            get { return _referenceHasValue; }
        }
    }
}
