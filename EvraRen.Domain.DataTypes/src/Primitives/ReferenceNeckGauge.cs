using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.TesterSide.Scanning;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Primitives
{
    /// <summary>
    /// Represents the reference neck gauge.
    /// </summary>
    [DataContract(Name = "NeckGauge")]
    public sealed class ReferenceNeckGauge : ReferencePrimitiveBase, IDividedRectangle, IFixableLine, ILine, IValidity,
        IReferenceMultiWidthLines, IMultiWidthLines, IStressableLine, IGraphDataSelectorTypes
    {
        /// <summary>
        /// Set by both the constructor and the deserialization callback, since deserialization
        /// skips the constructor.
        /// </summary>
        bool isInstatiated;

        #region Construction
        /// <summary>
        /// Creates neckgauge from start and end positions and given size.
        /// </summary>
        /// <param name="startPos">Start position of neckgauge line.</param>
        /// <param name="endPos">End position of neckgauge line.</param>
        /// <param name="size">Size of the neckgauge.</param>
        internal ReferenceNeckGauge(DoublePoint startPos, DoublePoint endPos, double size)
        {
            Line = new DoubleLine(startPos, endPos);
            // Square of side size, centred on the midpoint of the line with no rotation; for
            // example, (0,0)–(10,0) with size 4 gives a 4×4 square centred at (5,0).
            Rectangle = new DoubleRectangle((startPos + endPos) * 0.5, size, size, 0);

            WidthLines = new DoubleLine[0];
            WidthFixedFlags = new bool[0];
            WidthLinesValidities = new bool[0];
            // -1 means no width line is selected; the arrays start empty.
            SelectedWidthLineId = -1;

            isInstatiated = true;

            // An area of 1 is the starting value until the user sets the real cross-section.
            CrossSectionArea = 1;
        }
        #endregion

        /// <summary>
        /// Tests if was creation valid and for messed values after serialization and deserialization.
        /// </summary>
        [OnDeserialized()]
        void OnValuesDeserialized(StreamingContext context)
        {
            // Missing width lines or validities make the saved object unusable, so loading fails
            // instead of filling in defaults. WidthFixedFlags was optional and gets an empty
            // default.
            if (WidthLines == null) throw new SerializationException("WidthLines are missing.");
            if (WidthLinesValidities == null) throw new SerializationException("WidthLinesValidities are missing.");

            if (WidthFixedFlags == null) WidthFixedFlags = new bool[0];

            // A selected index past the end of the loaded width lines falls back to -1, meaning
            // nothing is selected.
            if (SelectedWidthLineId >= WidthLines.Length)
                SelectedWidthLineId = -1;

            // Any invalid width line rejects the whole object as an outdated format.
            if (WidthLines.Any(wl => !wl.IsValid)) //Check if was deserialized object from older version. Message if true.
                throw new SerializationException("old format no longer supported.");


            isInstatiated = true;
        }

        void ObjectInvariant()
        {
        }
        
            #region Geometry
            /// <summary>
            /// Allows the user to adjust width line values manually (individuals values are unconstrained)
            /// </summary>
            [DataMember]
        public bool[] WidthFixedFlags { get; internal set; }

        /// <summary>
        /// If set, user is able to adjust width line values manually (ex. for asymmetric sheets - separately for both curves). 
        /// </summary> 
        [DataMember(EmitDefaultValue = false)]
        public bool AreWidthLinesIndependent { get; internal set; }

        /// <summary>
        /// If set, user is able to enforce width line values to uniform widths
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool IsWidthEqualized { get; internal set; }

        /// <summary>
        /// if the width line(s) are "joined/asymmetric" we can enforce the width line value(s)
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double? EnforcedWidth { get; internal set; }

        /// <summary>
        /// Cross-section area of the sample in the neckgauge's width/diameter region used for true stress calculation.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public double CrossSectionArea { get; set; }
        #endregion

        #region Graph data selection support
        /// <summary>
        /// Identifies individual line/width line/point types of graph data of the specific reference neck gauge,
        /// allowing the user to select the type under investigation in the reference e.g. "start point" vs. "end point".
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public GraphDataSelectorType GraphDataSelectorTypes { get; set; }
        #endregion Graph data selection support

        #region Point tracking

        /// <summary>
        /// Gets the type of the deformed primitive.
        /// </summary>
        /// <value>The type of the deformed primitive.</value>
        public override PrimitiveType Type => PrimitiveType.NeckGauge;

        /// <summary>
        /// Moves the primitive to the given location.
        /// </summary>
        /// <param name="location0"></param>
        /// <param name="locationX"></param>
        /// <param name="locationY"></param>
        /// <param name="locationXY"></param>
        internal override void Move(DoublePoint location0, DoublePoint locationX = default(DoublePoint), DoublePoint locationY = default(DoublePoint),
            DoublePoint locationXY = default(DoublePoint))
        {
            // Only location0 and locationX are used, as the new start and end points; the
            // Rectangle is not moved.
            Line = new DoubleLine(location0, locationX);
        }

        /// <summary>
        /// Returns a list of "output" value types that can be calculated for this primitive type from the pixel coordinates in 2D graph data space.
        /// </summary>
        protected override GraphDataValueType[] SupportedGraphDataValueTypes2DInternal =>
            GraphDataValueTypeExtensions.Lengths.Concat(GraphDataValueTypeExtensions.LengthChanges)
                .Concat(GraphDataValueTypeExtensions.Widths)
                .Concat(GraphDataValueTypeExtensions.WidthChanges)
                .Concat(new[]
                {
                    GraphDataValueType.PoissonRatio,
                    GraphDataValueType.PlasticStrainRatio,
                    GraphDataValueType.Stress,
                    GraphDataValueType.TrueStress,
                    GraphDataValueType.DistanceFromStartPoint,
                    GraphDataValueType.DistanceFromEndPoint
                }).OrderBy(item => item).ToArray();

        /// <summary>
        /// Returns a list of "output" value types that can be calculated for this primitive type from the pixel coordinates in 3D graph data space.
        /// </summary>
        public override GraphDataValueType[] SupportedGraphDataValueTypes3D => new GraphDataValueType[0];

        /// <summary>
        /// Fixed endpoints are left out. The anchor points follow the free endpoints, in array
        /// order, only when AnchorPoints is non-null.
        /// </summary>
        internal override void AppendCorrelablePoints(Queue<DoublePoint> queue)
        {
            if (!IsStartPointFixed) queue.Enqueue(Line.StartPoint);

            if (!IsEndPointFixed) queue.Enqueue(Line.EndPoint);

            if (AnchorPointsEnabled) AnchorPoints.ForEach(queue.Enqueue);
        }

        /// <summary>
        /// Line defining neckgauge.
        /// </summary>
        /// <seealso cref="DoubleLine" />
        [DataMember]
        public DoubleLine Line { get; internal set; }

        /// <summary>
        /// Rectangle defining neckgauge.
        /// </summary>
        /// <seealso cref="DoubleRectangle" />
        [DataMember]
        public DoubleRectangle Rectangle { get; internal set; }

        /// <summary>
        /// Gets or sets an value indicating whether neck gauge line has to be horizontal.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool LineIsHorizontal { get; internal set; }

        /// <summary>
        /// Gets or sets an value indicating whether start point is fixed.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool IsStartPointFixed { get; set; }

        /// <summary>
        /// Gets or sets an value indicating whether end point is fixed.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool IsEndPointFixed { get; set; }

        #endregion

        #region IReferenceMultiWidthLines Members

        /// <summary>
        /// Gets the array of width line proposals.
        /// </summary>
        [DataMember]
        public DoubleLine[] WidthLines { get; internal set; }

        /// <summary>
        /// Gets the index of the selected width line.
        /// </summary>
        [DefaultValue(-1)]
        [DataMember]
        public int SelectedWidthLineId { get; internal set; }

        #endregion IReferenceMultiWidthLines Members

        #region IMultiWidthLines Members

        /// <summary>
        /// Gets the array of anchor points.
        /// </summary>
        [DataMember]
        public DoublePoint[] AnchorPoints { get; internal set; }

        /// <summary>
        /// Indicates whether anchor points are set.
        /// </summary>
        public bool AnchorPointsEnabled => AnchorPoints != null;

        /// <summary>
        /// Gets the validities of the width lines.
        /// </summary>
        [DataMember]
        public bool[] WidthLinesValidities { get; internal set; }


        #endregion IMultiWidthLines Members
    }
}
