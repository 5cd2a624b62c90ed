/*
 * Base for primitives placed on the reference image, holding a project-unique id, the set of graph
 * value types the user selected, and a display name resolved through alias settings. A primitive
 * may decorate another one. It then gets no id of its own and routes Id, SelectedValueTypes and
 * LoadedFromLegacyProject to the decorated instance through CommonInstance, so both see the same
 * state. Static factories build the concrete classes by PrimitiveType, and deserialization hooks
 * rebuild the value-type set, assign missing ids and convert legacy flag values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.DataTypes.Primitives
{
    /// <summary>
    /// IsReference makes the serializer keep object identity, so a decorator and the primitive it
    /// wraps are written once and restored as one shared object rather than as copies.
    /// </summary>
    [DataContract(Name = "ReferencePrimitive", IsReference = true)]
    public abstract class ReferencePrimitiveBase : IPrimitive, IValidity, IUnique
    {
        #region Constants and Members
        /// <summary>
        /// Null for an ordinary primitive and set only by the decorating constructor; its presence
        /// is what IsDecorator tests.
        /// </summary>
        [DataMember(Name = "DecoratedPrimitive", EmitDefaultValue = false)]
        private readonly ReferencePrimitiveBase _decoratedPrimitive;
        [DataMember(Name = "Id")]
        private int _id;
        /// <summary>
        /// Read only by RestoreLegacyNameIfAny, which moves it into the alias storage.
        /// </summary>
        [DataMember(Name = "CustomName", EmitDefaultValue = false)]
        private string _legacyCustomName;
        [DataMember(Name = "SelectedValueTypesV2")]
        private SortedSet<GraphDataValueType> _selectedValueTypes = new SortedSet<GraphDataValueType>();
        /// <summary>
        /// Older flag-enum form of the selection; it is converted into the sorted set after load
        /// and then reset to None.
        /// </summary>
        [DataMember(Name = "SelectedValueTypes", EmitDefaultValue = false)]
        private LegacyGraphDataValueType _legacySelectedValueTypes;
        /// <summary>
        /// Lazy cache for AllSupportedGraphDataValues; it is not serialized, so it is rebuilt on
        /// the first read after loading.
        /// </summary>
        private GraphDataValueType[] _allSupportedGraphDataValues;
        private bool _loadedFromLegacyProject;
        /// <summary>
        /// Maps each primitive type to the id pool it draws from. UniqueIdType indexes this map
        /// directly, so a type missing here throws KeyNotFoundException. Grid areas and PIV fields
        /// map to the Area and Field pools.
        /// </summary>
        public static readonly Dictionary<PrimitiveType, ProjectUniqueIdType> PrimitiveToUniqueIdTypeMap =
            new Dictionary<PrimitiveType, ProjectUniqueIdType>
        {
            {PrimitiveType.PointProbe, ProjectUniqueIdType.PointProbe},
            {PrimitiveType.RigidPlaneProbe, ProjectUniqueIdType.RigidPlaneProbe},
            {PrimitiveType.CalibrationProbe, ProjectUniqueIdType.CalibrationProbe},
            {PrimitiveType.LineProbe, ProjectUniqueIdType.LineProbe},
            {PrimitiveType.ChainProbe, ProjectUniqueIdType.ChainProbe},
            {PrimitiveType.PolylineProbe, ProjectUniqueIdType.PolylineProbe},
            {PrimitiveType.ForceGauge, ProjectUniqueIdType.ForceGauge},
            {PrimitiveType.StrainGauge, ProjectUniqueIdType.StrainGauge},
            {PrimitiveType.NeckGauge, ProjectUniqueIdType.NeckGauge},
            {PrimitiveType.Surface, ProjectUniqueIdType.Surface},
            {PrimitiveType.GridArea, ProjectUniqueIdType.Area},
            {PrimitiveType.PivField, ProjectUniqueIdType.Field},
            {PrimitiveType.PointGroup, ProjectUniqueIdType.PointGroup},
            {PrimitiveType.CrackProbe, ProjectUniqueIdType.CrackProbe},
            {PrimitiveType.CrackDetectionConstraint, ProjectUniqueIdType.CrackDetectionConstraint},
        };
        #endregion
        #region Construction and Destruction

        /// <summary>
        /// Draws a fresh id from the project pool for this type and preselects the default graph
        /// value types configured for it. Type is abstract and is read here during construction, so
        /// derived classes must return it without relying on their own constructor having run.
        /// </summary>
        protected ReferencePrimitiveBase()
        {
            _id = UniqueIdService.Instance.ProjectIdProvider.GetId(UniqueIdType);

            SettingsLocator.Instance.GetSettings<ComputationSettings>().DefaultPrimitiveGraphData[Type].ForEach(item =>
                SelectedValueTypes.Add(item)
             );
        }

        /// <summary>
        /// Takes no id and no default selection of its own; those come from the decorated primitive
        /// through CommonInstance.
        /// </summary>
        protected ReferencePrimitiveBase(ReferencePrimitiveBase primitiveToDecorate)
        {
            LegacyContract.Requires<ArgumentNullException>(primitiveToDecorate != null, "primitiveToDecorate");

            _decoratedPrimitive = primitiveToDecorate;
        }
        #endregion

        #region Public Overrides

        /// <summary>
        /// Returns a <see cref="System.String"></see> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"></see> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Resolves through the alias settings on each call, so the text follows renames.
            return Name;
        }
        #endregion

        #region Public Functions

        #endregion

        #region Non-Public Functions
        /// <summary>
        /// Runs before members are read, while _decoratedPrimitive is still null, so the set lands
        /// on this instance. This gives the selection a non-null value when the data has no
        /// SelectedValueTypesV2 entry, as in files holding only the legacy flags.
        /// </summary>
        [OnDeserializing]
        void OnValuesDeserializing(StreamingContext context)
        {
            SelectedValueTypes = new SortedSet<GraphDataValueType>();
        }

        [OnDeserialized]
        void OnValuesDeserialized(StreamingContext context)
        {
            var idProvider = UniqueIdService.Instance.ProjectIdProvider;

            // Assigns an id only to non-decorating primitives whose type has an id pool and whose
            // stored id is zero; for example, a point probe saved without an id gets the next one
            // from the provider.
            if (UniqueIdType != ProjectUniqueIdType.None && _id == 0 && !IsDecorator)
                _id = idProvider.GetId(UniqueIdType);

            if (_legacySelectedValueTypes != LegacyGraphDataValueType.None)
            {
                // Each set flag is translated through LegacyGraphDataValueTypeUpdate into the
                // current value type; for a decorator, the additions reach the decorated
                // primitive's set.
                FlagEnumHelpers.EnumerateFlags(_legacySelectedValueTypes, true).ForEach(item =>
                    SelectedValueTypes.Add(GraphDataValueTypeExtensions.LegacyGraphDataValueTypeUpdate[(LegacyGraphDataValueType)item])
                );
                // Reset so the flags are not converted twice, and LoadedFromLegacyProject records
                // that the conversion happened.
                _legacySelectedValueTypes = LegacyGraphDataValueType.None;
                LoadedFromLegacyProject = true;
            }

            // Trim off the obsolete values
            SelectedValueTypes.RemoveWhere(item => item.IsEnumObsolete());
        }
        #endregion
        #region Invariant
        [ContractInvariantMethod]
        private void ObjectInvariant()
        {
        }
        #endregion
        #region Abstract

        public abstract PrimitiveType Type { get; }

        /// <summary>
        /// Relocates the primitive; the locations after location0 have defaults, so single-point
        /// primitives can ignore them.
        /// </summary>
        internal abstract void Move(DoublePoint location0, DoublePoint locationX = default(DoublePoint),
            DoublePoint locationY = default(DoublePoint),
            DoublePoint locationXY = default(DoublePoint));

        #endregion

        #region Statics

        /// <summary>
        /// Creates the specified primitive according to the passed type.
        /// In case of <see cref="PrimitiveType.StrainGauge"/> or <see cref="PrimitiveType.NeckGauge"/>, use <see cref="Create(EvraRen.Domain.DataTypes.Geometry.DoublePoint,EvraRen.Domain.DataTypes.Geometry.DoublePoint,EvraRen.Domain.DataTypes.Geometry.DoublePoint,EvraRen.Domain.DataTypes.Geometry.DoublePoint,double)"/> function.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="location0">The location0.</param>
        /// <param name="locationX">The location X.</param>
        /// <returns></returns>
        public static ReferencePrimitiveBase Create(PrimitiveType type, DoublePoint location0 = default(DoublePoint), DoublePoint locationX = default(DoublePoint))
        {
            // Primitives with one anchor take location0, two-point ones also take locationX, and
            // area, field and crack-constraint primitives ignore both. Strain and neck gauges
            // throw here because they need the sized overloads below.
            switch (type)
            {
                case PrimitiveType.PointProbe:
                    return new ReferencePointProbe(location0);
                case PrimitiveType.RigidPlaneProbe:
                    return new ReferenceRigidPlaneProbe(location0);
                case PrimitiveType.CalibrationProbe:
                    return new ReferenceCalibrationProbe(location0);
                case PrimitiveType.LineProbe:
                    return new ReferenceLineProbe(location0, locationX);
                case PrimitiveType.ChainProbe:
                    return new ReferenceChainProbe(location0, locationX);
                case PrimitiveType.PolylineProbe:
                    return new ReferencePolylineProbe(location0, locationX);
                case PrimitiveType.ForceGauge:
                    return new ReferenceForceGauge(location0, locationX);
                case PrimitiveType.StrainGauge:
                    throw new ArgumentException("Strain gauges require some additional parameters! (use a different overload of the Create method)");
                case PrimitiveType.NeckGauge:
                    throw new ArgumentException("Neck gauges require some additional parameters! (use a different overload of the Create method)");
                case PrimitiveType.Surface:
                    return new ReferenceSurface(location0);
                case PrimitiveType.GridArea:
                    return new ReferenceGridArea();
                case PrimitiveType.PivField:
                    return new ReferencePivField();
                case PrimitiveType.PointGroup:
                    return new ReferencePointGroup(location0);
                case PrimitiveType.CrackProbe:
                    return new ReferenceCrackProbe(location0, locationX);
                case PrimitiveType.CrackDetectionConstraint:
                    return new CrackDetectionConstraint();
                default:
                    // Reached for any PrimitiveType value not listed above.
                    throw new InvalidOperationException("Unknown primitive type");
            }
        }

        /// <summary>
        /// The strain gauge takes four locations plus a size; the neck gauge overload below takes a
        /// start, an end and a size.
        /// </summary>
        public static ReferenceStrainGauge Create(DoublePoint location0, DoublePoint locationX, DoublePoint locationY, DoublePoint locationXY, double size)
        {
            return new ReferenceStrainGauge(location0, locationX, locationY, locationXY, size);
        }

        public static ReferenceNeckGauge Create(DoublePoint locationStart, DoublePoint locationEnd, double size)
        {
            return new ReferenceNeckGauge(locationStart, locationEnd, size);
        }

        /// <summary>
        /// Wraps an existing, non-decorating primitive in a new instance of the same class that
        /// shares its id and selection. Rigid plane probes, neck gauges, PIV fields, crack probes
        /// and crack constraints cannot be decorated and throw InvalidOperationException.
        /// </summary>
        public static ReferencePrimitiveBase CreatePrimitiveAsDecorator(ReferencePrimitiveBase primitiveToDecorate)
        {
            if (primitiveToDecorate == null)
                throw new ArgumentNullException("primitiveToDecorate");

            // A decorator of a decorator is refused, which keeps every chain one level deep so
            // CommonInstance reaches the shared state in one step.
            LegacyContract.Requires<ArgumentException>(!primitiveToDecorate.IsDecorator, "Cannot create decorator of decorator.");
            switch (primitiveToDecorate.Type)
            {
                case PrimitiveType.PointProbe:
                    return new ReferencePointProbe((ReferencePointProbe)primitiveToDecorate);
                case PrimitiveType.CalibrationProbe:
                    return new ReferenceCalibrationProbe((ReferenceCalibrationProbe)primitiveToDecorate);
                case PrimitiveType.LineProbe:
                    return new ReferenceLineProbe((ReferenceLineProbe)primitiveToDecorate);
                case PrimitiveType.ChainProbe:
                    return new ReferenceChainProbe((ReferenceChainProbe)primitiveToDecorate);
                case PrimitiveType.PolylineProbe:
                    return new ReferencePolylineProbe((ReferencePolylineProbe)primitiveToDecorate);
                case PrimitiveType.ForceGauge:
                    return new ReferenceForceGauge((ReferenceForceGauge)primitiveToDecorate);
                case PrimitiveType.StrainGauge:
                    return new ReferenceStrainGauge((ReferenceStrainGauge)primitiveToDecorate);
                case PrimitiveType.Surface:
                    return new ReferenceSurface((ReferenceSurface)primitiveToDecorate);
                case PrimitiveType.GridArea:
                    return new ReferenceGridArea((ReferenceGridArea)primitiveToDecorate);
                case PrimitiveType.PointGroup:
                    return new ReferencePointGroup((ReferencePointGroup)primitiveToDecorate);
                default:
                    throw new InvalidOperationException("This primitive cannot be decorated.");
            }
        }
        #endregion
        #region Virtuals
        /// <summary>
        /// The default adds nothing, so primitives without correlable points leave the queue
        /// unchanged.
        /// </summary>
        internal virtual void AppendCorrelablePoints(Queue<DoublePoint> queue)
        { }

        #endregion

        #region Helpers

        /// <summary>
        /// The default name is derived from type and id and also serves as the key for user
        /// aliases, so changing a prefix drops the existing aliases. Strain gauges share "S" with
        /// surfaces, which add underscores rather than a number.
        /// </summary>
        internal string GetDefaultName()
        {
            string result;

            // Point-like and gauge primitives append Id to a prefix; for example, a point probe
            // with Id 12 becomes T12.
            switch (Type)
            {
                case PrimitiveType.PointProbe:
                    result = "T" + Id;
                    break;
                case PrimitiveType.RigidPlaneProbe:
                    result = "R" + Id;
                    break;
                case PrimitiveType.CalibrationProbe:
                    result = "C" + Id;
                    break;
                case PrimitiveType.LineProbe:
                    result = "A" + Id;
                    break;
                case PrimitiveType.ChainProbe:
                    result = "ACh" + Id;
                    break;
                case PrimitiveType.PolylineProbe:
                    result = "AP" + Id;
                    break;
                case PrimitiveType.ForceGauge:
                    result = "F" + Id;
                    break;
                case PrimitiveType.StrainGauge:
                    result = "S" + Id;
                    break;
                case PrimitiveType.NeckGauge:
                    result = "N" + Id;
                    break;
                case PrimitiveType.Surface:
                    // Surfaces, grid areas and fields encode Id as Id minus one underscores: Id 1
                    // gives "S" and Id 3 gives "S__". An Id of zero would make the string
                    // constructor throw ArgumentOutOfRangeException.
                    result = "S" + new string('_', Id - 1);
                    break;
                case PrimitiveType.GridArea:
                    result = Properties.DataTypes.area + new string('_', Id - 1);
                    break;
                case PrimitiveType.PivField:
                    result = Properties.DataTypes.field + new string('_', Id - 1);
                    break;
                case PrimitiveType.PointGroup:
                    result = "G" + Id;
                    break;
                case PrimitiveType.CrackProbe:
                    result = "Cr" + Id;
                    break;
                case PrimitiveType.CrackDetectionConstraint:
                    // Crack detection constraints have an empty default name, so all of them share
                    // one alias key.
                    result = string.Empty;
                    break;
                default:
                    throw new InvalidOperationException("Unknown primitive type");
            }

            return result;
        }

        #endregion

        #region Properties

        public bool IsDecorator
        {
            get
            {
                return _decoratedPrimitive != null;
            }
        }

        /// <summary>
        /// The instance that owns the shared state: the decorated primitive for a decorator,
        /// otherwise this one.
        /// </summary>
        private ReferencePrimitiveBase CommonInstance
        {
            get
            {
                return IsDecorator ? _decoratedPrimitive : this;
            }
        }

        public bool LoadedFromLegacyProject
        {
            get
            {
                return CommonInstance._loadedFromLegacyProject;
            }
            private set
            {
                CommonInstance._loadedFromLegacyProject = value;
            }
        }

        public string Name
        {
            get
            {
                // Aliases are keyed by the default name, so the lookup follows the current Id and
                // type.
                var aliases = SettingsLocator.Instance.GetSettings<PresentationSettings>().AliasStorage.PrimitiveAliases;
                var defaultName = GetDefaultName();
                return aliases.ContainsKey(defaultName) ? aliases[defaultName] : defaultName;
            }
            set
            {
                var aliases = SettingsLocator.Instance.GetSettings<PresentationSettings>().AliasStorage.PrimitiveAliases;
                var defaultName = GetDefaultName();
                // Blank text or the default name removes the alias instead of storing it; for
                // example, setting T12's name to "T12" clears any alias for T12.
                if (string.IsNullOrWhiteSpace(value) || value == defaultName)
                    aliases.Remove(defaultName);
                else
                    aliases[defaultName] = value;
            }
        }

        public bool IsValid
        {
            get
            {
                // No condition is checked at this level.
                return true;
            }
        }

        public SortedSet<GraphDataValueType> SelectedValueTypes
        {
            get
            {
                return CommonInstance._selectedValueTypes;
            }
            private set
            {
                CommonInstance._selectedValueTypes = value;
            }
        }

        public int Id
        {
            get
            {
                return CommonInstance._id;
            }
        }

        public ProjectUniqueIdType UniqueIdType
        {
            get
            {
                return PrimitiveToUniqueIdTypeMap[Type];
            }
        }

        #endregion

        #region Primitives GraphData

        public GraphDataValueType[] SupportedGraphDataValueTypes2D
        {
            get
            {
                // Exposes the internal 2D list after As2D conversion.
                return GraphDataValueTypeExtensions.As2D(SupportedGraphDataValueTypes2DInternal);
            }
        }

        protected abstract GraphDataValueType[] SupportedGraphDataValueTypes2DInternal { get; }

        public abstract GraphDataValueType[] SupportedGraphDataValueTypes3D { get; }

        public GraphDataValueType[] AllSupportedGraphDataValues
        {
            get
            {
                // Built once per instance from the 2D and 3D lists, sorted and with duplicates
                // dropped, then reused; a type present in both lists appears once.
                return _allSupportedGraphDataValues ?? (_allSupportedGraphDataValues = SupportedGraphDataValueTypes2D.Concat(SupportedGraphDataValueTypes3D).OrderBy(item => item).Distinct().ToArray());
            }
        }

        public bool IsWidthTracked
        {
            get
            {
                // Reads the shared selection, so a decorator gives the same answer as the
                // primitive it wraps.
                return SelectedValueTypes.Intersect(GraphDataValueTypeExtensions.AllWidthTypes).Any();
            }
        }

        #endregion

        #region Legacy code


        /// <summary>
        /// Reads the legacy name from this instance, not from CommonInstance, and writes it through
        /// Name so it becomes an alias for the default name. Clearing the field afterwards makes a
        /// second call do nothing.
        /// </summary>
        public void RestoreLegacyNameIfAny()
        {
            if (string.IsNullOrEmpty(_legacyCustomName))
                return;

            Name = _legacyCustomName;
            _legacyCustomName = null;
        }
        #endregion
    }
}
