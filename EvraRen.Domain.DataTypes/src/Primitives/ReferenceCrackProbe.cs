/*
 * Defines a crack probe on the reference image as an axis line plus settings for the analysed
 * area. These are its width across the axis, a PreventShortening flag and a distance used for
 * angle measurement. Move replaces the axis, the probe offers length and angle-change graph values
 * in 2D and none in 3D, and ILine exposes the axis unchanged.
 */
using System;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Session;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract (Name="CrackProbe")]
    public sealed class ReferenceCrackProbe : ReferencePrimitiveBase, ILine, IValidity
    {
        public ReferenceCrackProbe(DoublePoint startPos, DoublePoint endPos)
        {
            // The width is set through the property, so the clamp applies; 201 lies inside
            // 21..4000 and is kept.
            Axis = new DoubleLine(startPos, endPos);
            AnalyzedAreaWidth = 201;
            // The angle distance is written straight to the field and has no range check anywhere
            // in this class.
            _angleMeasurementDistance = 10;
        }

        public override PrimitiveType Type {get { return PrimitiveType.CrackProbe; }}

        /// <summary>
        /// location0 becomes the axis start and locationX the axis end; locationY and locationXY
        /// are ignored.
        /// </summary>
        internal override void Move(DoublePoint location0, DoublePoint locationX = default(DoublePoint),
            DoublePoint locationY = default(DoublePoint), DoublePoint locationXY = default(DoublePoint))
        {
            Axis = new DoubleLine(location0, locationX);
        }

        protected override GraphDataValueType[] SupportedGraphDataValueTypes2DInternal
        {
            get 
            {
                return new[]
                {
                    GraphDataValueType.LengthEuclidean,
                    GraphDataValueType.AngleChangeDegrees,
                    GraphDataValueType.AngleChangeRadians,
                };
            }
        }
        /// <summary>
        /// No 3D graph values are offered for this probe.
        /// </summary>
        public override GraphDataValueType[] SupportedGraphDataValueTypes3D { get { return new GraphDataValueType[0]; } }
        [DataMember(EmitDefaultValue = false) ]
        public DoubleLine Axis { get; private set; }
        [DataMember(EmitDefaultValue = false, Name = "AnalyzedAreaWidth")]
        private int _analyzedAreaWidth;
        /// <summary>
        /// Width of analyzed area in pixels measured orthogonally to axis of crack probe. Should not be smaller than 21 px (when smaller than 21 px widget displayed in it is no longer usable). 
        /// </summary>
        public int AnalyzedAreaWidth
        {
            get { return _analyzedAreaWidth; }
            // Clamped to 21..4000: 10 becomes 21, 5000 becomes 4000, and 300 stays 300.
            set { _analyzedAreaWidth = Math.Max(Math.Min(value, 4000), 21); }
        }
        [DataMember(EmitDefaultValue = false, Name = "PreventShortening")]
        private bool _preventShortening;
        public bool PreventShortening
        {
            get { return _preventShortening; }
            set            
            {
                _preventShortening = value;
            }
        }

        [DataMember(EmitDefaultValue = false, Name = "AngleMeasurementDistance")]
        private double _angleMeasurementDistance;
        public double AngleMeasurementDistance 
        { 
            get { return _angleMeasurementDistance; } 
            // Any value is stored as given.
            set { _angleMeasurementDistance = value; }
        }

        DoubleLine ILine.Line
        {
            get { return Axis; }
        }
    }
}
