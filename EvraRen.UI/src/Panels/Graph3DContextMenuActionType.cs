/*
 * Names the 3D graph's context-menu actions as bit flags. Each member holds its own single bit, so
 * actions can be combined with bitwise OR and tested with a mask. Each non-zero member carries a
 * localized description key.
 */
namespace EvraRen.UI.Panels
{
    using System;

    /// <summary>
    /// Markers used in the <see cref="GraphControl3D.OpenGLContextMenu"/> to
    /// identify what actions to take upon the 3D graph.
    /// </summary>
    [Flags()]
    enum Graph3DContextMenuActionType
    {
        /// <summary>
        /// Zero sets no bit, so it stands for a combination that holds no action.
        /// </summary>
        None                        = 0,
        
        [LocalizedDescription("lockRotationPivot")]
        LockRotationPivot           = 1 << 0,

        [LocalizedDescription("copyGraph")]
        CopyGraphToClipboard        = 1 << 1,
        
        [LocalizedDescription("saveGraphAs")]
        SaveGraphAs                 = 1 << 2,
        
        [LocalizedDescription("saveVideoSequence")]
        SaveVideoSequence           = 1 << 3,
        
        [LocalizedDescription("stopVideoSequence")]
        StopVideoSequence           = 1 << 4,

        [LocalizedDescription("orthographicProjection")]
        OrthographicProjection      = 1 << 5,

        [LocalizedDescription("invertColors")]
        InvertColors                = 1 << 6,

        [LocalizedDescription("hideLabels")]
        HideLabels                  = 1 << 7,

        [LocalizedDescription("hideTextures")]
        HideTextures                = 1 << 8,

        [LocalizedDescription("hideColorMap")]
        HideColorMap                = 1 << 9,

        [LocalizedDescription("hideColorScale")]
        HideColorScale              = 1 << 10,

        /// <summary>
        /// Uses bit 12 while bit 11 is held by no member; a new member needs a bit no other member
        /// uses so masks stay distinct.
        /// </summary>
        [LocalizedDescription("viewSurfacesSlashAreas")]
        ViewSurfacesSlashAreas      = 1 << 12,
    }
}
