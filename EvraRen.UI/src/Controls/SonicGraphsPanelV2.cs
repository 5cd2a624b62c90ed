/*
 * Flag enums for graph-panel and vibrography context menus: their actions, their submenus, graph
 * annotation kinds and the axis scale choices. Each named member has a LocalizedDescription key
 * for its display text. Each member holds its own single bit, so members can be OR-combined into
 * masks, with None as the empty mask.
 */
using System;

namespace EvraRen.UI.Controls {

    [Flags]
    internal enum GraphsPanelContextMenuActionType : int {
        None = 0,
        /// <summary>
        /// ShowMarkers takes bit 1 here, so bit 0 is assigned to no member of this enum.
        /// </summary>
        [LocalizedDescription("showMarkers")]
        ShowMarkers = 1 << 1,
        [LocalizedDescription("copyGraph")]
        CopyGraphToClipboard = 1 << 2,
        [LocalizedDescription("saveGraphAs")]
        SaveGraphAs = 1 << 3,
        [LocalizedDescription("configureCustomSeries")]
        ConfigureCustomSeries = 1 << 4,
        [LocalizedDescription("graphConfigurator")]
        GraphConfigurator = 1 << 5,
        [LocalizedDescription("adjustAxesRanges")]
        AdjustAxisRanges = 1 << 6,
        [LocalizedDescription("showOrHideSeries")]
        ShowOrHideGraphSeries = 1 << 7
    }

    [Flags]
    internal enum GraphsPanelContextMenuSubmenuType : int {
        None = 0,
        [LocalizedDescription("contextMenuGraphType")]
        GraphType = 1 << 0,
        [LocalizedDescription("contextMenuGraphAnnotations")]
        GraphAnnotations = 1 << 1
    }


    /// <summary>
    /// Annotation kinds can be combined, so one graph can show several at once, such as minimum
    /// plus regression.
    /// </summary>
    [Flags]
    internal enum AnnotationType : int {
        None = 0,

        [LocalizedDescription("yAxisMinimum")]
        YAxisMinimum = 1 << 0,

        [LocalizedDescription("yAxisMaximum")]
        YAxisMaximum = 1 << 1,

        [LocalizedDescription("linearRegerssion")]
        LinearRegression = 1 << 2,

        [LocalizedDescription("yieldStrengthAnalysis")]
        YieldStrengthAnalysis = 1 << 3,
    }

    /// <summary>
    /// The frequency, phase and amplitude axis enums each list other scales of one axis, with bits
    /// counting up from 0.
    /// </summary>
    [Flags]
    internal enum FrequencyAxisType : int {
        None = 0,

        /// <summary>
        /// LinearHertz uses the same "linearAxis" key as AmplitudeAxisType.Linear, so both show the
        /// same label.
        /// </summary>
        [LocalizedDescription("linearAxis")]
        LinearHertz = 1 << 0,

        [LocalizedDescription("octavesFrequencyAxis")]
        Octaves = 1 <<1,
    }

    [Flags]
    internal enum PhaseAxisType : int {
        None = 0,

        [LocalizedDescription("radiansSlashPiAmplitudeAxis")]
        RadiansSlashPi = 1 << 0,

        [LocalizedDescription("degreesAmplitudeAxis")]
        Degrees = 1 << 1,
    }
    
    [Flags]
    internal enum AmplitudeAxisType : int {
        None = 0,

        [LocalizedDescription("linearAxis")]
        Linear = 1 << 0,

        [LocalizedDescription("logarithmicAxis")]
        Logarithmic = 1 << 1,

        [LocalizedDescription("decibelsAmplitudeAxis")]
        Decibels = 1 << 2
    }

    /// <summary>
    /// Vibrography actions start at bit 0, unlike GraphsPanelContextMenuActionType, so their values
    /// do not match those of the same-named graph-panel actions.
    /// </summary>
    [Flags]
    internal enum VibrographyContextMenuActionType : int {
        None = 0,
        [LocalizedDescription("showMarkers")]
        ShowMarkers = 1 << 0,
        [LocalizedDescription("copyGraph")]
        CopyGraphToClipboard = 1 << 1,
        [LocalizedDescription("saveGraphAs")]
        SaveGraphAs = 1 << 2,
        [LocalizedDescription("exportData")]
        ExportData = 1 << 3
    }
    
    /// <summary>
    /// Each submenu bit matches one of the axis enums above: amplitude, phase and frequency.
    /// </summary>
    [Flags]
    internal enum VibrographyContextMenuSubmenuType : int {
        None = 0,
        [LocalizedDescription("amplitudeAxis")]
        AmplitudeAxis = 1 << 0,
        [LocalizedDescription("phaseAxis")]
        PhaseAxis = 1 << 1,
        [LocalizedDescription("frequencyAxis")]
        FrequencyAxis = 1 << 2
    }
}
