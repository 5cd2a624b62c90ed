/*
 * Builds context menus whose entries carry enum values in their Tag and later finds those entries
 * again by tag to read or set their state. Derived menus call the protected AddNew methods in the
 * order the entries should appear: optional title box, labels, separators, menu items and labeled
 * combo boxes. Every lookup walks the whole item tree, submenus included, and matches on control
 * type plus tag. When more than four graph data value types are offered, a static table groups
 * them into submenus. Edits in text and combo boxes are reported as clicks, so handlers of this
 * menu's ItemClicked see them.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using EvraRen.Domain.DataTypes;

#endregion

namespace EvraRen.UI.Base.Controls.ContextMenus
{
    /// <summary>
    /// Lookups match on control type and tag together, so a label and a combo box may share a tag.
    /// Two items of the same control type with equal tags make the single-item getters throw.
    /// </summary>
    public abstract class AggregatedEnumMenuBase : ContextMenuStrip
    {
        /// <summary>
        /// Set only in the constructor, and only when an editable title is requested; otherwise it
        /// stays null and EditableTitleTxtBox returns null.
        /// </summary>
        private readonly ToolStripTextBox _editableTitleTxtBox;

        #region Public Methods...

        /// <summary>
        /// Returns null when no label has this tag and throws ArgumentException when several do.
        /// Labels added through the one-argument AddNewLabel have a null tag and are never found
        /// here.
        /// </summary>
        public ToolStripLabel GetLabelOrNull(Enum enumTagValue) { return GetItemOrNull<ToolStripLabel>(enumTagValue); }

        public ToolStripMenuItem GetMenuItemOrNull(Enum enumTagValue) { return GetItemOrNull<ToolStripMenuItem>(enumTagValue); }

        public ToolStripComboBox GetComboBoxOrNull(Enum enumTagValue) { return GetItemOrNull<ToolStripComboBox>(enumTagValue); }

        #endregion

        #region Protected Methods...

        /// <summary>
        /// Matches by the exact runtime type of the tag, so every menu item tagged with any value
        /// of that enum is returned, at any nesting depth.
        /// </summary>
        protected IEnumerable<ToolStripMenuItem> GetMenuItems(Type enumType) { return GetItems<ToolStripMenuItem>(enumType); }

        protected IEnumerable<ToolStripComboBox> GetComboBoxes(Type enumType) { return GetItems<ToolStripComboBox>(enumType); }


        /// <exception cref="InvalidOperationException">item cannot be null</exception>
        private static IEnumerable<ToolStripItem> GetAllCollectionItems(ToolStripItemCollection collection)
        {
            // Depth-first, pre-order: each item is yielded before its drop-down children, so both
            // submenu headers and the entries under them are returned.
            if (collection == null) throw new ArgumentNullException("collection");

            foreach (ToolStripItem item in collection)
            {
                if (item == null) throw new InvalidOperationException("item cannot be null");

                yield return item;

                // Only menu item drop-downs are descended into; other item kinds have no nested
                // items to walk.
                var menuItem = item as ToolStripMenuItem;
                if (menuItem != null)
                    foreach (var subItem in GetAllCollectionItems(menuItem.DropDownItems))
                        yield return subItem;
            }
        }



        /// <summary>
        /// Every menu item tagged with the same enum type as checkedItems gets its check state set,
        /// so matched items become checked and all the others are cleared. checkedItems must not be
        /// null because its runtime type selects the items.
        /// </summary>
        public void ExclusiveSetMenuItemsChecked(Enum checkedItems, bool hasFlags)
        {
            var items = GetMenuItems(checkedItems.GetType());
            if (hasFlags)
            {
                // An item is checked when all bits of its tag are set in checkedItems. For
                // example, with checkedItems = A|C, the A and C items are checked and the B item
                // is cleared.
                items.ForEach(item => item.Checked = checkedItems.HasFlag((Enum)item.Tag));
            }
            else
            {
                // Without flags, only the single item whose tag equals checkedItems stays checked.
                items.ForEach(item => item.Checked = checkedItems.Equals((Enum)item.Tag));
            }
        }

        /// <summary>
        /// Checks each menu item tagged with a GraphDataValueType contained in valueTypes and
        /// clears the rest. Entries inside grouped submenus are included.
        /// </summary>
        protected void ExclusiveSetGraphDataItemsChecked(IEnumerable<GraphDataValueType> valueTypes)
        {
            var items = GetMenuItems(typeof(GraphDataValueType));
            items.ForEach(item => item.Checked = valueTypes.Contains((GraphDataValueType)item.Tag));
        }

        protected static double? GetComboBoxValue(ToolStripComboBox comboBox)
        {
            if (comboBox == null) throw new ArgumentNullException("comboBox");

            // The box text holds a picked list entry or the typed value. Text that does not convert gives null.
            return StringConversions.ConvertToNullable<double>(comboBox.Text);
        }

        /// <summary>
        /// Returns the value types that cannot be shown under the 3D tensor computation method
        /// currently held in the computation settings.
        /// </summary>
        protected static IEnumerable<GraphDataValueType> GetNotSupportedTensorTypes(bool is2D)
        {
            // 2D data has no restriction, so nothing is excluded.
            if (is2D)
                return new GraphDataValueType[0];

            switch (SettingsLocator.Instance.GetSettings<ComputationSettings>().FullFieldMeasurementParameters.Tensor3DComputationMethod)
            {
                case Tensor3DComputationMethod.FullUsingConstantVolume:
                    return new GraphDataValueType[0];
                case Tensor3DComputationMethod.XYPlane:
                    return new[]
                    {
                        GraphDataValueType.ForceX,
                        GraphDataValueType.StrainZ,
                        GraphDataValueType.Stretch,
                        GraphDataValueType.StrainX
                    };
                case Tensor3DComputationMethod.LocalSurface:
                    return new[]
                    {
                        GraphDataValueType.ForceX,
                        GraphDataValueType.ForceY,
                        GraphDataValueType.StrainY,
                        GraphDataValueType.StrainZ,
                        GraphDataValueType.ForceZ,
                        GraphDataValueType.Stretch,
                        GraphDataValueType.StrainX,
                        GraphDataValueType.NominalStressZ,
                        GraphDataValueType.CauchyStressX,
                        GraphDataValueType.CauchyStressY
                    };
                // A computation method not listed above throws ArgumentOutOfRangeException instead
                // of returning a list.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Null until UpdateDisplayedValueItems runs. Its order matches the combo box entries, so
        /// index i of the box corresponds to element i here.
        /// </summary>
        public GraphDataValueType[] DisplayedValueItems { get; private set; }

        /// <summary>
        /// A combo box tagged with menuItemType must already exist; its entries are replaced by the
        /// descriptions of visibleTypes.
        /// </summary>
        protected void UpdateDisplayedValueItems(GraphDataValueType[] visibleTypes, GraphDataValueType selectedType, Enum menuItemType)
        {
            DisplayedValueItems = visibleTypes;
            var comboBox = GetComboBoxOrNull(menuItemType);
            comboBox.Items.Clear();
            comboBox.Items.AddRange(DisplayedValueItems.Select(item => item.GetDescription()).Cast<object>().ToArray());
            // Selection is matched by description text. Setting it raises SelectedIndexChanged,
            // which for a list-only box clicks the box only while the menu is visible.
            comboBox.SelectedItem = selectedType.GetDescription();
        }

        /// <summary>
        /// Groups graph data value types into named submenus for AddNewGraphDataMenuItems. Every
        /// ContextMenuGraphDataSubmenuType value needs an entry, because the grouping loop indexes
        /// this table for each value and a missing key throws KeyNotFoundException. A type listed
        /// in no group is left out of grouped menus.
        /// </summary>
        static readonly Dictionary<ContextMenuGraphDataSubmenuType, GraphDataValueType[]> GraphDataSubmenuMapper =
      new Dictionary<ContextMenuGraphDataSubmenuType, GraphDataValueType[]>
      {
        {ContextMenuGraphDataSubmenuType.PositionAndDisplacement,
        new[]
        {
          GraphDataValueType.PositionX,
          GraphDataValueType.PositionY,
          GraphDataValueType.PositionZ,
          GraphDataValueType.DisplacementInX,
          GraphDataValueType.DisplacementInY,
          GraphDataValueType.DisplacementInZ,
          GraphDataValueType.DisplacementEuclidean
        }},
        {ContextMenuGraphDataSubmenuType.PositionInPolarCoordinates,
        new[]
        {
          GraphDataValueType.PositionRho,
          GraphDataValueType.PositionTheta,
          GraphDataValueType.PositionPhiDegrees,
          GraphDataValueType.RelativePositionRho,
          GraphDataValueType.RelativePositionTheta,
          GraphDataValueType.RelativePositionPhi
        }},
        {ContextMenuGraphDataSubmenuType.LengthAndExtension,
       new[]
        {
          GraphDataValueType.LengthEuclidean,
          GraphDataValueType.LengthInX,
          GraphDataValueType.LengthInY,
          GraphDataValueType.LengthInZ,
          GraphDataValueType.ExtensionX,
          GraphDataValueType.ExtensionY,
          GraphDataValueType.ExtensionZ,
          GraphDataValueType.ExtensionTotal,
          GraphDataValueType.LengthInPlaneRotation
        }},
        {ContextMenuGraphDataSubmenuType.LengthInPolarCoordinates,
        new[]
        {
          GraphDataValueType.LengthInRho,
          GraphDataValueType.LengthTheta,
          GraphDataValueType.LengthInPhiDegrees,
          GraphDataValueType.RelativeLengthRho,
          GraphDataValueType.RelativeLengthTheta,
          GraphDataValueType.RelativeLengthPhi
        }},
        {ContextMenuGraphDataSubmenuType.WidthMeasurement,
       new[]
        {
          GraphDataValueType.WidthArea,
          GraphDataValueType.WidthInX,
          GraphDataValueType.WidthInY,
          GraphDataValueType.WidthZ,
          GraphDataValueType.AngleInPlaneRotation
        }},
        {ContextMenuGraphDataSubmenuType.WidthInPolarCoordinates,
        new[]
        {
          GraphDataValueType.WidthInRho,
          GraphDataValueType.WidthTheta,
          GraphDataValueType.WidthInPhiDegrees
        }},
        {ContextMenuGraphDataSubmenuType.StrainsAndDeformations,
        new[]
        {
          GraphDataValueType.LengthForce,
          GraphDataValueType.WidthForce,
          GraphDataValueType.ForceX,
          GraphDataValueType.ForceY,
          GraphDataValueType.ForceZ,
          GraphDataValueType.StrainX,
          GraphDataValueType.StrainY,
          GraphDataValueType.StrainZ,
          GraphDataValueType.Stretch
        }},
        {ContextMenuGraphDataSubmenuType.StressComputation,
         new[]
        {
          GraphDataValueType.NominalStressX,
          GraphDataValueType.NominalStressY,
          GraphDataValueType.NominalStressZ,
          GraphDataValueType.CauchyStressX,
          GraphDataValueType.CauchyStressY,
          GraphDataValueType.Tensor2DCauchyStressXY,
          GraphDataValueType.Tensor2DCauchyWStressXY
        }},
        {ContextMenuGraphDataSubmenuType.AngleMeasurement,
        new[]
        {
          GraphDataValueType.Angle,
          GraphDataValueType.Angle3Point,
          GraphDataValueType.AngleXY,
          GraphDataValueType.AngleXZ,
          GraphDataValueType.XYZAngleX,
          GraphDataValueType.XYZAngleY,
          GraphDataValueType.XYZAngleZ,
          GraphDataValueType.XYZAngleTotal
        }},
        {ContextMenuGraphDataSubmenuType.AngularDerivatives,
        new[]
        {
          GraphDataValueType.DerivativeOfAngleXY,
          GraphDataValueType.DerivativeOfAngleXZ,
          GraphDataValueType.DerivativeOfXYZAngleX,
          GraphDataValueType.DerivativeOfXYZAngleY
        }},
        {ContextMenuGraphDataSubmenuType.DerivativesByTime,
       new[]
        {
          GraphDataValueType.SummaryDisplacement,
          GraphDataValueType.SummaryStrain,
          GraphDataValueType.DisplacementDerByTime,
          GraphDataValueType.LengthChangeDerByTime,
          GraphDataValueType.RelativeLengthChangeDerByTime,
          GraphDataValueType.StrainDerByTime,
          GraphDataValueType.AngleDerByTime,
          GraphDataValueType.WidthDerByTime
        }},
        {ContextMenuGraphDataSubmenuType.DerivativesInPolarCoordinates,
        new[]
        {
          GraphDataValueType.DisplacementDerIntoRho,
          GraphDataValueType.DisplacementDerIntoTheta,
          GraphDataValueType.DisplacementDerIntoPhi,
          GraphDataValueType.LengthDerIntoRho,
          GraphDataValueType.LengthDerIntoTheta,
          GraphDataValueType.LengthDerIntoPhi
        }},
        {ContextMenuGraphDataSubmenuType.TensileTesting,
         new[]
        {
          GraphDataValueType.Stress,
          GraphDataValueType.StressInVolume,
          GraphDataValueType.StressInPores,
          GraphDataValueType.YoungModulus,
          GraphDataValueType.CrackForce,
          GraphDataValueType.CrackWidth,
          GraphDataValueType.CrackTipPosition
        }},
        {ContextMenuGraphDataSubmenuType.Other,
        new[]
        {
          GraphDataValueType.Temperature,
          GraphDataValueType.HorizontalForce,
          GraphDataValueType.XYZStrainX,
          GraphDataValueType.XYZStrainY,
        }}
      };

        /// <summary>
        /// With an editable title, the text box, an optional label holding the title type's
        /// description in parentheses, and a separator are added first, ahead of any items a
        /// derived constructor adds.
        /// </summary>
        protected AggregatedEnumMenuBase(bool containsEditableTitle, Enum titleLabelType = null)
        {
            // The check margin is shown because menu items are used as check marks; the image
            // margin stays hidden.
            ShowCheckMargin = true;
            ShowImageMargin = false;
            ShowItemToolTips = false;

            if (containsEditableTitle)
            {
                _editableTitleTxtBox = AddNewTextBox();

                if (titleLabelType != null)
                    AddNewLabel("(" + titleLabelType.GetDescription() + ")");

                AddNewSeparator();
            }
        }

        protected ToolStripTextBox EditableTitleTxtBox { get { return _editableTitleTxtBox; } }

        protected void AddNewSeparator() { Items.Add(CreateSeparator()); }

        /// <summary>
        /// The text box gets the same handlers as value-input combo boxes, so losing focus reports
        /// the edit as a click.
        /// </summary>
        protected ToolStripTextBox AddNewTextBox()
        {
            var textBox = CreateTextBox();
            RegisterInteractivityEvents(textBox);
            Items.Add(textBox);
            return textBox;
        }

        protected ToolStripLabel AddNewLabel(string text) { return AddNewLabel(null, text); }

        protected ToolStripLabel AddNewLabel(Enum labelType, string text)
        {
            var label = CreateLabel(labelType, text);
            Items.Add(label);
            return label;
        }

        protected ToolStripMenuItem AddNewMenuItem(Enum itemType) { return AddNewMenuItem(itemType, ""); }

        protected ToolStripMenuItem AddNewMenuItem(Enum itemType, string suffix)
        {
            return AddNewMenuItem(itemType, suffix, Items);
        }

        /// <summary>
        /// DropDownItemClicked is forwarded to OnItemClicked, so a click on an entry nested in this
        /// item's drop-down also raises this menu's ItemClicked.
        /// </summary>
        protected ToolStripMenuItem AddNewMenuItem(Enum itemType, string suffix, ToolStripItemCollection destinationMenu)
        {
            var menuItem = CreateMenuItem(itemType, suffix);
            menuItem.DropDownItemClicked += (s, e) => OnItemClicked(e);
            destinationMenu.Add(menuItem);
            return menuItem;
        }

        /// <summary>
        /// The label and the combo box both carry boxType as their tag. The label text is the
        /// description followed by a colon.
        /// </summary>
        protected ToolStripComboBox AddNewLabeledComboBox(Enum boxType, bool usedForValueInput, bool zeroOnly = false)
        {
            AddNewLabel(boxType, boxType.GetDescription() + ":");

            var comboBox = CreateComboBox(boxType, usedForValueInput, zeroOnly);

            // Value-input boxes report when they lose focus or Return closes the menu. List-only
            // boxes report on every selection change, but only while the menu is visible, so
            // filling them before showing raises no click.
            if (usedForValueInput)
                RegisterInteractivityEvents(comboBox);
            else
                comboBox.SelectedIndexChanged += (s, e) => { if (Visible) comboBox.PerformClick(); };

            Items.Add(comboBox);
            return comboBox;
        }

        private void RegisterInteractivityEvents(ToolStripControlHost item)
        {
            // PerformClick raises the item's click, which reaches handlers of this menu's
            // ItemClicked.
            item.LostFocus += (s, e) => item.PerformClick();
            item.KeyDown += (s, e) => { if (e.KeyCode == Keys.Return) Close(); };
        }



        /// <summary>
        /// Adds one top-level menu item for each flag that FlagEnumHelpers.EnumerateFlags returns
        /// for itemTypes.
        /// </summary>
        protected ToolStripMenuItem[] AddNewMenuItems(Enum itemTypes)
        {
            return FlagEnumHelpers.EnumerateFlags(itemTypes, true).Select(AddNewMenuItem).ToArray();
        }

        /// <summary>
        /// Four or fewer types are appended flat. With more, they are grouped through
        /// GraphDataSubmenuMapper in submenu enum order. The returned array holds only the value
        /// entries, not the submenu headers.
        /// </summary>
        protected ToolStripMenuItem[] AddNewGraphDataMenuItems(IList<GraphDataValueType> itemTypes)
        {
            if (itemTypes.Count <= 4)
                return AddNewGraphDataMenuItems(itemTypes, Items);

            var addedMenus = new List<ToolStripMenuItem>();
            foreach (ContextMenuGraphDataSubmenuType submenuType in Enum.GetValues(typeof(ContextMenuGraphDataSubmenuType)))
            {
                // Intersect keeps the table's order rather than the caller's and drops duplicates.
                // For example, two requested position types yield a two-entry submenu, while a
                // lone Temperature becomes a top-level item.
                var submenuItems = GraphDataSubmenuMapper[submenuType].Intersect(itemTypes).ToArray();
                if (submenuItems.Length == 0) continue;

                // A group with one matching type gets no submenu; its single entry is added at top
                // level.
                if (submenuItems.Length == 1)
                {
                    var singleMenuItems = AddNewGraphDataMenuItems(submenuItems, Items);
                    addedMenus.AddRange(singleMenuItems);
                    continue;
                }

                var submenu = AddNewMenuItem(submenuType);
                // While the drop-down is open the parent menu does not close on its own, and while
                // the pointer is over the drop-down the drop-down does not close either. This
                // allows several entries to be toggled in one visit.
                submenu.DropDownOpened += (s, e) => AutoClose = false;
                submenu.DropDownClosed += (s, e) => AutoClose = true;
                submenu.DropDown.MouseEnter += (s, e) => submenu.DropDown.AutoClose = false;
                submenu.DropDown.MouseLeave += (s, e) => submenu.DropDown.AutoClose = true;

                var menuItems = AddNewGraphDataMenuItems(submenuItems, submenu.DropDownItems);
                addedMenus.AddRange(menuItems);
            }
            return addedMenus.ToArray();
        }

        protected ToolStripMenuItem[] AddNewGraphDataMenuItems(IList<GraphDataValueType> itemTypes,
            ToolStripItemCollection destinationMenu)
        {
            var addedMenus = new List<ToolStripMenuItem>();
            foreach (var itemType in itemTypes)
            {
                // The entry text is the type's description, a space, then the quantity
                // description, and the tag is the value type itself.
                var menuItem = AddNewMenuItem(itemType, " " + itemType.GetValueQuantityDescription(), destinationMenu);
                addedMenus.Add(menuItem);
            }
            return addedMenus.ToArray();
        }

        protected ToolStripMenuItem[] AddNewMenuItems<EnumT>() where EnumT : struct, IConvertible
        {
            return AddNewMenuItems<EnumT>(Items);
        }

        /// <summary>
        /// Adds one item per value of EnumT in Enum.GetValues order, which is sorted by underlying
        /// value. A non-enum struct argument throws ArgumentException.
        /// </summary>
        protected ToolStripMenuItem[] AddNewMenuItems<EnumT>(ToolStripItemCollection destinationMenu)
            where EnumT : struct, IConvertible
        {
            var enumType = typeof(EnumT);
            if (!enumType.IsEnum)
                throw new ArgumentException("EnumT must be an enumerated type.");

            var addedMenus = new List<ToolStripMenuItem>();
            foreach (Enum itemType in Enum.GetValues(enumType))
            {
                // The zero value is skipped, so a member such as a none value never becomes a menu
                // entry.
                if (Convert.ToInt64(itemType) == 0) continue;

                var menuItem = AddNewMenuItem(itemType,"", destinationMenu);
                addedMenus.Add(menuItem);
            }
            return addedMenus.ToArray();
        }

        /// <summary>
        /// Adds a label and combo box pair for each flag returned by FlagEnumHelpers.EnumerateFlags
        /// for boxTypes, in that order.
        /// </summary>
        protected ToolStripComboBox[] AddNewComboBoxes(Enum boxTypes, bool usedForValueInput, bool zeroOnly = false)
        {
            return FlagEnumHelpers.EnumerateFlags(boxTypes, true).Select(
                boxType => AddNewLabeledComboBox(boxType, usedForValueInput, zeroOnly)).ToArray();
        }

        #endregion

        #region Creator Methods...

        private static ToolStripSeparator CreateSeparator() { return new ToolStripSeparator(); }

        private static ToolStripTextBox CreateTextBox()
        {
            // Limits the editable title to 24 characters.
            return new ToolStripTextBox
            {
                MaxLength = 24,
                BorderStyle = BorderStyle.FixedSingle,
                TextAlign = System.Drawing.ContentAlignment.MiddleLeft
            };
        }

        private static ToolStripLabel CreateLabel(Enum labelType, string text)
        {
            return new ToolStripLabel(text)
            {
                Tag = labelType
            };
        }

        private static ToolStripMenuItem CreateMenuItem(Enum itemType, string suffix)
        {
            return new ToolStripMenuItem(itemType.GetDescription() + suffix)
            {
                Tag = itemType
            };
        }

        private static ToolStripComboBox CreateComboBox(Enum boxType, bool usedForValueInput, bool zeroOnly)
        {
            // Value-input boxes are editable so a number can be typed; other boxes only allow
            // picking an entry.
            var box = new ToolStripComboBox
            {
                Tag = boxType,
                DropDownStyle = usedForValueInput ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList,
            };

            if (usedForValueInput)
            {
                // zeroOnly offers only "0" as a preset. Otherwise the presets run from 1 to 1000.
                // List-only boxes start empty and are filled later by UpdateDisplayedValueItems.
                if (zeroOnly)
                {
                    box.Items.Add("0");
                }
                else
                {
                    box.Items.Add("1");
                    box.Items.Add("2");
                    box.Items.Add("5");
                    box.Items.Add("10");
                    box.Items.Add("20");
                    box.Items.Add("30");
                    box.Items.Add("50");
                    box.Items.Add("100");
                    box.Items.Add("200");
                    box.Items.Add("500");
                    box.Items.Add("1000");
                }
            }

            return box;
        }

        #endregion

        #region Private Methods...

        /// <summary>
        /// A null tag throws. Enum Equals needs both the same type and the same value, so equal
        /// numbers from different enums do not match.
        /// </summary>
        private ControlT GetItemOrNull<ControlT>(object tagValue) where ControlT : ToolStripItem
        {
            if (tagValue == null) { throw new ArgumentNullException("tagValue"); }

            var items =
                GetItemsOfType<ControlT>().Where(item => item.Tag != null && item.Tag.Equals(tagValue)).ToArray();

            // More than one match throws even though a result exists, so tags must be unique
            // within each control type.
            if (items.Length > 1) { throw new ArgumentException("Unique control with the specified type and tag has not been found."); }
            if (items.Length == 0) return null;

            return items[0];
        }

        private IEnumerable<ControlT> GetItems<ControlT>(Type tagType) where ControlT : ToolStripItem
        {
            if (tagType == null) throw new ArgumentNullException("tagType");

            // Items with a null tag, such as separators, the title text box and plain labels, are
            // never returned.
            return GetItemsOfType<ControlT>().Where(item => item.Tag != null && item.Tag.GetType() == tagType);
        }

        private IEnumerable<ControlT> GetItemsOfType<ControlT>() where ControlT : ToolStripItem
        {
            return GetAllCollectionItems(Items).OfType<ControlT>();
        }



        #endregion
    }
}
