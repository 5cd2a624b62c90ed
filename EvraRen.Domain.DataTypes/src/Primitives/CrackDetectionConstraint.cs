/*
 * Keeps two ordered lists of polygons, one included and one excluded, and serializes them under
 * those names. ToClippedPolygons hands both lists to the correlation library's ClippedPolygons.
 * The constraint supports no graph values in 2D or 3D, and Move leaves its polygons as they are,
 * so its shape changes only through the list members.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Session;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract(Name = "CrackDetectionConstraint")]
    public sealed class CrackDetectionConstraint : ReferencePrimitiveBase, IAggregatedPolygons
    {
        #region Fields

        /// <summary>
        /// Both lists are created in the constructor and never replaced; only their contents
        /// change, and their order is passed on unchanged.
        /// </summary>
        [DataMember(Name = "IncludedPolygons")]
        private readonly List<PolygonComponent> _includedPolygons;

        [DataMember(Name = "ExcludedPolygons")]
        private readonly List<PolygonComponent> _excludedPolygons;

        #endregion
        #region Constructor

        internal CrackDetectionConstraint()
        {
            _includedPolygons = new List<PolygonComponent>();
            _excludedPolygons = new List<PolygonComponent>();
        }

        #endregion
        #region Properties

        public override PrimitiveType Type
        {
            get { return PrimitiveType.CrackDetectionConstraint; }
        }

        #endregion
        #region Methods

        /// <summary>
        /// The body is empty, so moving the constraint does not shift any polygon.
        /// </summary>
        internal override void Move(DoublePoint location0, DoublePoint locationX = default(DoublePoint), DoublePoint locationY = default(DoublePoint), DoublePoint locationXY = default(DoublePoint))
        {            
        }

        /// <summary>
        /// Empty arrays: this primitive offers no graph data in either 2D or 3D.
        /// </summary>
        protected override GraphDataValueType[] SupportedGraphDataValueTypes2DInternal { get { return new GraphDataValueType[0]; } }
        public override GraphDataValueType[] SupportedGraphDataValueTypes3D { get { return new GraphDataValueType[0]; } }

        #endregion
        #region Constraints

        public IReadOnlyList<PolygonComponent> IncludedPolygons
        {
            get { return _includedPolygons; }
        }
        /// <summary>
        /// There is no check for null or duplicates, so the same polygon may be added twice.
        /// </summary>
        public void AddIncludedPolygon(PolygonComponent includedPolygon)
        {
            _includedPolygons.Add(includedPolygon);
        }
        /// <summary>
        /// The index follows IncludedPolygons; an index outside 0..Count-1 makes List throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveIncludedPolygonAt(int index)
        {
            _includedPolygons.RemoveAt(index);
        }

        /// <summary>
        /// Unlike IncludedPolygons, this returns the list itself, so callers add and remove
        /// excluded polygons on it directly.
        /// </summary>
        public List<PolygonComponent> ExcludedPolygons
        {
            get { return _excludedPolygons; }
        }

        public ClippedPolygons ToClippedPolygons()
        {
            // Each polygon's vertices become one Point array in list order, so polygon i of the
            // result matches polygon i of its list.
            Point[][] includedPolygons = _includedPolygons.Select(item => item.Vertices.ToArrayOfPoint()).ToArray();
            Point[][] excludedPolygons = _excludedPolygons.Select(item => item.Vertices.ToArrayOfPoint()).ToArray();
            return new ClippedPolygons(includedPolygons, excludedPolygons);
        }
        #endregion
    }
}
