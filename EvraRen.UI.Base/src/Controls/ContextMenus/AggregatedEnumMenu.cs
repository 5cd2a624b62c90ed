/*
 * Declares the flag enums that say which value fields and action entries a context menu shows,
 * enables and checks, plus plain enums for vector choices and graph-data submenus. Each named
 * member carries a LocalizedDescription key. PrimitivesOverlayContextMenu turns these enums into
 * menu items and combo boxes and keeps the enum value in each control's Tag. It later enables a
 * control when a caller's mask has that Tag's bit. Flag enums keep one bit per member, so masks
 * can be joined with | and cut with & ~, and each All member sets every bit, so a mask of All
 * enables every entry.
 */
using System.Windows.Forms;
using EvraRen.UI.Base.Controls;
using EvraRen.Utilities;

namespace EvraRen.UI.Base.Controls.ContextMenus {
    /// <summary>
    /// Members from Length to AngleMeasurementDistance are single bits from 2^0 to 2^18, and Widths
    /// is 2^19. A combined mask such as Width | Height = 24 therefore lets HasFlag test each entry
    /// on its own.
    /// </summary>
    [System.Flags]
    public enum ContextMenuValueType {

        /// <summary>
        /// None is zero, so HasFlag(None) is true for any mask. All, the complement of None, is -1
        /// with all 32 bits set, which also covers bits that no member uses.
        /// </summary>
        None = 0,

        [LocalizedDescription ( "length" )]
        Length = 1,

        [LocalizedDescription ( "originalGaugeLength" )]
        OriginalGaugeLength = 2,

        [LocalizedDescription ( "dividers" )]
        Dividers = 4,

        [LocalizedDescription ( "width" )]
        Width = 8,

        [LocalizedDescription ( "height" )]
        Height = 16,

        [LocalizedDescription ( "crossSections" )]
        CrossSections = 32,

        [LocalizedDescription ( "enforcedWidth" )]
        EnforcedWidth = 64,

        [LocalizedDescription ( "stiffness" )]
        Stiffness = 128,

        [LocalizedDescription ( "averagingThreshold" )]
        AveragingThreshold = 256,

        [LocalizedDescription ( "crossSectionArea" )]
        CrossSectionArea = 512,

        [LocalizedDescription ( "gridSpacing" )]
        GridSpacing = 1024,

        [LocalizedDescription ( "youngsModulus" )]
        YoungsModulus = 2048,

        [LocalizedDescription ( "poissonRatio" )]
        PoissonRatio = 4096,

        [LocalizedDescription ( "displayedValue" )]
        DisplayedValue = 8192,

        [LocalizedDescription ( "displayedVector" )]
        DisplayedVector = 16384,

        [LocalizedDescription ( "scaleMinimum" )]
        ScaleMinimum = 32768,

        [LocalizedDescription ( "scaleMaximum" )]
        ScaleMaximum = 65536,

        [LocalizedDescription ( "analyzedWidth" )]
        AnalyzedWidth = 131072,

        [LocalizedDescription ( "angleMeasurementDistance" )]
        AngleMeasurementDistance = 262144,

        // The width entries that need width tracking; no menu entry carries this flag.
        Widths = 524288,

        // Every value type: the set of value entries enabled while the shape may be edited.
        All = ~None,
    }

    /// <summary>
    /// This is not a flags enum: 34 and 38 both contain the bit of Displacement = 4. The overlay
    /// menu fills its vector combo box from Enum.GetValues, which lists values in ascending order
    /// (0, 4, 34, 38). Combo index 2 therefore stands for Velocity = 34, not for value 2, and
    /// adding a member with a smaller value shifts every later index.
    /// </summary>
    enum ContextMenuVectorType {
        [LocalizedDescription ( "none" )]
        None = 0,

        [LocalizedDescription ( "displacement" )]
        Displacement = 4,

        [LocalizedDescription ( "velocity" )]
        Velocity = 34,

        [LocalizedDescription ( "acceleration" )]
        Acceleration = 38
    }

    /// <summary>
    /// Action flags are single bits from 1 to 2^37, so the underlying type is long.
    /// </summary>
    [System.Flags]
    public enum ContextMenuActionType : long {
        None = 0,

        [LocalizedDescription ( "crossSectionAreaCalculator" )]
        CrossSectionAreaCalculator = 1,

        [LocalizedDescription ( "startPointFixed" )]
        StartPointFixed = 2,

        [LocalizedDescription ( "endPointFixed" )]
        EndPointFixed = 4,

        [LocalizedDescription ( "lengthAndRotationLocked" )]
        LengthAndRotationLocked = 8,

        [LocalizedDescription ( "alignWithX" )]
        AlignWithX = 16,

        [LocalizedDescription ( "alignWithY" )]
        AlignWithY = 32,

        [LocalizedDescription ( "alignWithAxes" )]
        AlignWithXY = 64,

        [LocalizedDescription ( "extendedGaugeMeasured" )]
        ExtendedGaugeMeasured = 128,

        [LocalizedDescription ( "keepAspectRatio" )]
        KeepAspectRatio = 256,

        [LocalizedDescription ( "widthEqualized" )]
        WidthEqualized = 512,

        [LocalizedDescription ( "pointsIndependent" )]
        PointsIndependent = 1024,

        [LocalizedDescription ( "sectionsIndependent" )]
        SectionsIndependent = 2048,

        [LocalizedDescription ( "sectorsIndependent" )]
        SectorsIndependent = 4096,

        [LocalizedDescription ( "anchorPointsEnabled" )]
        AnchorPointsEnabled = 8192,

        [LocalizedDescription ( "gridPointsHidden" )]
        GridPointsHidden = 16384,

        [LocalizedDescription ( "vectorsHidden" )]
        VectorsHidden = 32768,

        [LocalizedDescription ( "fillHoles" )]
        FillHoles = 65536,

        [LocalizedDescription ( "freeEdit" )]
        FreeEdit = 131072,

        [LocalizedDescription ( "previewMesh" )]
        PreviewMesh = 262144,

        [LocalizedDescription ( "showGlobalRange" )]
        ShowGlobalRange = 524288,

        [LocalizedDescription ( "showLocalRange" )]
        ShowLocalRange = 1048576,

        [LocalizedDescription ( "convertToRigid" )]
        ConvertToRigid = 2097152,

        [LocalizedDescription ( "convertToPoint" )]
        ConvertToPoint = 4194304,

        [LocalizedDescription ( "convertToPoints" )]
        ConvertToPoints = 8388608,

        [LocalizedDescription ( "convertToLine" )]
        ConvertToLine = 16777216,

        [LocalizedDescription ( "convertToChain" )]
        ConvertToChain = 33554432,

        [LocalizedDescription ( "convertToPolyline" )]
        ConvertToPolyline = 67108864,

        [LocalizedDescription ( "convertToNeckGauge" )]
        ConvertToNeckGauge = 134217728,

        [LocalizedDescription ( "rotate" )]
        Rotate = 268435456,
        
        [LocalizedDescription ( "preventShortening" )]
        PreventShortening = 536870912,

        /// <summary>
        /// Delete = 2^30 is the highest bit written as a plain literal that still fits a positive
        /// int; every member above it is built with a long shift.
        /// </summary>
        [LocalizedDescription ( "delete" )]
        Delete = 1073741824,

        // Actions that the overlays name in their enabled and removed sets; no menu entry
        // carries these flags.
        ContextMenuValues = 1L << 31,

        /// <summary>
        /// Shifts from bit 31 on use 1L. In int arithmetic 1 &lt;&lt; 31 is negative, and 1
        /// &lt;&lt; 32 wraps to 1 because C# masks an int shift count to five bits, which would
        /// collide with CrossSectionAreaCalculator.
        /// </summary>
        ConvertUnits = 1L << 32,

        Deviation = 1L << 33,

        DisplacementApproximation = 1L << 34,

        DisplayDividerValues = 1L << 35,

        RemoveMotion = 1L << 36,

        SetAll = 1L << 37,

        // Every action: the set enabled while the shape may be edited.
        All = ~None,
    }

    /// <summary>
    /// This is not a flags enum: members take the values 0 to 13 in declaration order, so
    /// reordering them changes each stored value.
    /// </summary>
    enum ContextMenuGraphDataSubmenuType {
        [LocalizedDescription ( "positionAndDisplacement" )]
        PositionAndDisplacement,

        [LocalizedDescription ( "positionInPolarCoordinates" )]
        PositionInPolarCoordinates,

        [LocalizedDescription ( "lengthAndExtension" )]
        LengthAndExtension,

        [LocalizedDescription ( "lengthInPolarCoordinates" )]
        LengthInPolarCoordinates,

        [LocalizedDescription ( "widthMeasurement" )]
        WidthMeasurement,

        [LocalizedDescription ( "widthInPolarCoordinates" )]
        WidthInPolarCoordinates,

        [LocalizedDescription ( "strainsAndDeformations" )]
        StrainsAndDeformations,

        [LocalizedDescription ( "stressComputation" )]
        StressComputation,

        [LocalizedDescription ( "angleMeasurement" )]
        AngleMeasurement,

        [LocalizedDescription ( "angularDerivatives" )]
        AngularDerivatives,

        [LocalizedDescription ( "derivativesByTime" )]
        DerivativesByTime,

        [LocalizedDescription ( "derivativesInPolarCoordinates" )]
        DerivativesInPolarCoordinates,

        [LocalizedDescription ( "tensileTesting" )]
        TensileTesting,

        [LocalizedDescription ( "other" )]
        Other,
    }

    /// <summary>
    /// The overlay menu starts from the full set of these three actions and drops
    /// SetForAllProbesOfType when it is constructed with isSingleton.
    /// </summary>
    [System.Flags]
    enum ContextMenuGraphDataActionType {

        None = 0,

        [LocalizedDescription ( "uncheckAll" )]
        UncheckAll = 1,

        [LocalizedDescription ( "setForAllProbesOfType" )]
        SetForAllProbesOfType = 1 << 1,

        [LocalizedDescription ( "setAsDefault" )]
        SetAsDefault = 1 << 2,
    }

    /// <summary>
    /// DistanceMm = 1 is the only value field, and None = 0 leaves room for an empty mask.
    /// </summary>
    [System.Flags]
    enum CoordinateSystemValueType {

        None = 0,

        [LocalizedDescription ( "distanceMm" )]
        DistanceMm = 1,
    }

    /// <summary>
    /// The shifts 1 &lt;&lt; 0 to 1 &lt;&lt; 2 give 1, 2 and 4, so SetSquare | LockPosition = 5
    /// selects those two actions but not FreeEdit.
    /// </summary>
    [System.Flags]
    enum CoordinateSystemActionType {

        None = 0,

        [LocalizedDescription ( "setSquare" )]
        SetSquare = 1 << 0,

        [LocalizedDescription ( "freeEdit" )]
        FreeEdit = 1 << 1,

        [LocalizedDescription ( "lockPosition" )]
        LockPosition = 1 << 2,
    }
}
