using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Utilities;
using PatternFinding;
using Qualato.Geometry;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>
    /// Extends <see cref="SimpleEdgeDetectorOptions"/> with <see cref="DataContractAttribute"/>.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DigitalImageCorrelation")]
    public class ExtendedEdgeDetectorOptions : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Center is a PointF without a DataMember, so it is serialized through this private point
        /// under the name "Center".
        /// </summary>
        [DataMember(Name = "Center")]
        private SerializationPoint _serializationCenter;
        /// <summary>
        /// Standard ctor, calls <see cref="SetFromBaseOptions"/>.
        /// </summary>
        public ExtendedEdgeDetectorOptions()
        {
            // Defaults are copied from a fresh SimpleEdgeDetectorOptions so both types start from
            // the same values.
            SetFromBaseOptions(new SimpleEdgeDetectorOptions());
        }

        /// <summary>
        /// Gets/sets the count of pixels to walk after the center before checking for an edge position. valid range: 3..NumericExtensions.Infinity
        /// Value will be modified to be an odd number not less than 3.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "SimpleEdgeDetectorOptions_AfterCenterDn")]
        [LocalizedDescription(ResourceType.Settings, "SimpleEdgeDetectorOptions_AfterCenter")]
        public uint AfterCenterCount { get; set; }

        /// <summary>
        /// Gets/sets the count of pixels to walk before the center before checking for an edge position. valid range: 3..NumericExtensions.Infinity
        /// Value will be modified to be an odd number not less than 3.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "SimpleEdgeDetectorOptions_BeforeCenterDn")]
        [LocalizedDescription(ResourceType.Settings, "SimpleEdgeDetectorOptions_BeforeCenter")]
        public uint BeforeCenterCount { get; set; }

        /// <summary>
        /// Gets/sets the center of the edge detection process.
        /// </summary>
        [TypeConverter(typeof(StructExpandableObjectConverter))]
        [LocalizedDisplayName(ResourceType.Settings, "SimpleEdgeDetectorOptions_CenterDn")]
        [LocalizedDescription(ResourceType.Settings, "SimpleEdgeDetectorOptions_Center")]
        public PointF Center { get; set; }

        /// <summary>
        /// Gets/sets the direction of the edge detection process.
        /// Only Horizontal and Vertical are valid for <see cref="Direction"/> and will cause <see cref="System.ArgumentOutOfRangeException"/> otherwise.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "SimpleEdgeDetectorOptions_DirectionDn")]
        [LocalizedDescription(ResourceType.Settings, "SimpleEdgeDetectorOptions_Direction")]
        public LocalizedOrientation Direction { get; set; }

        /// <summary>
        /// Gets/sets the maximum distance from the center in which the search is conducted. valid range: 0..NumericExtensions.Infinity
        /// Note: 0 means set to boundary!
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "SimpleEdgeDetectorOptions_MaxDistanceDn")]
        [LocalizedDescription(ResourceType.Settings, "SimpleEdgeDetectorOptions_MaxDistance")]
        public uint MaxDistanceFromCenter { get; set; }

        /// <summary>
        /// Returns a Simple edge detector with options from this instance.
        /// </summary>
        public SimpleEdgeDetectorOptions GetBaseOptions()
        {
            // Center is converted back from PointF to the Point2 type used by the base options.
            var result = new SimpleEdgeDetectorOptions
            {
                AfterCenterCount = AfterCenterCount,
                BeforeCenterCount = BeforeCenterCount,
                Center = new Point2<float>(Center.X, Center.Y),
                Direction = (PatternFinding.Orientation)Direction,
                MaxDistanceFromCenter = MaxDistanceFromCenter
            };

            return result;
        }

        private void SetFromBaseOptions(SimpleEdgeDetectorOptions options)
        {
            AfterCenterCount = options.AfterCenterCount;
            BeforeCenterCount = options.BeforeCenterCount;
            Center = new PointF(options.Center.X, options.Center.Y);
            Direction = (LocalizedOrientation)options.Direction;
            MaxDistanceFromCenter = options.MaxDistanceFromCenter;
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // The point must be filled before writing, since Center itself is not serialized.
            _serializationCenter.X = Center.X;
            _serializationCenter.Y = Center.Y;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Center = new PointF(_serializationCenter.X, _serializationCenter.Y);
            // An obsolete stored direction is replaced by Vertical, so loaded options only carry a
            // current value.
            if (Direction.IsEnumObsolete())
                Direction = LocalizedOrientation.Vertical;
        }

        /// <summary>
        /// The struct carries its own contract namespace so its stored shape stays the same as its
        /// counterpart under that namespace.
        /// </summary>
        [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/SharedCvTypes")]
        private struct SerializationPoint
        {
            [DataMember]
            public float X;
            [DataMember]
            public float Y;
        }
    }
}
