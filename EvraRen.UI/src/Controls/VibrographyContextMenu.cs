/*
 * Builds the vibrography context menu: one submenu each for amplitude, phase and frequency axis
 * types, filled from its enum with the caller's default item checked, followed by a separator and
 * the action items.
 */
using System.Windows.Forms;

using EvraRen.UI.Base.Controls.ContextMenus;

namespace EvraRen.UI.Controls
{
    internal class VibrographyContextMenu : AggregatedEnumMenuBase
    {
        public VibrographyContextMenu(AmplitudeAxisType defaultAmplitudeAxisType,
                                      PhaseAxisType defaultPhaseAxisType,
                                      FrequencyAxisType defaultFrequencyAxisType)
            : base(false)
        {
            var amplitudeAxisTypesMenuItem = AddNewMenuItem(VibrographyContextMenuSubmenuType.AmplitudeAxis);
            AddNewMenuItems<AmplitudeAxisType>(amplitudeAxisTypesMenuItem.DropDownItems);
            // The default is found by its enum value among the items just added.
            GetMenuItemOrNull(defaultAmplitudeAxisType).Checked = true;

            var phaseAxisTypesMenuItem = AddNewMenuItem(VibrographyContextMenuSubmenuType.PhaseAxis);
            AddNewMenuItems<PhaseAxisType>(phaseAxisTypesMenuItem.DropDownItems);
            GetMenuItemOrNull(defaultPhaseAxisType).Checked = true;

            var frequencyAxisTypesMenuItem = AddNewMenuItem(VibrographyContextMenuSubmenuType.FrequencyAxis);
            AddNewMenuItems<FrequencyAxisType>(frequencyAxisTypesMenuItem.DropDownItems);
            GetMenuItemOrNull(defaultFrequencyAxisType).Checked = true;

            AddNewSeparator();
            AddNewMenuItems<VibrographyContextMenuActionType>();

            // Export is disabled when the menu is built; nothing in this constructor enables it
            // again.
            GetMenuItemOrNull(VibrographyContextMenuActionType.ExportData).Enabled = false;
        }
    }
}
