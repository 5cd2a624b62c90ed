/*
 * Models a polygonal area made of included and excluded polygons, a grid of points with triangles
 * and sector lengths, selected grid points and paths, and range tables for graph data. Almost
 * every property reads and writes the fields of CommonSource, so a decorating instance shares that
 * state with the primitive it decorates. The included-polygon list is the exception: each
 * decorator holds its own copy and keeps it in step through private add and remove events raised
 * by the source. Grid densities are kept either as one shared value or as one value per included
 * polygon. Serialization callbacks store grid points only when the user defined them, and on load
 * they fill missing fields and convert legacy fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using SharedCvTypes;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract(Name = "PolygonalArea")]
    public abstract class ReferencePolygonalArea : DecorableReferencePrimitive<ReferencePolygonalArea>, IAggregatedPolygonsWithGrid, IAggregatedPolygons, IGridInfo, IVectorInfo, ICsvAreaHeaderExportable, IGraphDataSelectorTypes
    {
        #region Public Constructors

        /// <summary>
        /// Builds an undecorated area with empty polygon lists, an empty grid and empty selections.
        /// The average selector is the default. The grid-density list comes from its field
        /// initializer, which holds DefaultGridDensity.
        /// </summary>
        protected ReferencePolygonalArea(DataRangeType defaultRangeType)
        {
            _includedPolygons = new List<PolygonComponent>();
            _excludedPolygons = new List<PolygonComponent>();
            _gridPoints = new DoublePoint[0];
            _triangles = new Vec3I[0];
            _selectedGridPointIds = new SortedSet<int>();
            _selectedRangeTypes = new TableOfRangeTypes(defaultRangeType);
            _globalRanges = new TableOfRanges();
            _customRanges = new TableOfRanges();
            GraphDataSelectorTypes = GraphDataSelectorType.Average;
        }

        /// <summary>
        /// Takes a snapshot copy of the decorated primitive's own included polygons, then
        /// subscribes to its events, so later adds and removes are mirrored. The other fields stay
        /// unset because the properties read them from CommonSource.
        /// </summary>
        protected ReferencePolygonalArea(ReferencePolygonalArea primitiveToDecorate)
            : base(primitiveToDecorate)
        {
            // Each polygon is copied, so the decorator's list never shares PolygonComponent
            // instances with the source's list.
            _includedPolygons = primitiveToDecorate.IncludedPolygons.Select(item => new PolygonComponent(item)).ToList();
            RegisterEventsIfNecessary();
        }

        #endregion

        #region Public Properties

        public int NumberOfGridPoints
        {
            get { return CommonSource.GridPoints.Length; }
        }

        public GraphDataSelectorType GraphDataSelectorTypes
        {
            get { return CommonSource._selectedSelectorTypes; }
            set { CommonSource._selectedSelectorTypes = value; }
        }

        #endregion

        #region Public Methods

        public IReadOnlyList<PolygonComponent> IncludedPolygons
        {
            get { return _includedPolygons; }
        }

        /// <summary>
        /// Adds to the source's list and raises the event so every decorator appends its own copy.
        /// When sectors are independent, the density list grows with the polygon list by repeating
        /// its last entry; for example, [20, 30] becomes [20, 30, 30].
        /// </summary>
        public void AddIncludedPolygon(PolygonComponent includedPolygon)
        {
            CommonSource._includedPolygons.Add(includedPolygon);

            if (CommonSource._sectorsIndependent)
            {
                // This checks the raw field rather than SectorsIndependent, so the density list
                // also stays one per polygon while UserDefinedGridPoints is set.
                CommonSource._gridDensities.Add(CommonSource._gridDensities.Last());
            }

            CommonSource.IncludedPolygonAdded.SafeInvoke(CommonSource, new IncludedPolygonAddedEventArgs(includedPolygon));
        }

        /// <summary>
        /// This mirrors AddIncludedPolygon. The density at the same index is dropped, so densities
        /// stay aligned with polygons, and decorators remove the same index from their copies.
        /// </summary>
        public void RemoveIncludedPolygonAt(int index)
        {
            CommonSource._includedPolygons.RemoveAt(index);

            if (CommonSource._sectorsIndependent)
            {
                CommonSource._gridDensities.RemoveAt(index);
            }

            CommonSource.IncludedPolygonRemovedAt.SafeInvoke(CommonSource, new IncludedPolygonRemovedAtEventArgs(index));
        }

        public List<PolygonComponent> ExcludedPolygons
        {
            get { return CommonSource._excludedPolygons; }
        }

        public DoublePoint[] GridPoints
        {
            get { return CommonSource._gridPoints; }
        }

        [DataMember(EmitDefaultValue = false)]
        public bool UserDefinedGridPoints { get; set; }

        /// <summary>
        /// Only an undecorated instance may replace the grid. Sector lengths are not checked and
        /// may be null.
        /// </summary>
        public void SetGridPoints(DoublePoint[] gridPoints, int[] sectorLengths, Vec3I[] triangles)
        {
            LegacyContract.Requires<ArgumentNullException>(gridPoints != null, "gridPoints");
            LegacyContract.Requires<ArgumentNullException>(triangles != null, "triangles");
            LegacyContract.Requires<InvalidOperationException>(!IsDecorator);

            // For example, going from a 100-point grid to an 80-point grid clears the selection,
            // while a new 100-point grid keeps the selected ids as they are.
            if (_gridPoints == null || gridPoints == null || _gridPoints.Length != gridPoints.Length)
            {
                // Either there was no grid before, there is no grid now, or there is a change in the number
                // of grid points. Some grid points were removed maybe because the grid shrunk and we need to
                // clear indices of all removed points anyway, so just clear all the indices.
                SelectedGridPointIds.Clear();
            }

            _triangles = triangles;
            _sectorLengths = sectorLengths;
            _gridPoints = gridPoints;
        }

        public int[] SectorLengths
        {
            get { return CommonSource._sectorLengths; }
        }

        public Vec3I[] Triangles
        {
            get { return CommonSource._triangles; }
        }

        public bool[] VectorVisibilityFlags
        {
            get { return CommonSource._vectorVisibilityFlags; }
            set { CommonSource._vectorVisibilityFlags = value; }
        }

        public bool HideGridPoints
        {
            get { return CommonSource._hideGridPoints; }
            set { CommonSource._hideGridPoints = value; }
        }

        public bool EditMesh
        {
            get { return CommonSource._editMesh; }
            set { CommonSource._editMesh = value; }
        }

        /// <summary>
        /// The stored flag and the density layout change only through the setter. A user-defined
        /// grid makes the getter report shared mode without touching the stored list.
        /// </summary>
        public bool SectorsIndependent
        {
            // Sectors should never be independent if the grid points have been defined by the user
            get { return CommonSource._sectorsIndependent && !UserDefinedGridPoints; }
            set {
                // If nothing changes, the density list is left alone, so per-sector values are not
                // reset.
                if (CommonSource._sectorsIndependent == value)
                {
                    return;
                }

                CommonSource._sectorsIndependent = value;

                if (value)
                {
                    // Switching to independent copies the shared density to each included polygon;
                    // for example, [25] with three polygons becomes [25, 25, 25].
                    CommonSource._gridDensities = Enumerable.Repeat(CommonSource._gridDensities[0], _includedPolygons.Count).ToList();
                }
                else
                {
                    // Switching back keeps only the first sector's density; for example, [20, 25,
                    // 30] becomes [20].
                    CommonSource._gridDensities = CommonSource._gridDensities.Take(1).ToList();
                }
            }
        }

        /// <summary>
        /// In shared mode sectorIndex is ignored and the first entry is returned.
        /// </summary>
        public int GetGridDensity(int sectorIndex)
        {
            if (!SectorsIndependent)
            {
                return CommonSource._gridDensities[0];
            }

            return CommonSource._gridDensities[sectorIndex];
        }

        /// <summary>
        /// Rejects zero and negative densities. In shared mode the index is ignored and the single
        /// shared entry is overwritten.
        /// </summary>
        public void SetGridDensity(int sectorIndex, int value)
        {
            if (value <= 0)
            {
                throw new ArgumentOutOfRangeException("value");
            }

            if (SectorsIndependent)
            {
                CommonSource._gridDensities[sectorIndex] = value;
            }
            else
            {
                CommonSource._gridDensities[0] = value;
            }
        }

        /// <summary>
        /// Builds the column headers as three coordinate columns followed by one column per value
        /// type in GlobalRanges. Each of those headers joins the type's description and its
        /// quantity description with a space.
        /// </summary>
        public IEnumerable<string> ExtractCsvHeaders()
        {
            var result = new List<string> { "X [mm]", "Y [mm]", "Z [mm]" };
            foreach (var valueType in GlobalRanges.GetValueTypes())
            {
                result.Add(valueType.GetDescription() + " " + valueType.GetValueQuantityDescription());
            }

            return result;
        }

        public SortedSet<int> SelectedGridPointIds
        {
            get
            {
                return CommonSource._selectedGridPointIds;
            }
        }

        /// <summary>
        /// A null array is accepted and stored as is, but an array that contains a null entry is
        /// rejected before anything is stored.
        /// </summary>
        public ISelectedPath[] SelectedPaths
        {
            get
            {
                return CommonSource._selectedPaths;
            }
            set
            {
                if (value != null)
                {
                    if(value.Any(a => a == null))
                    {
                        throw new ArgumentException("Value can be null, but array items cannot.");
                    }
                }
                CommonSource._selectedPaths = value;
            }
        }

        public TableOfRangeTypes SelectedRangeTypes
        {
            get { return CommonSource._selectedRangeTypes; }
        }

        public TableOfRanges GlobalRanges
        {
            get { return CommonSource._globalRanges; }
        }

        public TableOfRanges CustomRanges
        {
            get { return CommonSource._customRanges; }
        }

        public GraphDataValueType DisplayedDataType
        {
            get { return CommonSource._displayedDataType; }
            set { CommonSource._displayedDataType = value; }
        }

        /// <summary>
        /// Returns an empty string while no data type is chosen; otherwise it returns the
        /// description followed by the quantity text.
        /// </summary>
        public string DisplayedDataDescription
        {
            get
            {
                if (DisplayedDataType == GraphDataValueType.Undefined)
                {
                    return string.Empty;
                }

                return DisplayedDataType.GetDescription() + " " + DisplayedDataType.GetValueQuantityDescription();
            }
        }

        public bool HideVectors
        {
            get { return CommonSource._hideVectors; }
            set { CommonSource._hideVectors = value; }
        }

        public bool FillHoles
        {
            get { return CommonSource._fillHoles; }
            set { CommonSource._fillHoles = value; }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Moving has no effect on a polygonal area; the override does nothing.
        /// </summary>
        internal override void Move(DoublePoint location0, DoublePoint locationX = new DoublePoint(), DoublePoint locationY = new DoublePoint(), DoublePoint locationXY = new DoublePoint())
        {
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Older streams stored a single density. On load it becomes the only entry when
        /// GridDensities is missing, and it is then reset to zero so that it is not written again.
        /// </summary>
        [DataMember(Name = "GridDensity", EmitDefaultValue = false)]
        private int _legacyGridDensity = 0;

        /// <summary>
        /// This is an index into SelectedValueTypes from older streams. On load it is turned into
        /// DisplayedDataType.
        /// </summary>
        [DataMember(Name = "SelectedDataId", EmitDefaultValue = false)]
        private int _legacySelectedDataId = 0;

        // Aggregated
        [DataMember(Name = "ExcludedPolygons", EmitDefaultValue = false)]
        private readonly List<PolygonComponent> _excludedPolygons;

        [DataMember(Name = "IncludedPolygons")]
        private readonly List<PolygonComponent> _includedPolygons;

        [DataMember(Name = "CustomRanges", EmitDefaultValue = false)]
        private TableOfRanges _customRanges;

        [DataMember(Name = "DisplayedDataType", EmitDefaultValue = false)]
        private GraphDataValueType _displayedDataType;

        [DataMember(Name = "EditMesh", EmitDefaultValue = false)]
        private bool _editMesh;

        [DataMember(Name = "FillHoles", EmitDefaultValue = false)]
        private bool _fillHoles;

        // Do not access directly, use the properties instead
        [DataMember(Name = "GlobalRanges", EmitDefaultValue = false)]
        private TableOfRanges _globalRanges;

        /// <summary>
        /// This only carries grid points through serialization. It is filled just before writing
        /// when the grid is user-defined and cleared afterwards. A generated grid is therefore
        /// never stored and is expected to be rebuilt.
        /// </summary>
        [DataMember(Name = "GridPoints", EmitDefaultValue = false)]
        private DoublePoint[] _gridPointsTmp;

        [DataMember(Name = "HideGridPoints", EmitDefaultValue = false)]
        private bool _hideGridPoints;

        [DataMember(Name = "HideVectors", EmitDefaultValue = false)]
        private bool _hideVectors;

        /// <summary>
        /// This holds a single entry in shared mode and one entry per included polygon in
        /// independent mode.
        /// </summary>
        [DataMember(Name = "GridDensities")]
        private List<int> _gridDensities = new List<int> { DefaultGridDensity };

        [DataMember(Name = "SectorLengths", EmitDefaultValue = false)]
        private int[] _sectorLengths;

        [DataMember(Name = "SectorsIndependent", EmitDefaultValue = false)]
        private bool _sectorsIndependent;

        [DataMember(Name = "SelectedGridPointIds", EmitDefaultValue = false)]
        private SortedSet<int> _selectedGridPointIds;

        [DataMember(Name = "SelectedPaths", EmitDefaultValue = false)]
        private ISelectedPath[] _selectedPaths;

        [DataMember(Name = "SelectedRangeTypes", EmitDefaultValue = false)]
        private TableOfRangeTypes _selectedRangeTypes;

        [DataMember(Name = "SelectedSelectorTypes", EmitDefaultValue = false)]
        private GraphDataSelectorType _selectedSelectorTypes;

        /// <summary>
        /// These event args pass the added polygon to decorators, which copy it instead of sharing
        /// it.
        /// </summary>
        private class IncludedPolygonAddedEventArgs : EventArgs
        {
            public IncludedPolygonAddedEventArgs(PolygonComponent polygon)
            {
                Polygon = polygon;
            }

            public PolygonComponent Polygon { get; private set; }
        }

        private class IncludedPolygonRemovedAtEventArgs : EventArgs
        {
            public IncludedPolygonRemovedAtEventArgs(int index)
            {
                Index = index;
            }

            public int Index { get; private set; }
        }

        private event EventHandler<IncludedPolygonAddedEventArgs> IncludedPolygonAdded;

        private event EventHandler<IncludedPolygonRemovedAtEventArgs> IncludedPolygonRemovedAt;

        /// <summary>
        /// The undecorated source needs no subscription. A decorator subscribes to the source's
        /// events so its polygon list follows each add and remove, in order and at the same
        /// indexes.
        /// </summary>
        private void RegisterEventsIfNecessary() {
            if(ReferenceEquals(CommonSource, this)) {
                return;
            }

            var sourcePolygon = CommonSource;
            sourcePolygon.IncludedPolygonAdded += (sender, args) => {
                _includedPolygons.Add(new PolygonComponent(args.Polygon));
            };
            sourcePolygon.IncludedPolygonRemovedAt += (sender, args) =>
            {
                _includedPolygons.RemoveAt(args.Index);
            };
        }

        [OnSerializing]
        void OnValuesSerializing(StreamingContext context)
        {
            if(UserDefinedGridPoints)
            {
                _gridPointsTmp = _gridPoints;
            }
        }

        [OnSerialized]
        void OnValuesSerialized(StreamingContext context)
        {
            ClearSerializationFields();
        }

        [OnDeserialized]
        void OnValuesDeserialized(StreamingContext context)
        {
            // Decorators skip this step because they read these fields through CommonSource; only
            // the undecorated instance needs defaults.
            if(!IsDecorator) 
            {
                // A missing GridDensities entry falls back to the legacy single density.
                _gridDensities = _gridDensities ?? new List<int> { _legacyGridDensity };
                _legacyGridDensity = 0;

                // The legacy index is applied only when no displayed type was stored and the index
                // is in range. Otherwise it is left as it is.
                if (_displayedDataType == GraphDataValueType.Undefined && _legacySelectedDataId < SelectedValueTypes.Count)
                {
                    _displayedDataType = SelectedValueTypes.ElementAt(_legacySelectedDataId);
                    _legacySelectedDataId = 0;
                }

                // Triangles are not serialized, so they always start empty after loading. Grid
                // points start empty unless user-defined points were stored.
                _gridPoints = _gridPointsTmp ?? new DoublePoint[0];
                _triangles = new Vec3I[0];
                _selectedGridPointIds = _selectedGridPointIds ?? new SortedSet<int>();
                _selectedRangeTypes = _selectedRangeTypes ?? new TableOfRangeTypes(DefaultRangeType);
                _globalRanges = _globalRanges ?? new TableOfRanges();
                _customRanges = _customRanges ?? new TableOfRanges();
            }

            ClearSerializationFields();
            // This is run on load because decorators built by deserialization skip the decorating
            // constructor and would otherwise never subscribe to the source's polygon events.
            RegisterEventsIfNecessary();
        }

        private void ClearSerializationFields()
        {
            _gridPointsTmp = null;
        }

        #endregion

        private DoublePoint[] _gridPoints;

        /// <summary>
        /// This is the density used for the initial shared entry before any value is set.
        /// </summary>
        public static readonly int DefaultGridDensity = 20;

        /// <summary>
        /// Subclasses supply this so that deserialization can rebuild SelectedRangeTypes when the
        /// stream holds none.
        /// </summary>
        protected abstract DataRangeType DefaultRangeType { get; }

        private Vec3I[] _triangles;
        private bool[] _vectorVisibilityFlags;
    }
}
