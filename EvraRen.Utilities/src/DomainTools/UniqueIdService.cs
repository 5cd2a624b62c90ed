using System.Collections.Generic;

namespace EvraRen.Utilities.DomainTools
{
    /// <summary>
    /// Kinds of ids unique within the system (stored with the system settings).
    /// </summary>
    public enum SystemUniqueIdType
    {
        None = 0,
        ServiceParameters
    }

    /// <summary>
    /// Kinds of ids unique within a project. None (also written No) marks a kind without ids.
    /// </summary>
    public enum ProjectUniqueIdType
    {
        None = 0,
        No = None,
        Frame,
        PointProbe,
        RigidPlaneProbe,
        CalibrationProbe,
        LineProbe,
        ChainProbe,
        PolylineProbe,
        ForceGauge,
        StrainGauge,
        NeckGauge,
        Surface,
        Area,
        Field,
        PointGroup,
        CrackProbe,
        CrackDetectionConstraint,
        Dot,
        Marker,
        ReferencePrimitive,
        CoordinateSystem,
        CsvCoordinateData,
        CsvFrame,
        MonoCameraCalibrationId,
        StereoCalibration
    }

    /// <summary>
    /// An object identified by an id of a project-unique kind.
    /// </summary>
    public interface IUnique
    {
        int Id { get; }

        ProjectUniqueIdType UniqueIdType { get; }
    }

    /// <summary>
    /// The id providers of the application: one for project ids, one for system ids.
    /// </summary>
    public sealed class UniqueIdService
    {
        private static readonly UniqueIdService _instance = new UniqueIdService();

        private UniqueIdService()
        {
            ProjectIdProvider = new UniqueIdProvider<ProjectUniqueIdType>();
            SystemIdProvider = new UniqueIdProvider<SystemUniqueIdType>();
        }

        public static UniqueIdService Instance
        {
            get { return _instance; }
        }

        public UniqueIdProvider<ProjectUniqueIdType> ProjectIdProvider { get; private set; }

        public UniqueIdProvider<SystemUniqueIdType> SystemIdProvider { get; private set; }
    }

    /// <summary>
    /// Names in use within a project; a name already taken gets a numbered suffix.
    /// </summary>
    public sealed class UniqueNameRegister
    {
        private static readonly UniqueNameRegister _instance = new UniqueNameRegister();
        private readonly HashSet<string> _names = new HashSet<string>();

        private UniqueNameRegister()
        {
        }

        public static UniqueNameRegister Instance
        {
            get { return _instance; }
        }

        public bool IsUnique(string name)
        {
            lock (_names) { return !_names.Contains(name); }
        }

        /// <summary>
        /// The name with the lowest suffix " (n)", n from 2, that is not taken.
        /// </summary>
        public string AppendUniqueSuffix(string name)
        {
            lock (_names)
            {
                var n = 2;
                string candidate;
                while (_names.Contains(candidate = name + " (" + n + ")"))
                    n++;
                return candidate;
            }
        }

        public void RegisterName(string name)
        {
            lock (_names) { _names.Add(name); }
        }

        public void UnregisterName(string name)
        {
            lock (_names) { _names.Remove(name); }
        }

        /// <summary>
        /// Forgets every name, e.g. when a project closes.
        /// </summary>
        public void Reset()
        {
            lock (_names) { _names.Clear(); }
        }
    }
}
