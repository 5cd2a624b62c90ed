using System;

namespace EvraRen.UI.Panels
{
    /// <summary>
    /// Markers used in the <see cref="CampbellPad.CampbellContextMenu"/> to
    /// identify what actions to take upon the Campbell's graph.
    /// </summary>
    [Flags()]
    enum CampbellContextMenuActionType
    {
        /// <summary>
        /// None is zero so it combines as the empty set; values start at 1 &lt;&lt; 1, leaving bit
        /// 0 unused.
        /// </summary>
        None                    = 0,
        
        [LocalizedDescription("copyGraph")]
        CopyGraphToClipboard    = 1 << 1,
        
        [LocalizedDescription("saveGraphAs")]
        SaveGraphAs             = 1 << 2
    }
}
