using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData.Modifiers;
using EvraRen.LicenseManager;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;


namespace EvraRen.Domain.DataTypes.TrackedData
{
    /// <summary>
    /// Class which holds information about all reference stuff (points, lines, areas that define parts
    /// of the model) as well as reference primitive modification functions.
    /// </summary>
    [DataContract]
    public sealed class ReferenceTrackedData : IReferenceTrackedData, IRenderableTrackedData, ITypeSafePropertyChanged<ReferenceTrackedDataPropertyName>
    {
        #region Data Members

        [DataMember(Name = "Primitives")]
        private List<ReferencePrimitiveBase> _primitives = new List<ReferencePrimitiveBase>();

        private bool _isProbePairingActive;
        private int _firstProbeIndexToPair = -1;
        private PrimitiveType _activePrimitiveType = PrimitiveType.None;
        private bool _enteringPrimitive;
        private bool _complexOperationInProgress;

        private INeckGaugeInitializer _neckGaugeInitializer;
        private IPatternQualityEvaluator _patternQualityEvaluator;
        private IPxToMmPointConverter _pointConverter;

        #endregion // Data Members

        #region Public Methods

        /// <summary>
        /// Initialization method needed due to the use of serialization.
        /// </summary>
        /// <param name="markerDetector">Marker detector used by the grouping modifier.</param>
        /// <param name="neckGaugeInitializer">Initialization object with settings for neck gauge primitives.</param>
        /// <param name="patternQualityEvaluator">Instance of evaluator for pattern quality (supporting whole marker templates).</param>
        /// <param name="pointConverter">Pixel to millimeter scale converter based on selected camera scale.</param>
        /// <exception cref="System.InvalidOperationException">
        /// Thrown when the object has already been initialized.
        /// </exception>
        public void Initialize(IMarkerDetector markerDetector, INeckGaugeInitializer neckGaugeInitializer, IPatternQualityEvaluator patternQualityEvaluator, IPxToMmPointConverter pointConverter)
        {
            // Initialization may happen only once. IsInitialized is set last, so if a modifier
            // constructor throws, the object stays uninitialized and Initialize can be called
            // again.
            if (IsInitialized)
            { throw new InvalidOperationException("Object has already been initialized."); }

            _neckGaugeInitializer = neckGaugeInitializer;
            _patternQualityEvaluator = patternQualityEvaluator;
            _pointConverter = pointConverter;

            DataTypeModifier = new DataTypeModifier(this);
            ChainProbeModifier = new ChainProbeModifier(this, pointConverter);
            PolylineProbeModifier = new PolylineProbeModifier(this, pointConverter);
            // The line probe modifier receives the chain and polyline modifiers, so those two must
            // be created before it.
            LineProbeModifier = new LineProbeModifier(this, pointConverter, ChainProbeModifier, PolylineProbeModifier);
            StrainGaugeModifier = new StrainGaugeModifier(this, pointConverter);
            NeckGaugeModifier = new NeckGaugeModifier(this, neckGaugeInitializer, pointConverter);
            PointGroupModifier = new PointGroupModifier(this);
            PolygonalAreaModifier = new PolygonalAreaModifier(this);
            ResultingGridModifier = new ResultingGridModifier(this);
            // The grouping modifier receives the polygonal area modifier, which must already exist
            // at this point.
            GroupingModifier = new GroupingModifier(this, markerDetector, pointConverter, PolygonalAreaModifier);
            ConversionModifier = new ConversionModifier(this, pointConverter);
            IsInitialized = true;
        }

        /// <summary>
        /// Called after deserialization, ensures internal integrity of data.
        /// </summary>
        /// <param name="context">Normally not used and is null.</param>
        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // DataContract deserialization does not run field initializers. Without this reset the
            // pairing index would come back as 0 instead of the "nothing selected" value -1,
            // because that field is not serialized. The list is null when the stream has no
            // "Primitives" member.
            _firstProbeIndexToPair = -1;
            if (_primitives == null)
            { _primitives = new List<ReferencePrimitiveBase>(); }
        }

        /// <summary>
        /// Tests if adding a primitive of given type would exceed license allowances or internal program limitations.
        /// </summary>
        /// <param name="type">Type of primitive that is being tested.</param>
        public bool WillAddingAPrimitiveExceedLicensingLimits(PrimitiveType type)
        {
            var maximumPrimitiveAmount = int.MaxValue;
            switch (type)
            {
                case PrimitiveType.PointProbe:
                    maximumPrimitiveAmount = RegistrationManager.Instance.MaxPointProbeCount;
                    break;
                case PrimitiveType.RigidPlaneProbe:
                    maximumPrimitiveAmount = RegistrationManager.Instance.MaxRigidPlaneProbeCount;
                    break;
                case PrimitiveType.LineProbe:
                    maximumPrimitiveAmount = RegistrationManager.Instance.MaxLineProbeCount;
                    break;
                case PrimitiveType.ChainProbe:
                    maximumPrimitiveAmount = RegistrationManager.Instance.MaxChainProbeCount;
                    break;
                case PrimitiveType.PolylineProbe:
                    maximumPrimitiveAmount = RegistrationManager.Instance.MaxPolylineProbeCount;
                    break;
                case PrimitiveType.ForceGauge:
                    maximumPrimitiveAmount = RegistrationManager.Instance.MaxForceGaugeCount;
                    break;
                case PrimitiveType.StrainGauge:
                    maximumPrimitiveAmount = RegistrationManager.Instance.MaxStrainGaugeCount;
                    break;
                case PrimitiveType.NeckGauge:
                    maximumPrimitiveAmount = RegistrationManager.Instance.MaxNeckGaugeCount;
                    break;
                case PrimitiveType.CrackProbe:
                    maximumPrimitiveAmount = RegistrationManager.Instance.MaxCrackProbeCount;
                    break;
            }

            // A type missing from the switch keeps int.MaxValue, so it never hits a limit. The
            // test is ">=" because it asks about the next add. For example, a limit of 3 with 3
            // existing items returns true, and a limit of 0 blocks that type entirely.
            return _primitives.Count(item => item.Type == type) >= maximumPrimitiveAmount;
        }

        public DoublePoint[] GetCorrelablePoints()
        {
            var points = new Queue<DoublePoint>();
            // Points are collected in primitive order, and each primitive appends its own points
            // in sequence.
            _primitives.ForEach(item => item.AppendCorrelablePoints(points));
            return points.ToArray();
        }

        public PerspectiveTransformMatrix?[] GetCorrelationEstimates()
        {
            var estimates = new Queue<PerspectiveTransformMatrix?>();
            // Only primitives implementing ICorrelationEstimated contribute. Their estimates can
            // be null entries.
            _primitives.OfType<ICorrelationEstimated>().ForEach(item => item.AppendCorrelationEstimates(estimates));
            return estimates.ToArray();
        }

        #endregion // Public Methods

        #region Public Events

        public event EventHandler<ReferenceTrackedDataChangedEventArgs> DataChanged;
        public event EventHandler LicensingLimitsExceeded;
        public event TypeSafePropertyChangedEventHandler<ReferenceTrackedDataPropertyName> PropertyChanged;

        #endregion // Public Events

        #region Public Properties

        public DataTypeModifier DataTypeModifier { get; private set; }

        public ChainProbeModifier ChainProbeModifier { get; private set; }

        public PolylineProbeModifier PolylineProbeModifier { get; private set; }

        public LineProbeModifier LineProbeModifier { get; private set; }

        public StrainGaugeModifier StrainGaugeModifier { get; private set; }

        public NeckGaugeModifier NeckGaugeModifier { get; private set; }

        public PointGroupModifier PointGroupModifier { get; private set; }

        public PolygonalAreaModifier PolygonalAreaModifier { get; private set; }

        public ResultingGridModifier ResultingGridModifier { get; private set; }

        public GroupingModifier GroupingModifier { get; private set; }

        public ConversionModifier ConversionModifier { get; private set; }

        /// <summary>
        /// All primitives assigned to the tracked data.
        /// </summary>
        public ReadOnlyCollection<ReferencePrimitiveBase> AllPrimitives
        { get { return _primitives.AsReadOnly(); } }

        /// <summary>
        /// True when object has been initialized.
        /// False otherwise.
        /// </summary>
        public bool IsInitialized { get; private set; }
        
        /// <summary>
        /// If there are no primitves, this is true, otherwise false.
        /// </summary>
        public bool IsEmpty { get { return _primitives.Count == 0; } }

        /// <summary>
        /// Tells if this data is secondary (if it is used just for information purposes in pairing).
        /// </summary>
        public bool IsSecondary { get; set; }

        /// <summary>
        /// Tells if the grid or the PIV field has results available for this reference data.
        /// </summary>
        public bool FullfieldResultsAvailable
        {
            get
            {
                var area = GetGridArea();
                var field = GetPivField();
                // Results count as available only when the grid or the PIV field exists and has at
                // least one grid point.
                return (area != null && area.GridPoints.Length > 0) || (field != null && field.GridPoints.Length > 0);
            }
        }

        /// <summary>
        /// Motion removal is on exactly when at least one rigid plane probe exists.
        /// </summary>
        public bool IsMotionRemovalActive
        { get { return _primitives.Any(item => item.Type == PrimitiveType.RigidPlaneProbe); } }
        
        public bool IsProbePairingActive
        {
            get { return _isProbePairingActive; }
            set
            {
                if (_isProbePairingActive == value)
                { return; }
                else
                {
                    _isProbePairingActive = value;
                    PropertyChanged.SafeInvoke(this, ReferenceTrackedDataPropertyName.ProbePairingActive);
                    // The pairing selection is cleared whenever pairing is toggled, so a
                    // half-finished pair never carries over.
                    FirstProbeIndexToPair = -1;

                    // If pairing is turned on, deactivate the active primitive type to make sure the user knows pairing
                    // will be performed.
                    if (value == true)
                    { ActivePrimitiveType = PrimitiveType.None; }
                }
            }
        }

        public bool IsHoleEntryActive { get; set; }

        public int FirstProbeIndexToPair
        {
            get { return _firstProbeIndexToPair; }
            set
            {
                if (_firstProbeIndexToPair == value)
                { return; }
                else
                {
                    _firstProbeIndexToPair = value;
                    PropertyChanged.SafeInvoke(this, ReferenceTrackedDataPropertyName.FirstProbeIndexToPair);
                }
            }
        }

        public PrimitiveType ActivePrimitiveType
        {
            get { return _activePrimitiveType; }
            set
            {
                if (_activePrimitiveType == value)
                { return; }
                else
                {
                    // Changing the type always aborts any primitive being entered, before
                    // listeners learn the new type.
                    EnteringPrimitive = false;
                    _activePrimitiveType = value;
                    PropertyChanged.SafeInvoke(this, ReferenceTrackedDataPropertyName.ActivePrimitiveType);

                    // If a primitive is activated, probe pairing will be turned off to make sure the user knows the
                    // activated type will be affected.
                    if (value != PrimitiveType.None)
                    { IsProbePairingActive = false; }
                }
            }
        }

        public bool EnteringPrimitive
        {
            get { return _enteringPrimitive; }
            set
            {
                if (_enteringPrimitive == value)
                { return; }
                else
                {
                    _enteringPrimitive = value;
                    PropertyChanged.SafeInvoke(this, ReferenceTrackedDataPropertyName.EnteringPrimitive);
                }
            }
        }

        public IPxToMmPointConverter PointConverter
        {
            get
            {
                // This throws until Initialize has been called with a converter.
                if (_pointConverter == null)
                { throw new InvalidOperationException("Point converter was not assigned!"); }
                return _pointConverter;
            }
        }

        #endregion // Public Properties

        #region Public Primitive Query Methods

        public IPoint[] GetRenderablePointProbes()
        { return GetPointProbes().Cast<IPoint>().ToArray(); }

        public IPoint[] GetRenderableRigidPlaneProbes()
        { return GetRigidPlaneProbes().Cast<IPoint>().ToArray(); }

        public IPoint[] GetRenderableCalibrationProbes()
        { return GetCalibrationProbes().Cast<IPoint>().ToArray(); }

        public ILine[] GetRenderableLineProbes()
        { return GetLineProbes().Cast<ILine>().ToArray(); }

        public ILine[] GetRenderableChainProbes()
        { return GetChainProbes().Cast<ILine>().ToArray(); }

        public ILine[] GetRenderablePolylineProbes()
        { return GetPolylineProbes().Cast<ILine>().ToArray(); }

        public ILine[] GetRenderableForceGauges()
        { return GetForceGauges().Cast<ILine>().ToArray(); }

        public IQuad[] GetRenderableStrainGauges()
        { return GetStrainGauges().Cast<IQuad>().ToArray(); }

        public ILine[] GetRenderableNeckGauges()
        { return GetNeckGauges().Cast<ILine>().ToArray(); }

        public IPolygon[] GetRenderableSurfaces()
        { return GetSurfaces().Cast<IPolygon>().ToArray(); }

        public IPointGroup[] GetRenderablePointGroups()
        { return GetPointGroups().Cast<IPointGroup>().ToArray(); }

        public ILine[] GetRenderableCrackProbes()
        { return GetCrackProbes().Cast<ILine>().ToArray(); }

        /// <summary>
        /// Get all point primitives.
        /// </summary>
        /// <returns>Array of ReferencePointProbe primitives.</returns>
        public ReferencePointProbe[] GetPointProbes()
        { return GetPrimitivesOfType<ReferencePointProbe>(); }

        /// <summary>
        /// Get all rigid plane primitives.
        /// </summary>
        /// <returns>Array of ReferenceRigidPlaneProbe primitives.</returns>
        public ReferenceRigidPlaneProbe[] GetRigidPlaneProbes()
        { return GetPrimitivesOfType<ReferenceRigidPlaneProbe>(); }

        /// <summary>
        /// Get all calibration probe primitives.
        /// </summary>
        /// <returns>Array of ReferenceCalibrationProbe primitives.</returns>
        public ReferenceCalibrationProbe[] GetCalibrationProbes()
        { return GetPrimitivesOfType<ReferenceCalibrationProbe>(); }

        /// <summary>
        /// Get all linear primitives.
        /// </summary>
        /// <returns>Array of ReferenceLineProbe primitives.</returns>
        public ReferenceLineProbe[] GetLineProbes()
        { return GetPrimitivesOfType<ReferenceLineProbe>(); }

        /// <summary>
        /// Get all chain primitives.
        /// </summary>
        /// <returns>Array of ReferenceChainProbe primitives.</returns>
        public ReferenceChainProbe[] GetChainProbes()
        { return GetPrimitivesOfType<ReferenceChainProbe>(); }

        /// <summary>
        /// Get all polyline primitives.
        /// </summary>
        /// <returns>Array of ReferencePolylineProbe primitives.</returns>
        public ReferencePolylineProbe[] GetPolylineProbes()
        { return GetPrimitivesOfType<ReferencePolylineProbe>(); }

        /// <summary>
        /// Get all force gauge primitives.
        /// </summary>
        /// <returns>Array of ReferenceForceGauge primitives.</returns>
        public ReferenceForceGauge[] GetForceGauges()
        { return GetPrimitivesOfType<ReferenceForceGauge>(); }

        /// <summary>
        /// Get all strain gauge primitives.
        /// </summary>
        /// <returns>Array of ReferenceStrainGauge primitives.</returns>
        public ReferenceStrainGauge[] GetStrainGauges()
        { return GetPrimitivesOfType<ReferenceStrainGauge>(); }

        /// <summary>
        /// Get all neck gauge primitives.
        /// </summary>
        /// <returns>Array of ReferenceNeckGauge primitives.</returns>
        public ReferenceNeckGauge[] GetNeckGauges()
        { return GetPrimitivesOfType<ReferenceNeckGauge>(); }

        /// <summary>
        /// Get all polygonal primitives.
        /// </summary>
        /// <returns>Array of ReferenceSurface primitives.</returns>
        public ReferenceSurface[] GetSurfaces()
        { return GetPrimitivesOfType<ReferenceSurface>(); }

        /// <summary>
        /// Get fullfield grid.
        /// </summary>
        /// <returns>ReferenceGridArea primitive, null if it was never created.</returns>
        public ReferenceGridArea GetGridArea()
        { return GetPrimitivesOfType<ReferenceGridArea>().FirstOrDefault(); }

        /// <summary>
        /// Get fullfield PIV field.
        /// </summary>
        /// <returns>ReferencePivField primitive, null if it was never created.</returns>
        public ReferencePivField GetPivField()
        { return GetPrimitivesOfType<ReferencePivField>().FirstOrDefault(); }

        /// <summary>
        /// Get all point group primitives.
        /// </summary>
        /// <returns>Array of point group primitives.</returns>
        public ReferencePointGroup[] GetPointGroups()
        { return GetPrimitivesOfType<ReferencePointGroup>(); }

        /// <summary>
        /// Get all crack probe primitives.
        /// </summary>
        /// <returns>Array of crack probe primitives.</returns>
        public ReferenceCrackProbe[] GetCrackProbes()
        { return GetPrimitivesOfType<ReferenceCrackProbe>(); }

        /// <summary>
        /// Get the crack detection constraint primitive.
        /// </summary>
        /// <returns>Crack detection constraint primitive, null if it was never created.</returns>
        public CrackDetectionConstraint GetCrackDetectionConstraint()
        { return GetPrimitivesOfType<CrackDetectionConstraint>().FirstOrDefault(); }

        /// <summary>
        /// Gets all primitives of given type.
        /// </summary>
        /// <typeparam name="T">Primitive type that is to be fetched from this tracked set.</typeparam>
        /// <returns>Array of primitives of desired type.</returns>
        public T[] GetPrimitivesOfType<T>()
        { return _primitives.OfType<T>().ToArray(); }

        #endregion // Public Primitive Query Methods

        #region Public Mapping Methods

        /// <summary>
        /// Refreshes coordinate mapping for all probes (that need it).
        /// </summary>
        public void RefreshCoordinateMapping()
        {
            // Chain dividers are always repositioned. Polyline dividers are repositioned only when
            // the probe is not in free edit, so hand-placed dividers stay where they are.
            GetChainProbes().ForEach(item => ChainProbeModifier.RepositionDividers(item, null));
            GetPolylineProbes().Where(item => !item.FreeEdit).ForEach(item => PolylineProbeModifier.RepositionDividers(item, null));
            // The index passed to Refresh is the gauge's position among strain gauges, not among
            // all primitives.
            GetStrainGauges().ForEach((item, i) => StrainGaugeModifier.Refresh(i));
            // Only width-equalized neck gauges are rebuilt. Passing false and 0 keeps their
            // existing cross-section layout.
            GetNeckGauges().Where(item => item.IsWidthEqualized).ForEach(item => NeckGaugeModifier.Reinit(item, false, 0));
        }

        #endregion // Public Mapping Methods

        #region Public Other Query Methods

        public void SetComplexOperationInProgress(bool value)
        {
            if (_complexOperationInProgress == value)
            { return; }

            _complexOperationInProgress = value;
            // Only the transition to false raises an event, so listeners can do one refresh after
            // a batch. Setting the same value twice does nothing.
            if (!value) // Helper event raised when the complex operation is finished
            { RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.ComplexOperationFinished, PrimitiveType.None, -1, -1, null)); }
        }

        /// <summary>
        /// Gets the index of primitive from primitive name.
        /// </summary>
        /// <param name="type">Primitive type.</param>
        /// <param name="primitiveName">Primitve name.</param>
        /// <returns>Index of primitive with corresponding name within primitives of its type.
        /// -1 if primitive with such name within given type was not found.</returns>
        public int GetPrimitiveIndexFromName(PrimitiveType type, string primitiveName)
        {
            // The returned index counts only items of the given type, in insertion order, so it
            // matches the index used by FindPrimitiveByTypeIndex. Only the first item with a
            // matching name is found.
            List<ReferencePrimitiveBase> p = _primitives.Where(item => item.Type == type).ToList();
            ReferencePrimitiveBase primitive = p.FirstOrDefault(item => item.Name == primitiveName);
            if (primitive == null)
            { return -1; }

            return p.IndexOf(primitive);
        }

        public ReferencePrimitiveBase FindPrimitiveByTypeIndex(PrimitiveType type, int primitiveIndex)
        {
            var primitives = FindPrimitivesByType(type);
            // These types are singletons, so the index is ignored. FindPrimitivesByType always
            // returns a one-element array for them, which means Single() does not throw but can
            // return null when the item was never created.
            if (type == PrimitiveType.GridArea || type == PrimitiveType.PivField || type == PrimitiveType.CrackDetectionConstraint)
            { return primitives.Single(); }
            // A negative index means "the last one of this type". For a type with no items, the
            // result is null.
            if (primitiveIndex < 0)
            { return primitives.LastOrDefault(); }

            // An index past the end of the type's list throws. Indices count only primitives of
            // this type, in insertion order.
            return primitives[primitiveIndex];
        }

        public IReadOnlyList<ReferencePrimitiveBase> FindPrimitivesByType(PrimitiveType type)
        {
            switch (type)
            {
                case PrimitiveType.PointProbe:
                    return GetPointProbes();
                case PrimitiveType.RigidPlaneProbe:
                    return GetRigidPlaneProbes();
                case PrimitiveType.CalibrationProbe:
                    return GetCalibrationProbes();
                case PrimitiveType.LineProbe:
                    return GetLineProbes();
                case PrimitiveType.ChainProbe:
                    return GetChainProbes();
                case PrimitiveType.PolylineProbe:
                    return GetPolylineProbes();
                case PrimitiveType.ForceGauge:
                    return GetForceGauges();
                case PrimitiveType.StrainGauge:
                    return GetStrainGauges();
                case PrimitiveType.NeckGauge:
                    return GetNeckGauges();
                case PrimitiveType.Surface:
                    return GetSurfaces();
                case PrimitiveType.GridArea:
                    return new[] { GetGridArea() };
                case PrimitiveType.PivField:
                    return new[] { GetPivField() };
                case PrimitiveType.PointGroup:
                    return GetPointGroups();
                case PrimitiveType.CrackProbe:
                    return GetCrackProbes();
                case PrimitiveType.CrackDetectionConstraint:
                    return new[] { GetCrackDetectionConstraint() };
                default:
                    throw new InvalidOperationException("Invalid probe type.");
            }
        }

        #endregion // Public Other Query Methods

        #region Primitive Management Methods

        /// <summary>
        /// Adds a primitive to collection.
        /// </summary>
        /// <param name="primitive">The primitive to add.</param>
        /// <returns>True if primitive was added, false otherwise.</returns>
        public bool AddPrimitive(ReferencePrimitiveBase primitive)
        {
            // Types without a project-unique id allow only one instance. This is checked before
            // the license test, so a duplicate throws instead of raising LicensingLimitsExceeded.
            if (primitive.UniqueIdType == ProjectUniqueIdType.No && _primitives.Any(item => item.Type == primitive.Type))
            { throw new NotSupportedException("Having more than one primitive of certain types is not supported at the moment!"); }
            // When the limit is reached, the event is raised and false is returned. Nothing is
            // added or renamed in that case.
            if (WillAddingAPrimitiveExceedLicensingLimits(primitive.Type))
            {
                LicensingLimitsExceeded.SafeInvoke(this);
                return false;
            }

            // The primitive is added before its name is registered and before the modifiers
            // refresh, because the modifiers look it up in this collection (Refresh(-1) targets
            // the last one).
            _primitives.Add(primitive);

            // Secondary data is for display only, so its names are kept out of the shared
            // unique-name register. Otherwise they would force suffixes onto the primary data's
            // names.
            if (!IsSecondary)
            { RegisterPrimitiveName(primitive); }

            switch (primitive.Type)
            {
                case PrimitiveType.StrainGauge:
                    StrainGaugeModifier.Refresh(-1);
                    break;

                case PrimitiveType.NeckGauge:
                    // An empty WidthLines array marks a freshly created gauge. A gauge that
                    // already has width lines, for example one loaded from a project, keeps its
                    // own cross sections.
                    if (((ReferenceNeckGauge)primitive).WidthLines.Length == 0) // Initialize it with defaults if we are dealing with a newly created primitive.
                    { NeckGaugeModifier.Reinit((ReferenceNeckGauge)primitive, true, _neckGaugeInitializer.DefaultNumberOfCrossSections); }
                    break;
            }

            // The divider positions returned here travel in the Added event, so listeners receive
            // the refreshed dividers together with the new primitive.
            var refreshedDividers = LineProbeModifier.RepositionDividersIfNeeded(primitive.Type, -1, false, null);
            RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Added, primitive.Type, -1, -1, refreshedDividers));
            return true;
        }

        /// <summary>
        /// Removes a primitive from collection.
        /// </summary>
        /// <param name="type">The type of primitive to remove.</param>
        /// <param name="primitiveIndex">Index of primitive to remove.</param>
        public void RemovePrimitive(PrimitiveType type, int primitiveIndex)
        {
            // Both lookups use the same type, so "lastProbe" lets the code detect whether the item
            // being removed is the one currently being entered.
            var primitive = FindPrimitiveByTypeIndex(type, primitiveIndex);
            var lastProbe = FindPrimitiveByTypeIndex(type, -1);
            // Removing the newest item of the active type ends its entry. Otherwise the editor
            // would keep appending to a primitive that no longer exists.
            if (ActivePrimitiveType == type && primitive == lastProbe)
            { EnteringPrimitive = false; }
            // The lookup can return null, for example for a missing singleton or an empty type
            // with a negative index. In that case nothing is removed and no event is raised.
            if (_primitives.Contains(primitive))
            {
                if (!IsSecondary)
                { UnregisterPrimitiveName(primitive); }

                _primitives.Remove(primitive);
                // The event carries the index exactly as passed in, so it is -1 when the last item
                // was removed through a negative index.
                RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Removed, type, primitiveIndex, -1, null));
            }
        }

        /// <summary>
        /// Removes all primitives.
        /// </summary>
        public void RemoveEverything()
        {
            // Names are unregistered while the list still holds the primitives, because
            // UnregisterAllNames walks the list and would free nothing after Clear.
            EnteringPrimitive = false;
            UnregisterAllNames();
            _primitives.Clear();
            RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.RemovedEverything, PrimitiveType.None, -1, -1, null));
        }

        public void RenamePrimitive(PrimitiveType type, int primitiveIndex, string newName)
        {
            var primitive = FindPrimitiveByTypeIndex(type, primitiveIndex);
            // The old name is freed before the new one is registered. Renaming an item to its own
            // name therefore does not trigger a suffix.
            UnregisterPrimitiveName(primitive);
            primitive.Name = newName;
            // The stored name can end up different from newName, because a name already taken gets
            // a unique suffix.
            RegisterPrimitiveName(primitive);
            // Renamed events carry no type or index, so listeners must refresh names for all
            // primitives.
            RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Renamed, PrimitiveType.None, -1, -1, null));
        }

        public void RegisterAllNames()
        {
            if (IsSecondary)
            { return; }

            _primitives.ForEach(RegisterPrimitiveName);
        }
        public void UnregisterAllNames()
        {
            if (IsSecondary)
            { return; }

            _primitives.ForEach(UnregisterPrimitiveName);
        }

        #endregion // Primitive Management Methods

        #region Primitive Modification Methods

        /// <summary>
        /// This changes the primitive's Name in place when the name is already taken, then records
        /// the final name as used.
        /// </summary>
        private static void RegisterPrimitiveName(ReferencePrimitiveBase primitive)
        {
            var nameRegister = UniqueNameRegister.Instance;
            if (!nameRegister.IsUnique(primitive.Name))
            { primitive.Name = nameRegister.AppendUniqueSuffix(primitive.Name); }

            nameRegister.RegisterName(primitive.Name);
        }

        /// <summary>
        /// Only the name is released. The primitive itself stays in the list.
        /// </summary>
        private static void UnregisterPrimitiveName(ReferencePrimitiveBase primitive)
        { UniqueNameRegister.Instance.UnregisterName(primitive.Name); }

        #region Probe Changes

        public void ChangeProbe(PrimitiveType type, int probeIndex, DoublePoint location)
        { ChangeProbe(type, probeIndex, location, DoublePoint.Invalid, -1, null); }

        public void ChangeProbe(PrimitiveType type, int probeIndex, DoublePoint startLocation,
            DoublePoint endLocation, int endpointIndex = -1, DoublePoint[] positionsMm = null)
        { ChangeProbe(type, probeIndex, startLocation, endLocation, DoublePoint.Invalid, DoublePoint.Invalid, endpointIndex, positionsMm); }

        public void ChangeProbe(PrimitiveType type, int probeIndex, DoublePoint location,
            DoublePoint widthStartLocation, DoublePoint widthEndLocation)
        { ChangeProbe(type, probeIndex, location, DoublePoint.Invalid, widthStartLocation, widthEndLocation, -1, null); }

        public void ChangeProbe(PrimitiveType type, int probeIndex, DoublePoint startLocation,
            DoublePoint endLocation, DoublePoint widthStartLocation,
            DoublePoint widthEndLocation, int endpointIndex = -1, DoublePoint[] positionsMm = null)
        {
            // Gauges need their geometry reinitialized after a move, which is done through their
            // own modifiers.
            if (type == PrimitiveType.StrainGauge || type == PrimitiveType.NeckGauge)
            { throw new NotSupportedException("Input primitive needs to be changed by a special method, which assists with its reinitialization."); }
            var primitive = FindPrimitiveByTypeIndex(type, probeIndex);
            // The width arguments of Move are passed as default points. Width is handled
            // separately below, and only for width-tracked probes.
            primitive.Move(startLocation, endLocation, new DoublePoint(), new DoublePoint());

            var singleWidthLine = primitive as ISingleWidthLine;
            if (singleWidthLine != null)
            {
                // When width tracking is off, the width locations are silently ignored instead of
                // raising an error.
                if (singleWidthLine.IsWidthTracked)
                { singleWidthLine.WidthLine = new DoubleLine(widthStartLocation, widthEndLocation); }
            }

            // Update dividers if necessary.
            positionsMm = LineProbeModifier.RepositionDividersIfNeeded(type, probeIndex, false, positionsMm);

            // endpointIndex stays at -1 unless the caller names the dragged end, and only goes
            // into the event.
            RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Moved, type, probeIndex, endpointIndex, positionsMm));
        }


        /// <summary>
        /// Moves the width line of the probe given by arguments.
        /// </summary>
        /// <param name="type">The type of primitive to move.</param>
        /// <param name="probeIndex">Index of probe to move.</param>
        /// <param name="widthStartLocation">New width line start location.</param>
        /// <param name="widthEndLocation">New width line end location.</param>
        public void ChangeProbeWidthLine(PrimitiveType type, int probeIndex, DoublePoint widthStartLocation,
            DoublePoint widthEndLocation)
        {
            // The probe must implement ISingleWidthLine and have width tracking turned on. Either
            // failure throws.
            var primitive = FindPrimitiveByTypeIndex(type, probeIndex) as ISingleWidthLine;
            if (primitive == null)
            { throw new NotSupportedException("Probe does not contain a modifiable width line!"); }
            if (!primitive.IsWidthTracked)
            { throw new NotSupportedException("Probe has not been set for width tracking yet!"); }

            primitive.WidthLine = new DoubleLine(widthStartLocation, widthEndLocation);
            RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Moved, type, probeIndex, -1, null));
        }

        /// <summary>
        /// Sets the probe's width (line length), growing it from the anchor.
        /// </summary>
        /// <param name="type">The type of primitive to move.</param>
        /// <param name="probeIndex">Index of probe to move.</param>
        /// <param name="width">The desired probe width.</param>
        public void SetProbeWidth(PrimitiveType type, int probeIndex, double width)
        {
            // The converter is checked first, because the new width is given in millimetres and
            // the resize has to happen in that space.
            if (_pointConverter == null)
            { throw new InvalidOperationException("Point converter was not assigned!"); }
            // A zero or negative width is ignored without raising an event.
            if (width <= 0)
            { return; }
            var primitive = FindPrimitiveByTypeIndex(type, probeIndex) as ISingleWidthLine;
            if (primitive == null)
            { throw new NotSupportedException("Probe does not contain a modifiable width line!"); }
            if (!primitive.IsWidthTracked)
            { throw new NotSupportedException("Probe has not been set for width tracking yet!"); }

            var widthLine = primitive.WidthLine;
            // Both ends and the anchor are converted to millimetres before resizing, and then the
            // result is converted back to pixels. Resizing directly in pixels would give the wrong
            // physical length whenever the pixel scale differs from the millimetre scale.
            var mmWidthLine = new DoubleLine(_pointConverter.ConvertPxToMm(widthLine.StartPoint), _pointConverter.ConvertPxToMm(widthLine.EndPoint));
            var anchorPoint = _pointConverter.ConvertPxToMm(primitive.WidthAnchorPoint);
            var newMmWidthLine = mmWidthLine.Resize(width, anchorPoint);
            var newWidthLine = new DoubleLine(_pointConverter.ConvertMmToPx(newMmWidthLine.StartPoint), _pointConverter.ConvertMmToPx(newMmWidthLine.EndPoint));
            // The resize is routed through ChangeProbeWidthLine so the same checks run again and a
            // Moved event is raised.
            ChangeProbeWidthLine(type, probeIndex, newWidthLine.StartPoint, newWidthLine.EndPoint);
        }

        #endregion // Probe Changes

        /// <summary>
        /// Evaluate marker template. The procedure is supported by the quality evaluator which should have been set during initialization.
        /// </summary>
        /// <param name="position">Marker position in pixels.</param>
        /// <param name="isWidthMarker">True when marker is moveable and used for width tracking, false for standard position marker.</param>
        /// <param name="isInStereo">True when marker is in stereo coordinates.</param>
        /// <returns>Quality of the marker template.</returns>
        public DigitalImageCorrelation.PatternAnalyzer.Quality EvaluateMarkerTemplate(DoublePoint position, bool isWidthMarker, bool isInStereo)
        {
            if (_patternQualityEvaluator == null)
            { throw new InvalidOperationException("Pattern quality evaluator was not assigned!"); }

            return _patternQualityEvaluator.EvaluateMarkerTemplate(position, isWidthMarker, isInStereo);
        }

        public DigitalImageCorrelation.PatternAnalyzer.Quality EvaluateMarkerTemplate(DoublePoint[] positions, bool areInStereo)
        {
            if (_patternQualityEvaluator == null)
            { throw new InvalidOperationException("Pattern quality evaluator was not assigned!"); }

            return _patternQualityEvaluator.EvaluateMarkerTemplate(positions, areInStereo);
        }

        #endregion // Primitive Modification Methods

        public void RaiseDataChanged(ReferenceTrackedDataChangedEventArgs eventArgs)
        {
            // Every event carries the current batch flag, so listeners can postpone heavy work
            // until ComplexOperationFinished arrives.
            eventArgs.ComplexOperationInProgress = _complexOperationInProgress;
            DataChanged.SafeInvoke(this, eventArgs);
        }
    }
}
