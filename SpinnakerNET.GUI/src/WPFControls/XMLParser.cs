using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SpinnakerNET.GenApi;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using log4net;
using System.Threading;
using System.ComponentModel;
using Visibility = System.Windows.Visibility;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Class that is responsible for reading the GUI XML file
    /// and creating/connecting controls to GenICam interface.
    /// </summary>
    internal class XMLParser : IXMLParser, IDisposable
    {
        #region definitions
        private static readonly ILog log = LogManager.GetLogger(typeof(XMLParser));
        private bool _disposed = false;
        private bool _debugModeEnabled = false;
        /// <summary>
        /// Value set in UI file (xml) for displaying setup GUI controls.
        /// Greater the value set then more precise representation of the value. (e.g. 3dp -> 1.234)
        /// </summary>
        int _decimalPlaces = 2;
        private bool _parsingcompleted = false;
        private string _serialNumber = "";

        // Serial number used for log entries; followed by a space if we have a valid serial number
        internal string FormatedSerialNumber => String.IsNullOrEmpty(_serialNumber) ? "" : $"[SN:{_serialNumber}] ";

        /// <summary>
        /// Event handler for "Create Controls" Completion
        /// </summary>
        public event GUICreationCompleted GUICompletedEventCallback;

        /// <summary>
        /// Delegate to define the event handler signature for "Create Controls Completed" event.
        /// </summary>
        public delegate void GUICreationCompleted();

        /// <summary>
        /// Data structure to represent a widget. 
        /// </summary>
        public class ControlInformationStruct
        {
            /// <summary>
            /// Associated widget type (e.g. Table)
            /// </summary>
            public ControlType ControlType;
            /// <summary>
            /// Connecting XML element.
            /// </summary>
            public XMLXElementHelper XMLElement;

        }

        /// <summary>
        /// Data structure to represent a Dialog.
        /// </summary>
        internal class DialogHelper
        {
            /// <summary>
            /// Flag to indicate whether to use default title for the dialog.
            /// </summary>
            public bool UseDefaultTitle = true;
            /// <summary>
            /// Flag to indicate whether to use default width for dialog.
            /// </summary>
            public bool UseDefaultWidth = true;
            /// <summary>
            /// Flag to indicate whether to use default height for dialog.
            /// </summary>
            public bool UseDefaultHeight = true;
            /// <summary>
            /// Title text to display.
            /// </summary>
            public string Title = String.Empty;
            /// <summary>
            /// Specified width of the dialog.
            /// </summary>
            public int Width = 0;
            /// <summary>
            /// Specified height of the dialog.
            /// </summary>
            public int Height = 0;
            /// <summary>
            /// Specified ControlID for the dialog.
            /// </summary>
            public string ControlID = String.Empty;
            /// <summary>
            /// Specified child ControlID for the dialog.
            /// </summary>
            public string ChildID = String.Empty;
        }

        // Custom multikey dictionary with two keys
        // allows all of the values in the dictionary to
        // be indexed based on two different values
        // needed if we ever need to create controls not connected to cameras.
        internal class MultikeyDictionary<K1, K2, V> : Dictionary<KeyValuePair<K1, K2>, V>
        {
            /// <summary>
            /// The two keys form a single KeyValuePair key, so a lookup must supply both keys in
            /// the same order.
            /// </summary>
            public V this[K1 index1, K2 index2]
            {
                get { return this[new KeyValuePair<K1, K2>(index1, index2)]; }
                set { this[new KeyValuePair<K1, K2>(index1, index2)] = value; }
            }

            public bool Remove(K1 index1, K2 index2)
            {
                return this.Remove(new KeyValuePair<K1, K2>(index1, index2));
            }

            /// <summary>
            /// new hides the base Add method. Calls made through a base-class reference bypass this
            /// overload.
            /// </summary>
            public new void Add(K1 index1, K2 index2, V value)
            {
                this.Add(new KeyValuePair<K1, K2>(index1, index2), value);
            }
        }

        /// <summary>
        /// Data structure to represent a control.
        /// </summary>
        internal class XMLXElementHelper
        {
            /// <summary>
            /// Flag to determine whether given control will show content.
            /// </summary>
            public Visibility ContentVisibility;
            /// <summary>
            /// Flag to determine whether given control will show the unit (e.g. dB)
            /// </summary>
            public Visibility UnitLabelVisibility;
            /// <summary>
            /// Flag to determine whether given control will show the editbox.
            /// </summary>
            public Visibility EditBoxVisibility;
            /// <summary>
            /// Flag to determine whether given control will display the slider control
            /// </summary>
            public Visibility SliderVisibility;
            /// <summary>
            /// Element stores the XML representation of the widget.
            /// </summary>
            XElement element;

            bool IsContainerControl;

            ControlType controlType;

            public List<string> EssentialChildrenList { get; set; }

            #region Helper Variables
            /// <summary>
            /// Specify if use default Minimum control size.
            /// </summary>
            public bool UseDefaultMinSize = true;

            /// <summary>
            /// Specify if use default Maximum control size.
            /// </summary>
            public bool UseDefaultMaxSize = true;

            /// <summary>
            /// Specify if use default Name label (control name label)
            /// </summary>
            public bool UseDefaultControlNameLabel = true;

            /// <summary>
            /// Specify if use default ToolTip.
            /// </summary>
            public bool UseDefaultToolTip = true;

            /// <summary>
            /// Specify if use default Unit label.
            /// </summary>
            public bool UseDefaultUnitLabel = true;

            /// <summary>
            /// Specify if use default label (name label) visibility.
            /// </summary>
            public bool UseDefaultNameLabelVisibility = true;

            /// <summary>
            /// Specify if use default unit label visibility
            /// </summary>
            public bool UseDefaultUnitLabelVisibility = true;

            /// <summary>
            /// Specify if use default visibility for the editbox
            /// </summary>
            public bool UseDefaultEditBoxVisibility = true;

            /// <summary>
            /// Specify if use default visibility for the slider
            /// </summary>
            public bool UseDefaultSliderVisibility = true;

            /// <summary>
            /// Specify if use default control visibility (widget visibility)
            /// </summary>
            public bool UseDefaultControlVisibility = true;

            /// <summary>
            /// Specify if use default control minimum size requirement (in X and Y)
            /// </summary>
            public bool UseDefaultControlMinSize = true;

            /// <summary>
            /// Specify if use default control maximum size requirement (in X and Y)
            /// </summary>
            public bool UseDefaultControlMaxSize = true;

            /// <summary>
            /// Specify if use default control width.
            /// </summary>
            public bool UseDefaultControlWidth = true;

            /// <summary>
            /// Specify if use default control height.
            /// </summary>
            public bool UseDefaultControlHeight = true;

            /// <summary>
            /// Specify if use default label minimum width (width of the name label)
            /// </summary>
            public bool UseDefaultMinLabelWidth = true;

            /// <summary>
            /// Specify if use default label maximum width (width of the name label)
            /// </summary>
            public bool UseDefaultMaxLabelWidth = true;

            /// <summary>
            /// Specify if use default Editbox width requirement
            /// </summary>
            public bool UseDefaultMinEditBoxWidth = true;

            /// <summary>
            /// Specify if use default Editbox witdth requirement
            /// </summary>
            public bool UseDefaultMaxEditBoxWidth = true;

            /// <summary>
            /// Specify the On/Off Checkbox controls's group collapsibility.
            /// </summary>
            public bool OnOffCheckBoxCollapsible = false;

            /// <summary>
            /// Specify the Auto Combobox controls's group collapsibility.
            /// </summary>
            public bool AutoComboBoxCollapsible = false;

            /// <summary>
            /// Specify the default margin to use in and around the widget.
            /// </summary>
            public bool UseDefaultMargin = true;

            /// <summary>
            /// Specify the default widget refresh rate.
            /// </summary>
            public bool UseDefaultRefreshTime = true;

            /// <summary>
            /// Margin to use in and around the widget.
            /// </summary>
            public int Margin = 3;

            /// <summary>
            /// Refresh time to update the widget's value.
            /// </summary>
            public int RefreshTime = 0;

            /// <summary>
            /// Minimum size requirements for the widget (in X and Y)
            /// </summary>
            public int MinControlWidth = 0;

            /// <summary>
            /// Minimum size requirements for the widget (in X and Y)
            /// </summary>
            public int MinControlHeight = 0;

            /// <summary>
            /// Maximum size requirements for the widget (in X and Y)
            /// </summary>
            public int MaxControlWidth = 0;

            /// <summary>
            /// Maximum size requirements for the widget (in X and Y)
            /// </summary>
            public int MaxControlHeight = 0;

            /// <summary>
            /// Width of the widget.
            /// </summary>
            public int ControlWidth = 0;

            /// <summary>
            /// Height of the widget.
            /// </summary>
            public int ControlHeight = 0;

            /// <summary>
            /// Minimum allowable width for the label.
            /// </summary>
            public double MinLabelWidth = 0;

            /// <summary>
            /// Maximum allowable width for the label.
            /// </summary>
            public double MaxLabelWidth = 0;

            /// <summary>
            /// Minimum allowable width for the editbox.
            /// </summary>
            public double MinEditBoxWidth = 0;

            /// <summary>
            /// Maximum allowable width for the editbox.
            /// </summary>
            public double MaxEditBoxWidth = 0;

            /// <summary>
            /// Camera GenICam SFNC name (nodemap name) to attach the widget to.
            /// </summary>
            public string PropertyToControl = "";

            /// <summary>
            /// Tooltip to show when the user hovers over the label.
            /// </summary>
            public string Tooltip = "";

            /// <summary>
            /// Unique user-defined identifier for this widget.
            /// </summary>
            public string ControlID = "";

            /// <summary>
            /// Given widget's GenICam SFNC name (nodemap node name) or GUI label text.
            /// </summary>
            public string ControlNameLabel = "";

            /// <summary>
            /// Flag to determine whether this widget is the root container (set RootContainer=true in GUI XML)
            /// </summary>
            public bool IsRootContainer = false;

            /// <summary>
            /// Flag to set if the name label should display in Bold.
            /// </summary>
            public bool NameLabelBoldness = false;

            /// <summary>
            /// Use Default decimal place (as specified in the configuration file)
            /// </summary>
            public bool UseDefaultDecimalPlaces = true;

            /// <summary>
            /// Number of decimal places.
            /// </summary>
            public int DecimalPlaces = 2;

            /// <summary>
            /// Use default Content visibility (widget's content visibility -- as oppposed to the entire widget visibility)
            /// </summary>
            public bool UseDefaultContentVisibility = true;

            /// <summary>
            /// Flag to specify whether the user wants the label to be on the left or not.
            /// </summary>
            public bool LabelAppearLeft = false;

            /// <summary>
            /// Flag to specify the widget's editbox (if exists) to only show integer.
            /// </summary>
            public bool IntegerOnly = false;

            /// <summary>
            /// "On" node name in GenICam SFNC for the Checkbox control
            /// </summary>
            public string OnOffNodeName = "";

            /// <summary>
            /// "Auto" node name in GenICam SFNC for the Checkbox control
            /// </summary>
            public string AutoModeName = "";

            /// <summary>
            /// Unit label to show afterwards value (e.g. dB)
            /// </summary>
            public string UnitLabel = "";

            /// <summary>
            /// Range minimum value for the widget's value
            /// </summary>
            public double RangeMin = 0;

            /// <summary>
            /// Range maximum value for the widget's value
            /// </summary>
            public double RangeMax = 0;

            /// <summary>
            /// Use default range minimum requirement.
            /// </summary>
            public bool UseDefaultRangeMin = true;

            /// <summary>
            /// Use default range maximum requirement.
            /// </summary>
            public bool UseDefaultRangeMax = true;

            /// <summary>
            /// Specify the widget's name label to appear on top
            /// </summary>
            public bool LabelAppearOnTop = false;

            /// <summary>
            /// Specify the widget's name label to appear at the bottom
            /// </summary>
            public bool LabelAppearOnBottom = false;

            /// <summary>
            /// Specify the widget's slider to appear at the left 
            /// </summary>
            public bool SliderAppearLeft = false;

            /// <summary>
            /// Specify the widget's slider to appear at the right
            /// </summary>
            public bool SliderAppearRight = false;

            /// <summary>
            /// Use default widget layout position.
            /// </summary>
            public bool UseDefaultLayoutPosition = true;

            /// <summary>
            /// GenICam SFNC name for the lower limit value (when the property uses lower and upper limit node) 
            /// </summary>
            public string LowerLimitNodeName = "";

            /// <summary>
            /// GenICam SFNC name for the upper limit value (when the property uses lower and upper limit node) 
            /// </summary>
            public string UpperLimitNodeName = "";

            /// <summary>
            /// User-specified label for the button control (instead of just showing value)
            /// </summary>
            public string ButtonLabel = "";

            /// <summary>
            /// Use default Button Control Label
            /// </summary>
            public bool UseDefaultButtonLabel = true;

            //container
            /// <summary>
            /// If the widget is a container widget, specifies the number of rows.
            /// </summary>
            public int NumOfRows = 1;

            /// <summary>
            /// If the widget is a container widget, specifies the number of columns.
            /// </summary>
            public int NumOfColumns = 1;

            /// <summary>
            /// If a container widget, specifies the rows to span by children (setup as RowSpan)
            /// </summary>
            public int RowSpan = 1;

            /// <summary>
            /// If a container widget,  specifies the columns to span by children (setup as ColSpan)
            /// </summary>
            public int ColumnSpan = 1;

            /// <summary>
            /// If a container widget, List of children (child widgets)
            /// </summary>
            public List<string> ChildrenList = new List<string>();

            /// <summary>
            /// If a container widget, list of position (for each child widgets)
            /// </summary>
            public List<ItemPosition> ChildPositionList = new List<ItemPosition>();

            /// <summary>
            /// Column width list for each columns (does not apply to table container)
            /// </summary>
            public Dictionary<int, string> ColWidths = new Dictionary<int, string>();

            /// <summary>
            /// // Row height list for each rows (does not apply to table container)
            /// </summary>
            public Dictionary<int, string> RowHeights = new Dictionary<int, string>();

            /// <summary>
            /// Child HorizontalAlignment component (only applies to table container)
            /// </summary>
            public List<HorizontalAlignment> cellHorizontalAlignmentStringList = new List<HorizontalAlignment>();

            /// <summary>
            /// Child VerticalAlignment component (only applies to table container)
            /// </summary>
            public List<VerticalAlignment> cellVerticalAlignmentStringList = new List<VerticalAlignment>();

            /// <summary>
            /// Specifies the name label control visibility.
            /// </summary>
            public Visibility NameLabelVisibility = Visibility.Visible;

            /// <summary>
            /// Specifies the widget control visibility.
            /// </summary>
            public Visibility ControlVisibility = Visibility.Visible;

            /// <summary>
            /// List of other depending controls (so it would be disabled or enabled if the parent control changes)
            /// </summary>
            public List<string> DependencyList = new List<string>();

            /// <summary>
            /// Column span of each child widget.
            /// </summary>
            public List<int> ColumnSpanList = new List<int>();

            /// <summary>
            /// Row span of each child widget.
            /// </summary>
            public List<int> RowSpanList = new List<int>();

            /// <summary>
            /// True if the user wants a visible border on a container widget.
            /// </summary>
            public bool ShowBorder = false;

            /// <summary>
            /// True if the user wants a gridline on a container widget.
            /// </summary>
            public bool ShowGridLine = false;

            /// <summary>
            /// If a Tab Control, list of tabs to hold children widgets
            /// </summary>
            public List<string> TabNameList = new List<string>();

            /// <summary>
            /// If a Tab Control, list of children IDs.
            /// </summary>
            public List<int> TabIndexList = new List<int>();

            /// <summary>
            /// Tab panel orientation (how the tab should appear).
            /// </summary>
            public Dock TabOrientation = Dock.Left;

            /// <summary>
            /// Use default Tab orientation
            /// </summary>
            public bool UseDefaultTabOrientation = true;

            /// <summary>
            /// If a stackpanel container, specifies the stackpanel orientation (layout orientation of the child widgets)
            /// </summary>
            public Orientation LayoutOrientation = Orientation.Vertical;

            /// <summary>
            /// Use default orientation -- any child widgets attached to this orientateion arranged depending on the order specified.
            /// </summary>
            public bool UseDefaultLayoutOrientation = true;

            /// <summary>
            /// Node name that determines the selector (available whenever the selector node index (enum) changes)
            /// </summary>
            public string SelectorEnumNodeName = String.Empty;

            /// <summary>
            /// Node name that attaches to the node if the parent selecting feature is enabled.
            /// </summary>
            public string SelectorEnableNodeName = String.Empty;

            /// <summary>
            /// Flag to specify whether a control is an essential control.
            /// </summary>
            public bool IsEssential = true;

            /// <summary>
            /// Flag to specify Tx node name.
            /// </summary>
            public string TxNodeName = "";

            /// <summary>
            /// Flag to specify Rx node name.
            /// </summary>
            public string RxNodeName = "";
            #endregion

            /// <summary>
            /// Only table, stackpanel and tab are treated as containers. Their row, column, child
            /// and tab settings are read only for these types.
            /// </summary>
            public XMLXElementHelper(XElement element, ControlType elementControlType)
            {
                this.element = element;
                controlType = elementControlType;

                if (controlType == ControlType.table ||
                    controlType == ControlType.stackpanel ||
                    controlType == ControlType.tab)
                {
                    IsContainerControl = true;
                }
            }

            public void ParseXElements()
            {
                DateTime Start = DateTime.Now;

                if (element == null)
                {
                    // This throws on helpers built with a null element, such as the placeholders
                    // made in CreateDummyControl. Those helpers must never be parsed.
                    throw new Exception("XElement is null. Aborting!");
                }

                try
                {
                    // A missing attribute throws a NullReferenceException, which is swallowed
                    // here, leaving IsRootContainer false.
                    if (element.Attribute("RootContainer").Value.ToString().ToLower().Contains("true"))
                    {
                        IsRootContainer = true;
                    }
                }
                catch (Exception) { }

                XElement elem = element.Element("NodeToControl");
                if (elem != null)
                {
                    PropertyToControl = elem.Value;
                }


                if (IsContainerControl)
                {
                    // Table, Stack Container
                    // uses RowCount and Column element

                    // row count
                    elem = element.Element("RowCount");
                    if (elem != null)
                    {
                        // A failed TryParse writes 0 to the field, so a malformed RowCount gives 0
                        // rows rather than the default of 1.
                        if (!Int32.TryParse(elem.Value, out NumOfRows)) { }
                    }
                    else
                    {
                        try
                        {
                            if (element.Attribute("RowCount") != null)
                            {
                                if (!Int32.TryParse(element.Attribute("RowCount").Value, out NumOfRows)) { }
                            }
                        }
                        catch (Exception) { }
                    }

                    // column count
                    elem = element.Element("ColumnCount");
                    if (elem != null)
                    {
                        if (!Int32.TryParse(elem.Value, out NumOfColumns)) { }
                    }
                    else
                    {
                        try
                        {
                            if (element.Attribute("ColumnCount") != null)
                            {
                                if (!Int32.TryParse(element.Attribute("ColumnCount").Value, out NumOfColumns)) { }
                            }
                        }
                        catch (Exception) { }
                    }

                    // container border
                    elem = element.Element("BorderShow");
                    if (elem != null)
                    {
                        if (!Boolean.TryParse(elem.Value, out ShowBorder)) { }
                    }
                    else
                    {
                        try
                        {
                            if (element.Attribute("BorderShow") != null)
                            {
                                if (!Boolean.TryParse(element.Attribute("BorderShow").Value, out ShowBorder)) { }
                            }
                        }
                        catch (Exception) { }
                    }

                    // table container gridline
                    elem = element.Element("GridLineShow");
                    if (elem != null)
                    {
                        if (!Boolean.TryParse(elem.Value, out ShowGridLine)) { }
                    }
                    else
                    {
                        try
                        {
                            if (element.Attribute("GridLineShow") != null)
                            {
                                if (!Boolean.TryParse(element.Attribute("GridLineShow").Value, out ShowGridLine)) { }
                            }
                        }
                        catch (Exception) { }
                    }

                    // children
                    if (element.Elements("Children") != null)
                    {
                        var values = element.Elements("Children").Elements("Child");
                        if (values != null)
                        {
                            for (int i = 0; i < values.Count(); i++)
                            {
                                XElement e = values.ElementAt(i);
                                string childControlID = "";
                                string childHorizontalAlignment = "";
                                string childVerticalAlignment = "";
                                int childTabIndex = 0;
                                // The span fields act as scratch values for each child and are
                                // reset to 1 here. After the loop they hold the last child's
                                // spans.
                                RowSpan = 1;
                                ColumnSpan = 1;

                                try
                                {
                                    childControlID = e.Attribute("id").Value;
                                }
                                catch (Exception)
                                {
                                    // Every Child must carry an id attribute, and a missing one
                                    // aborts parsing of the whole container.
                                    throw new ArgumentException($"No ControlID defined for {PropertyToControl}. {element.ToString()}");
                                }

                                try
                                {
                                    childHorizontalAlignment = e.Attribute("HorizontalAlignment").Value;
                                }
                                catch (Exception) { }

                                try
                                {
                                    childVerticalAlignment = e.Attribute("VerticalAlignment").Value;
                                }
                                catch (Exception) { }

                                Int32 childRowIndex = 0;
                                Int32 childColumnIndex = 0;

                                try
                                {
                                    // If RowIndex is missing, ColumnIndex is never read and both
                                    // stay 0. Only a table treats the missing value as an error.
                                    Int32.TryParse(e.Attribute("RowIndex").Value, out childRowIndex);
                                    Int32.TryParse(e.Attribute("ColumnIndex").Value, out childColumnIndex);
                                }
                                catch (Exception)
                                {
                                    if (ControlType.table == controlType)
                                    {
                                        throw new ArgumentException($"No RowIndex/ColumnIndex defined for {PropertyToControl}. {element.ToString()}");
                                    }
                                }

                                if (childHorizontalAlignment != null && childHorizontalAlignment.Length > 0)
                                {
                                    try
                                    {
                                        HorizontalAlignment halign = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), childHorizontalAlignment);
                                        cellHorizontalAlignmentStringList.Add(halign);
                                    }
                                    catch (Exception)
                                    {
                                        // A horizontal alignment that is given but unrecognised
                                        // falls back to Center, while an absent one defaults to
                                        // Stretch. Vertical alignment defaults to Center in both
                                        // cases.
                                        cellHorizontalAlignmentStringList.Add(HorizontalAlignment.Center);
                                    }
                                }
                                else
                                {
                                    cellHorizontalAlignmentStringList.Add(HorizontalAlignment.Stretch);
                                }

                                if (childVerticalAlignment != null && childVerticalAlignment.Length > 0)
                                {
                                    try
                                    {
                                        VerticalAlignment valign = (VerticalAlignment)Enum.Parse(typeof(VerticalAlignment), childVerticalAlignment);
                                        cellVerticalAlignmentStringList.Add(valign);
                                    }
                                    catch (Exception)
                                    {
                                        cellVerticalAlignmentStringList.Add(VerticalAlignment.Center);
                                    }
                                }
                                else
                                {
                                    cellVerticalAlignmentStringList.Add(VerticalAlignment.Center);
                                }

                                try
                                {
                                    // A missing TabIndex is fatal only for a tab container. Other
                                    // containers use tab index 0.
                                    Int32.TryParse(e.Attribute("TabIndex").Value, out childTabIndex);
                                }
                                catch (Exception ex)
                                {
                                    if (ControlType.tab == controlType)
                                    {
                                        log.Error($"Problem parsing TabIndex attribute for {childControlID} in {element.ToString()}", ex);
                                        throw new Exception($"Problem parsing TabIndex attribute for {childControlID} in {element.ToString()}");
                                    }
                                }

                                string rspan = string.Empty;
                                string cspan = string.Empty;
                                try
                                {
                                    rspan = e.Attribute("RowSpan").Value;
                                }
                                catch (Exception) { }

                                try
                                {
                                    cspan = e.Attribute("ColumnSpan").Value;
                                }
                                catch (Exception) { }

                                if (rspan != string.Empty)
                                {
                                    // A span that fails to parse becomes 0, because TryParse
                                    // writes 0 on failure.
                                    Int32.TryParse(rspan, out RowSpan);
                                }

                                if (cspan != string.Empty)
                                {
                                    Int32.TryParse(cspan, out ColumnSpan);
                                }

                                // The per-child lists are appended in the same order, so a given
                                // index refers to the same child in every list.
                                TabIndexList.Add(childTabIndex);

                                ChildPositionList.Add(new ItemPosition(childRowIndex, childColumnIndex));
                                ChildrenList.Add(childControlID);

                                // Check if the child is essential to the main control or if it is a sub control.
                                if (EssentialChildrenList == null)
                                {
                                    EssentialChildrenList = new List<string>();
                                }

                                elem = e.Element("IsEssential");
                                if (elem != null)
                                {
                                    // Any value containing "true" marks the child as essential.
                                    // The list never holds duplicate IDs.
                                    if (elem.Value.ToString().ToLower().Contains("true"))
                                    {
                                        if (!EssentialChildrenList.Contains(childControlID))
                                        {
                                            EssentialChildrenList.Add(childControlID);
                                        }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        if (e.Attribute("IsEssential").Value.ToString().ToLower().Contains("true"))
                                        {
                                            if (!EssentialChildrenList.Contains(childControlID))
                                            {
                                                EssentialChildrenList.Add(childControlID);
                                            }
                                        }
                                    }
                                    catch (Exception) { }
                                }

                                RowSpanList.Add(RowSpan);
                                ColumnSpanList.Add(ColumnSpan);
                            }

                        }
                    }
                    try
                    {
                        var values = element.Elements("ColumnWidth");
                        if (values != null)
                        {
                            for (int i = 0; i < values.Count(); i++)
                            {
                                XElement e = values.ElementAt(i);
                                string columIndex = e.Attribute("ColumnIndex").Value;
                                string width = e.Value.ToString();
                                Int32 column = 0;
                                if (Int32.TryParse(columIndex, out column))
                                {
                                    // A repeated ColumnIndex makes Add throw. The catch then skips
                                    // the rest of the ColumnWidth entries.
                                    ColWidths.Add(column, width);
                                }
                            }
                        }
                    }
                    catch (Exception) { }

                    try
                    {
                        var values = element.Elements("RowHeight");
                        if (values != null)
                        {
                            for (int i = 0; i < values.Count(); i++)
                            {
                                XElement e = values.ElementAt(i);
                                string rowIndex = e.Attribute("RowIndex").Value;
                                string height = e.Value.ToString();
                                Int32 row = 0;
                                if (Int32.TryParse(rowIndex, out row))
                                {
                                    RowHeights.Add(row, height);
                                }
                            }
                        }
                    }
                    catch (Exception) { }

                    // tab orientation
                    elem = element.Element("TabOrientation");
                    if (elem != null)
                    {
                        // An unrecognised TabOrientation value is not caught here and propagates
                        // out of ParseXElements.
                        TabOrientation = (Dock)Enum.Parse(typeof(Dock), elem.Value);
                        UseDefaultTabOrientation = false;
                    }

                    // tabs
                    if (element.Elements("Tabs") != null)
                    {
                        var values = element.Elements("Tabs").Elements("Tab");
                        if (values != null)
                        {
                            for (int i = 0; i < values.Count(); i++)
                            {
                                XElement e = values.ElementAt(i);
                                string name = e.Value;
                                TabNameList.Add(name);
                            }
                        }
                    }

                    elem = element.Element("ContentOrientation");

                    if (elem != null && elem.Value.Length > 0)
                    {
                        // content orientation
                        try
                        {
                            LayoutOrientation = (Orientation)Enum.Parse(typeof(Orientation), elem.Value);
                            UseDefaultLayoutOrientation = false;
                        }
                        catch (Exception) { };
                    }
                }


                elem = element.Element("UnitLabel");
                if (elem != null && elem.Value.Length > 0)
                {
                    UseDefaultUnitLabel = false;
                    UnitLabel = elem.Value;
                }

                elem = element.Element("UnitLabelVisibility");
                if (elem != null && elem.Value.Length > 0)
                {
                    try
                    {
                        UnitLabelVisibility = (Visibility)Enum.Parse(typeof(Visibility), elem.Value);
                        UseDefaultUnitLabelVisibility = false;
                    }
                    catch (Exception) { }
                }

                elem = element.Element("EditBoxVisibility");
                if (elem != null && elem.Value.Length > 0)
                {
                    // Unlike SliderVisibility below, a value that fails to parse still marks the
                    // edit box visibility as set, leaving the field at its default.
                    UseDefaultEditBoxVisibility = false;
                    try
                    {
                        EditBoxVisibility = (Visibility)Enum.Parse(typeof(Visibility), elem.Value);
                        UseDefaultEditBoxVisibility = false;
                    }
                    catch (Exception) { }
                }

                elem = element.Element("SliderVisibility");
                if (elem != null && elem.Value.Length > 0)
                {
                    UseDefaultSliderVisibility = false;
                    try
                    {
                        SliderVisibility = (Visibility)Enum.Parse(typeof(Visibility), elem.Value);
                    }
                    catch (Exception)
                    {
                        // A slider visibility value that does not parse restores the default.
                        UseDefaultSliderVisibility = true;
                    }
                }

                elem = element.Element("RangeMin");
                if (elem != null && elem.Value.Length > 0)
                {
                    // RangeMin and RangeMax are used only when they parse. No ordering between
                    // them is checked here.
                    if (Double.TryParse(elem.Value, out RangeMin))
                    {
                        UseDefaultRangeMin = false;
                    }
                }

                elem = element.Element("RangeMax");
                if (elem != null && elem.Value.Length > 0)
                {
                    if (Double.TryParse(elem.Value, out RangeMax))
                    {
                        UseDefaultRangeMax = false;
                    }
                }

                elem = element.Element("LabelAppearOnTop");
                if (elem != null && elem.Value.Length > 0)
                {
                    UseDefaultLayoutPosition = false;
                    bool result = false;

                    try
                    {
                        // TryParse does not throw, so this catch never resets the layout position.
                        // Any non-empty value, even "false", still disables the default position.
                        LabelAppearOnTop = Boolean.TryParse(elem.Value, out result) && result;
                    }
                    catch (Exception)
                    {
                        UseDefaultLayoutPosition = true;
                    }
                }

                elem = element.Element("LabelAppearOnBottom");
                if (elem != null && elem.Value.Length > 0)
                {
                    UseDefaultLayoutPosition = false;
                    bool result = false;

                    try
                    {
                        LabelAppearOnBottom = Boolean.TryParse(elem.Value, out result) && result;
                    }
                    catch (Exception)
                    {
                        UseDefaultLayoutPosition = true;
                    }
                }

                elem = element.Element("SliderAppearLeft");
                if (elem != null && elem.Value.Length > 0)
                {
                    UseDefaultLayoutPosition = false;
                    bool result = false;

                    try
                    {
                        SliderAppearLeft = Boolean.TryParse(elem.Value, out result) && result;
                    }
                    catch (Exception)
                    {
                        UseDefaultLayoutPosition = true;
                    }
                }

                elem = element.Element("SliderAppearRight");
                if (elem != null && elem.Value.Length > 0)
                {
                    UseDefaultLayoutPosition = false;
                    bool result = false;

                    try
                    {
                        SliderAppearRight = Boolean.TryParse(elem.Value, out result) && result;
                    }
                    catch (Exception)
                    {
                        UseDefaultLayoutPosition = true;
                    }
                }

                elem = element.Element("LabelAppearLeft");
                if (elem != null && elem.Value.Length > 0)
                {
                    if (!Boolean.TryParse(elem.Value, out LabelAppearLeft)) { }
                }

                elem = element.Element("IntegerDisplay");
                if (elem != null && elem.Value.Length > 0)
                {
                    if (!Boolean.TryParse(elem.Value, out IntegerOnly)) { }
                }

                elem = element.Element("ButtonLabelContent");
                if (elem != null && elem.Value.Length > 0)
                {
                    ButtonLabel = elem.Value;
                    UseDefaultButtonLabel = false;
                }

                elem = element.Element("LowerLimitNode");
                if (elem != null && elem.Value.Length > 0)
                {
                    LowerLimitNodeName = elem.Value;
                }

                elem = element.Element("UpperLimitNode");
                if (elem != null && elem.Value.Length > 0)
                {
                    UpperLimitNodeName = elem.Value;
                }

                elem = element.Element("SelectorEnumNodeName");
                if (elem != null && elem.Value.Length > 0)
                {
                    SelectorEnumNodeName = elem.Value;
                }

                elem = element.Element("SelectorEnableNodeName");
                if (elem != null && elem.Value.Length > 0)
                {
                    SelectorEnableNodeName = elem.Value;
                }

                elem = element.Element("TxNodeName");
                if (elem != null && elem.Value.Length > 0)
                {
                    TxNodeName = elem.Value;
                }

                elem = element.Element("RxNodeName");
                if (elem != null && elem.Value.Length > 0)
                {
                    RxNodeName = elem.Value;
                }

                elem = element.Element("DecimalPlaces");
                if (elem != null && elem.Value.Length > 0)
                {
                    if (Int32.TryParse(elem.Value, out DecimalPlaces))
                    {
                        UseDefaultDecimalPlaces = false;
                    }
                }

                elem = element.Element("ControlNameLabel");
                if (elem != null && elem.Value.Length > 0)
                {
                    UseDefaultControlNameLabel = false;
                    ControlNameLabel = elem.Value;
                }

                elem = element.Element("Tooltip");
                if (elem != null && elem.Value.Length > 0)
                {
                    UseDefaultToolTip = false;
                    Tooltip = elem.Value;
                }

                elem = element.Element("NameLabelBoldness");
                if (elem != null && elem.Value.Length > 0)
                {
                    Boolean.TryParse(elem.Value, out NameLabelBoldness);
                }

                elem = element.Element("NameLabelVisibility");
                if (elem != null && elem.Value.Length > 0)
                {
                    try
                    {
                        NameLabelVisibility = (Visibility)Enum.Parse(typeof(Visibility), elem.Value);
                        UseDefaultNameLabelVisibility = false;
                    }
                    catch (Exception)
                    {
                        UseDefaultNameLabelVisibility = true;
                    }
                }
                else
                {
                    try
                    {
                        if (element.Attribute("NameLabelVisibility") != null)
                        {
                            try
                            {
                                NameLabelVisibility = (Visibility)Enum.Parse(typeof(Visibility), element.Attribute("NameLabelVisibility").Value);
                                UseDefaultNameLabelVisibility = false;
                            }
                            catch (Exception)
                            {
                                UseDefaultNameLabelVisibility = true;
                            }
                        }
                    }
                    catch (Exception) { }
                }

                elem = element.Element("Visibility");
                if (elem != null && elem.Value.Length > 0)
                {
                    try
                    {
                        ControlVisibility = (Visibility)Enum.Parse(typeof(Visibility), elem.Value);
                        UseDefaultControlVisibility = false;
                    }
                    catch (Exception) { }
                }
                else
                {
                    try
                    {
                        if (element.Attribute("Visibility") != null)
                        {
                            try
                            {
                                ControlVisibility = (Visibility)Enum.Parse(typeof(Visibility), element.Attribute("Visibility").Value);
                                UseDefaultControlVisibility = false;
                            }
                            catch (Exception)
                            {
                                UseDefaultControlVisibility = true;
                            }
                        }
                    }
                    catch (Exception) { }
                }

                var dependencyValues = element.Elements("Dependency");
                if (dependencyValues != null)
                {
                    for (int i = 0; i < dependencyValues.Count(); i++)
                    {
                        XElement e = dependencyValues.ElementAt(i);
                        // Empty Dependency elements are ignored.
                        if (e.Value.Length > 0)
                        {
                            DependencyList.Add(e.Value);
                        }
                    }
                }

                elem = element.Element("RefreshTime");
                if (elem != null && elem.Value.Length > 0)
                {
                    // RefreshTime is in the unit the control's SetRefreshTime expects. A value
                    // that fails to parse leaves the default in use.
                    if (Int32.TryParse(elem.Value, out RefreshTime))
                    {
                        UseDefaultRefreshTime = false;
                    }
                }
                else
                {
                    try
                    {
                        if (element.Attribute("RefreshTime") != null)
                        {
                            if (Int32.TryParse(element.Attribute("RefreshTime").Value, out RefreshTime))
                            {
                                UseDefaultRefreshTime = false;
                            }
                        }
                    }
                    catch (Exception) { }
                }

                elem = element.Element("ControlWidthMin");
                if (elem != null && elem.Value.Length > 0)
                {
                    if (Int32.TryParse(elem.Value, out MinControlWidth))
                    {
                        // Either dimension alone marks the minimum size as set. The other
                        // dimension is then passed as 0.
                        UseDefaultControlMinSize = false;
                    }
                }
                else
                {
                    try
                    {
                        if (element.Attribute("ControlWidthMin") != null)
                        {
                            if (Int32.TryParse(element.Attribute("ControlWidthMin").Value, out MinControlWidth))
                            {
                                UseDefaultControlMinSize = false;
                            }
                        }
                    }
                    catch (Exception) { }
                }


                elem = element.Element("ControlHeightMin");
                if (elem != null && elem.Value.Length > 0)
                {
                    if (Int32.TryParse(elem.Value, out MinControlHeight))
                    {
                        UseDefaultControlMinSize = false;
                    }
                }
                else
                {
                    try
                    {
                        if (element.Attribute("ControlHeightMin") != null)
                        {
                            if (Int32.TryParse(element.Attribute("ControlHeightMin").Value, out MinControlHeight))
                            {
                                UseDefaultControlMinSize = false;
                            }
                        }
                    }
                    catch (Exception) { }
                }

                elem = element.Element("ControlWidthMax");
                if (elem != null && elem.Value.Length > 0)
                {
                    if (Int32.TryParse(elem.Value, out MaxControlWidth))
                    {
                        UseDefaultControlMaxSize = false;
                    }
                }
                else
                {
                    try
                    {
                        if (element.Attribute("ControlWidthMax") != null)
                        {
                            if (Int32.TryParse(element.Attribute("ControlWidthMax").Value, out MaxControlWidth))
                            {
                                UseDefaultControlMaxSize = false;
                            }
                        }
                    }
                    catch (Exception) { }
                }

                elem = element.Element("ControlHeightMax");
                if (elem != null && elem.Value.Length > 0)
                {
                    if (Int32.TryParse(elem.Value, out MaxControlHeight))
                    {
                        UseDefaultControlMaxSize = false;
                    }
                }
                else
                {
                    try
                    {
                        if (element.Attribute("ControlHeightMax") != null)
                        {
                            if (Int32.TryParse(element.Attribute("ControlHeightMax").Value, out MaxControlHeight))
                            {
                                UseDefaultControlMaxSize = false;
                            }
                        }
                    }
                    catch (Exception) { }
                }

                elem = element.Element("ControlWidth");
                if (elem != null && elem.Value.Length > 0)
                {
                    if (Int32.TryParse(elem.Value, out ControlWidth))
                    {
                        UseDefaultControlWidth = false;
                    }
                }
                else
                {
                    try
                    {
                        if (element.Attribute("ControlWidth") != null)
                        {
                            if (Int32.TryParse(element.Attribute("ControlWidth").Value, out ControlWidth))
                            {
                                UseDefaultControlWidth = false;
                            }
                        }
                    }
                    catch (Exception) { }
                }

                elem = element.Element("ControlHeight");
                if (elem != null && elem.Value.Length > 0)
                {
                    if (Int32.TryParse(elem.Value, out ControlHeight))
                    {
                        UseDefaultControlHeight = false;
                    }
                }
                else
                {
                    try
                    {
                        if (element.Attribute("ControlHeight") != null)
                        {
                            if (Int32.TryParse(element.Attribute("ControlHeight").Value, out ControlHeight))
                            {
                                UseDefaultControlHeight = false;
                            }
                        }
                    }
                    catch (Exception) { }
                }


                // The ControlID attribute is preferred, with a child element as fallback. Having
                // neither aborts parsing of this control.
                XAttribute attr = element.Attribute("ControlID");
                if (attr != null && attr.Value.Length > 0)
                {
                    ControlID = attr.Value;
                }
                else if (element.Element("ControlID") != null)
                {
                    // An empty ControlID element is accepted as it is.
                    ControlID = element.Element("ControlID").Value.ToString();
                }
                else
                {
                    throw new ArgumentException($"{element.Name} for {PropertyToControl}: No ControlID information found.");
                }

                elem = element.Element("Margin");
                if (elem != null && elem.Value.Length > 0)
                {
                    // The margin is applied equally to all four sides, and the default is 3.
                    if (Int32.TryParse(elem.Value, out Margin))
                    {
                        UseDefaultMargin = false;
                    }
                }
                else
                {
                    try
                    {
                        if (element.Attribute("Margin") != null)
                        {
                            if (Int32.TryParse(element.Attribute("Margin").Value, out Margin))
                            {
                                UseDefaultMargin = false;
                            }
                        }
                    }
                    catch (Exception) { }
                }

                elem = element.Element("LabelWidthMin");
                if (elem != null && elem.Value.Length > 0)
                {
                    if (double.TryParse(elem.Value, out MinLabelWidth))
                    {
                        UseDefaultMinLabelWidth = false;
                    }
                }
                else
                {
                    try
                    {
                        if (element.Attribute("LabelWidthMin") != null)
                        {
                            if (double.TryParse(element.Attribute("LabelWidthMin").Value, out MinLabelWidth))
                            {
                                UseDefaultMinLabelWidth = false;
                            }
                        }
                    }
                    catch (Exception) { }
                }

                elem = element.Element("LabelWidthMax");
                if (elem != null && elem.Value.Length > 0)
                {
                    if (double.TryParse(elem.Value, out MaxLabelWidth))
                    {
                        UseDefaultMaxLabelWidth = false;
                    }
                }
                else
                {
                    try
                    {
                        if (element.Attribute("LabelWidthMax") != null)
                        {
                            if (double.TryParse(element.Attribute("LabelWidthMax").Value, out MaxLabelWidth))
                            {
                                UseDefaultMaxLabelWidth = false;
                            }
                        }
                    }
                    catch (Exception) { }
                }

                elem = element.Element("EditBoxWidthMin");
                if (elem != null && elem.Value.Length > 0)
                {
                    if (Double.TryParse(elem.Value, out MinEditBoxWidth))
                    {
                        UseDefaultMinEditBoxWidth = false;
                    }
                }
                else
                {
                    try
                    {
                        if (element.Attribute("EditBoxWidthMin") != null)
                        {
                            if (Double.TryParse(element.Attribute("EditBoxWidthMin").Value, out MinEditBoxWidth))
                            {
                                UseDefaultMinEditBoxWidth = false;
                            }
                        }
                    }
                    catch (Exception) { }
                }

                elem = element.Element("EditBoxWidthMax");
                if (elem != null && elem.Value.Length > 0)
                {
                    if (Double.TryParse(elem.Value, out MaxEditBoxWidth))
                    {
                        UseDefaultMaxEditBoxWidth = false;
                    }
                }
                else
                {
                    try
                    {
                        if (element.Attribute("EditBoxWidthMax") != null)
                        {
                            if (Double.TryParse(element.Attribute("EditBoxWidthMax").Value, out MaxEditBoxWidth))
                            {
                                UseDefaultMaxEditBoxWidth = false;
                            }
                        }
                    }
                    catch (Exception) { }
                }

                elem = element.Element("ContentVisibility");
                if (elem != null && elem.Value.Length > 0)
                {
                    try
                    {
                        ContentVisibility = (Visibility)Enum.Parse(typeof(Visibility), elem.Value);
                        UseDefaultContentVisibility = false;
                    }
                    catch (Exception) { }
                }
                else
                {
                    try
                    {
                        if (element.Attribute("ContentVisibility") != null)
                        {
                            // A value that is not a valid Visibility throws here and is swallowed
                            // by the outer catch, leaving the default.
                            ContentVisibility = (Visibility)Enum.Parse(typeof(Visibility), element.Attribute("ContentVisibility").Value);
                            UseDefaultContentVisibility = false;
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        internal bool ParsingCompleted { get { return _parsingcompleted; } }

        internal int DecimalPlaces { get { return _decimalPlaces; } }

        internal bool DebugModeEnabled { get { return _debugModeEnabled; } }


        /// <summary>
        /// This mutex is static, so it would be shared across all parser instances.
        /// </summary>
        static Mutex parserMutex = new Mutex();
        #endregion

        #region constructor / destructor

        /// <summary>
        /// Public constructor
        /// </summary>
        /// <param name="camera"></param>
        /// <param name="nodemap"></param>
        /// <param name="xmlRoot"></param>
        public XMLParser(IManagedCamera camera, INodeMap nodemap, XElement xmlRoot)
        {
            if (nodemap == null)
            {
                // The camera itself may be null here. Only Console controls require it, and they
                // check for it at build time.
                throw new NullReferenceException("Nodemap object is null.");
            }
            if (xmlRoot == null)
            {
                throw new NullReferenceException("XElement object is null.");
            }

            _camera = camera;
            _xmlRoot = xmlRoot;
            _nodeMap = nodemap;

            // The polling manager is created with the nodemap but starts polling only after
            // parsing, and only when the root attributes enable it.
            _pollingManager = new PollingManager(nodemap);

            try
            {
                // The serial number only prefixes log lines. If it cannot be read,
                // FormatedSerialNumber returns an empty string and construction carries on.
                _serialNumber = BaseClass.RetrieveDeviceID(nodemap);
            }
            catch
            {
                // unable to get serial number
            }

            // Parsing runs on a background thread. Completion is reported on the thread that
            // started the worker, which is the UI thread when CreateControls is called from it.
            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            _worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);

            _userDefinedControlCreated = new AutoResetEvent(false);

            _controlElements = new Dictionary<string, ControlInformationStruct>();
            _usedStandardControlNames = new List<string>();
            _requiredControlNames = new List<string>();
            _dialogs = new Dictionary<string, DialogHelper>();
            _controlTypeRepresentationRuleTable = new Dictionary<string, ControlType>();
            _controTypelManifestTable = new MultikeyDictionary<string, string, ControlType>();
            _controlTypeNodeRuleTable = new Dictionary<string, ControlType>();
            _dialogChildIDs = new Dictionary<string, string>();

            // The debug flag is read at construction, so it already applies before parsing begins.
            _debugModeEnabled = CheckDebugFlag(_xmlRoot);
        }


        /// <summary>
        /// Destructor
        /// </summary>
        ~XMLParser()
        {
            // The finalizer passes false, so managed lists are not touched, but tracked controls
            // are still disconnected.
            Dispose(false);
        }
        #endregion

        private AutoResetEvent _userDefinedControlCreated;

        private INodeMap _nodeMap;
        private IManagedCamera _camera;
        /// <summary>
        /// This is created by InitializeMapper and stays null until CreateControls is called.
        /// </summary>
        private Mapper _mapper { get; set; }
        private Dictionary<string, DialogHelper> _dialogs;
        private Dictionary<string, ControlInformationStruct> _controlElements;
        private PollingManager _pollingManager { get; set; }
        private XElement _xmlRoot;

        // Dictionary look-up for a pair <representation, mode> 
        // e.g. <logarithmic, manual> find control type SliderControl
        Dictionary<string, ControlType> _controlTypeRepresentationRuleTable;

        // Dictionary look-up for control available only in certain mode
        // e.g. <gainselector_thingy> -> then it can t be displayed in any other control than SelectorControl
        Dictionary<string, ControlType> _controlTypeNodeRuleTable;

        // If a control isn't of a certain control type
        // e.g. <string> is not compatible with <ComboboxControl>
        MultikeyDictionary<string, string, ControlType> _controTypelManifestTable;

        private List<string> _usedStandardControlNames;
        private List<string> _requiredControlNames;
        private List<string> _controlNameList;
        private List<string> _dialogNameList;
        private Dictionary<string, string> _dialogChildIDs;

        private BackgroundWorker _worker;

        private CameraControlCollection _allControls;

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            XElement arg = (XElement)e.Argument;

            string controlType;
            ControlType ct = ControlType.undefined;

            // decimal places
            log.Debug($"{FormatedSerialNumber}Parsing GUI XML. [Debug_Flag = {_debugModeEnabled}]");
            // The root DecimalPlaces value is read before any control is built.
            // SetControlProperties falls back to this value for controls that set none of their
            // own.
            _decimalPlaces = CheckDecimalPlaces(arg);

            // Control First
            var elements = arg.Descendants("Control").Select(item => item);

            int elemCount = elements.Count();

            for (int i = 0; i < elemCount; i++)
            {
                // Both values are reset for each element, so a failed parse cannot carry the
                // previous type forward.
                controlType = string.Empty;
                ct = ControlType.undefined;

                // Get Control Type
                try
                {
                    controlType = elements.ElementAt(i).Attribute("ControlType").Value;
                }
                catch (Exception ex)
                {
                    log.Error($"{FormatedSerialNumber}XML syntax error. One or more ControlType attributes are missing!", ex);
                    throw new ArgumentException("XML syntax error. One or more ControlType attributes are missing!");
                }

                // Attempt to parse
                try
                {
                    ct = (ControlType)Enum.Parse(typeof(ControlType),
                                                                controlType.ToLower());
                }
                catch (Exception ex)
                {
                    log.Error($"{FormatedSerialNumber}Unknown control type: \"{controlType}\" found.", ex);
                    // An unknown ControlType on a Control element only skips that element. On a
                    // Container element (below) the same fault aborts the parse.
                    continue;
                }

                // Create helper
                XMLXElementHelper helper = new XMLXElementHelper(elements.ElementAt(i), ct);
                helper.ParseXElements();

                ControlInformationStruct info = new ControlInformationStruct();
                info.ControlType = ct;
                info.XMLElement = helper;

                // Add to the list
                _controlElements.Add(helper.ControlID, info);

            }

            // Container Second
            // Controls encapsulated into container have property PartofContainer = true;
            // If Control Name, ControlType, validity, and purpose of the control itself dont match, exception shall be thrown.

            controlType = string.Empty;
            ct = ControlType.undefined;

            // Containers are read after all controls, so the child-ID collection reflects every
            // container.
            var containerElements = arg.Descendants("Container").Select(item => item);

            elemCount = containerElements.Count();

            for (int i = 0; i < elemCount; i++)
            {
                try
                {
                    controlType = containerElements.ElementAt(i).Attribute("ControlType").Value;
                    ct = (ControlType)Enum.Parse(typeof(ControlType),
                                                                controlType.ToLower());

                    // Create helper
                    XMLXElementHelper helper = new XMLXElementHelper(containerElements.ElementAt(i), ct);

                    helper.ParseXElements();

                    ControlInformationStruct info = new ControlInformationStruct();
                    info.ControlType = ct;
                    info.XMLElement = helper;


                    // Add to the list
                    _controlElements.Add(helper.ControlID, info);

                    // Child IDs are collected here, before the nodemap walk, so that features
                    // named only as container children can still be matched to nodes.
                    _requiredControlNames.AddRange(helper.ChildrenList);
                }
                catch (Exception ex)
                {
                    // Every failure inside this block is reported as an unknown container type,
                    // including a missing ControlID, a bad child entry, or a duplicate key in
                    // _controlElements.
                    log.Fatal($"{FormatedSerialNumber}Unknown container type: {controlType}.", ex);
                    throw new ArgumentException($"Unknown container type: {controlType}.");
                }
            }

            // go through the camera XML
            try
            {
                // This walk runs only after every Control and Container has been parsed. It relies
                // on _requiredControlNames, which holds the child IDs of every container, to
                // decide which nodemap features get a placeholder entry. A failure is logged and
                // the parse continues without those placeholders.
                RetrieveDefaultControlInfoFromCameraXML((ICategory)_nodeMap["Root"], "");
            }
            catch (Exception ex)
            {
                log.Error($"{FormatedSerialNumber}Problem retrieving default control info from camera XML.", ex);
            }

            List<ControlInformationStruct> allInfoStructs = new List<ControlInformationStruct>();
            allInfoStructs.AddRange(_controlElements.Values);

            for (int informationStuctIndex = 0; informationStuctIndex < allInfoStructs.Count; informationStuctIndex++)
            {
                // Placeholder entries have no XML element and so cannot be checked for a
                // ControlID.
                if (allInfoStructs[informationStuctIndex].XMLElement == null) { continue; }
                string controlID = allInfoStructs[informationStuctIndex].XMLElement.ControlID;
                if (!String.IsNullOrEmpty(controlID))
                {
                    // A ControlID may appear only once across all parsed controls and containers.
                    // Entries with no XML element (placeholders added from the camera nodemap) are
                    // skipped, because their key is a node name rather than a ControlID. Any
                    // repeat aborts the whole background parse with an exception.
                    if (allInfoStructs.Where((t, index) => informationStuctIndex != index).
                                       Where(t => t.XMLElement != null).                        // Some Control Info structs won't have an XML element (eg. Dummy, not attached)
                                       Any(t => controlID.Equals(t.XMLElement.ControlID)))
                    {
                        log.Fatal($"{FormatedSerialNumber}Duplicated ControlID for {controlID}");
                        throw new InvalidOperationException($"{FormatedSerialNumber}Duplicated ControlID for {controlID}");
                    }
                }
            }

            // Dialog helpers are built last, on the worker thread, from the same root.
            CreateDialogHelpers();
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Create PollingManager -- Enable polling if flag is on.
            SetupPollingManager(_xmlRoot);

            if (this.GUICompletedEventCallback != null)
            {
                this.GUICompletedEventCallback();
            }

            _parsingcompleted = true;
            log.Debug($"{FormatedSerialNumber}GUI XML parsing finished");
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        #region from IXMLParser
        /// <summary>
        /// Implements IDispose for XMLParser.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clean up unmanaged codes, if any ....right now GC does handle the disposal of XMLParser object.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // The references are dropped, but the polling manager is not stopped here.
                    _xmlRoot = null;
                    _nodeMap = null;
                    _pollingManager = null;

                    // The rule tables are cleared before being dropped. Calling Dispose twice does
                    // nothing, because _disposed guards it.
                    _usedStandardControlNames.Clear();
                    _requiredControlNames.Clear();
                    _dialogs.Clear();

                    _controlTypeRepresentationRuleTable.Clear();

                    _controTypelManifestTable.Clear();
                    _controlTypeNodeRuleTable.Clear();

                    _dialogChildIDs.Clear();

                    _usedStandardControlNames = null;
                    _requiredControlNames = null;
                    _dialogs = null;
                    _controlTypeRepresentationRuleTable = null;

                    _controTypelManifestTable = null;
                    _controlTypeNodeRuleTable = null;

                    _dialogChildIDs = null;
                }

                // Controls are disconnected whether Dispose was called directly or from the
                // finalizer. An exception from Disconnect is rethrown, which stops the loop and
                // leaves _disposed false.
                if (_allControls != null && _allControls.Count > 0)
                {
                    foreach (ICameraControl control in _allControls)
                    {
                        try
                        {
                            if (control != null)
                            {
                                control.Disconnect();
                            }
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
                _disposed = true;
            }
        }

        /// <summary>
        /// Returns true if the GUI XML root has its Debug attribute set to true.
        /// </summary>
        internal static bool CheckDebugFlag(XElement xmlRoot)
        {
            try
            {
                // Only a root Debug attribute containing "true" (in any case) enables debug mode.
                // A missing attribute gives false.
                return xmlRoot.Attribute("Debug").Value.ToString().ToLower().Contains("true");
            }
            catch (Exception)
            {
                // This message is reused from the polling setup, but it is reached only when the
                // root has no Debug attribute.
                log.Debug($"Problem Creating Polling Manager. Polling is disabled.");
                return false;
            }
        }

        internal static int CheckDecimalPlaces(XElement xmlRoot)
        {
            int decimalPlaces = 2;
            try
            {
                string stringValue = xmlRoot.Attribute("DecimalPlaces").Value.ToString();
                // A missing, empty or non-numeric value resolves to 2. Negative values are passed
                // through unchanged.
                if (String.IsNullOrEmpty(stringValue) || !Int32.TryParse(stringValue, out decimalPlaces))
                {
                    decimalPlaces = 2;  // Force default
                }
            }
            catch (Exception)
            {
                // A missing attribute leaves decimalPlaces at 2, because it was initialised before
                // the attempt.
                log.Debug($"Problem acquiring default decimal places.");
            }

            return decimalPlaces;

        }

        private void SetupPollingManager(XElement xmlRoot)
        {
            try
            {
                string pollStart = xmlRoot.Attribute("PollingEnable").Value.ToString();
                string pollFrequency = xmlRoot.Attribute("PollingFrequency").Value.ToString();

                // Polling starts only if PollingEnable contains "true" and PollingFrequency parses
                // as an integer. If either attribute is missing, polling stays off.
                var startPolling = pollStart.ToLower().Contains("true") ? true : false;

                int pollingFrequency = 0;

                if (Int32.TryParse(pollFrequency, out pollingFrequency) && startPolling)
                {
                    _pollingManager.SetPollingFrequency(pollingFrequency);
                    _pollingManager.StartPolling();
                }
            }
            catch (Exception ex)
            {
                // A missing polling attribute lands here, so polling stays disabled without any
                // error being raised.
                log.Debug($"Problem Creating Polling Manager. Polling is disabled.", ex);
            }
        }

        /// <summary>
        /// Returns true if polling has been started.
        /// </summary>
        /// <returns></returns>
        public bool GetPollingEnabled()
        {
            // This reports the manager's state, which can change through EnablePolling or
            // DisablePolling after parsing.
            return _pollingManager.PollingStarted;
        }

        /// <summary>
        /// Returns the polling frequency in ms
        /// </summary>
        /// <returns></returns>
        public int GetPollingFrequency()
        {
            return _pollingManager.PollingFrequencyInMs;
        }

        /// <summary>
        /// Sets the polling frequency.
        /// </summary>
        /// <param name="frequency">Polling Frequency in ms.</param>
        public void SetPollingFrequency(int frequency)
        {
            // This only updates the stored frequency. Whether a running poll picks it up depends
            // on PollingManager.
            _pollingManager.PollingFrequencyInMs = frequency;
        }

        /// <summary>
        /// Enables polling for all controls (that has _refreshTime > 0)
        /// </summary>
        public void EnablePolling()
        {
            _pollingManager.StartPolling();
        }

        /// <summary>
        /// Disable polling
        /// </summary>
        public void DisablePolling()
        {
            _pollingManager.StopPolling();
        }
        #endregion

        private void InitializeMapper()
        {
            _mapper = new Mapper(_xmlRoot, _nodeMap);
        }

        /// <summary>
        /// This is a recursive function to get information about a camera (GUI XML) from the Spinnaker Nodemap.
        /// Only checks the top-level categories.
        /// </summary>
        /// <param name="category"></param>
        /// <param name="nodeCategory"></param>
        private void RetrieveDefaultControlInfoFromCameraXML(ICategory category, string nodeCategory)
        {
            // fetch the list of Nodes in Root
            FeatureList features = category.Features;
            foreach (IValue nodeValue in features)
            {
                if (nodeValue is ICategory)
                {
                    // Categories are walked recursively. The display name passed in is not used by
                    // this method.
                    RetrieveDefaultControlInfoFromCameraXML((ICategory)nodeValue, ((INode)nodeValue).DisplayName);
                }
                else
                {
                    // Only look at the names we want and that will actually help us.
                    if (!(_usedStandardControlNames.Contains(((INode)nodeValue).Name)) &&
                        (_requiredControlNames.Contains(((INode)nodeValue).Name)))
                    {
                        // Create dummy control here - dont add to view list
                        try
                        {
                            // Nodes that are not implemented get no entry, so GetControlByName
                            // returns null for them.
                            if (((INode)nodeValue).IsImplemented)
                            {
                                // The type comes from the mapper. CreateControls must run
                                // InitializeMapper before this walk, or _mapper is null and each
                                // node's attempt falls into the catch below.
                                ControlType ct = _mapper.DetermineControlTypeFromNodeName(((INode)nodeValue).Name);

                                // Create XML Info Struct to speed up GUI Dummy creation when the user requests.
                                ControlInformationStruct info = new ControlInformationStruct();
                                info.ControlType = ct;
                                // A null XMLElement marks the entry as a placeholder.
                                // GetControlByName, GetControlByGenICamSFNCName and the
                                // duplicate-ID check all branch on this null.
                                info.XMLElement = null;     // no xml element available at this point
                                if (!_controlElements.ContainsKey(((INode)nodeValue).Name))
                                {
                                    _controlElements.Add(((INode)nodeValue).Name, info);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Debug($"{FormatedSerialNumber}Problem creation control {((INode)nodeValue).Name}.", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  Create control based on information (type of control) taken from the nodemap (for unspecified controls)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="controlType"></param>
        public BaseClass CreateControlBasedOnControlType(string value /* value is described as properties (NodeToControl) or control identifier (ControlID) */, ControlType controlType)
        {
            BaseClass control = null;

            switch (controlType)
            {
                case ControlType.checkbox:
                    {
                        CheckboxControl cControl = new CheckboxControl();
                        // The node name doubles as the ControlID, and this call overwrites the
                        // label with it.
                        cControl.SetControlID(value); // SetControlID will overwrite name label text.
                        cControl.SetMapper(_mapper);
                        cControl.Connect(_nodeMap, value /* Here is node name */);

                        control = cControl;
                    }
                    break;

                case ControlType.combobox:
                    {
                        ComboBoxControl cControl = new ComboBoxControl();
                        cControl.SetControlID(value); // SetControlID will overwrite name label text.
                        cControl.SetMapper(_mapper);
                        cControl.Connect(_nodeMap, value);

                        control = cControl;
                    }
                    break;

                case ControlType.editbox:
                    {
                        EditBoxControl cControl = new EditBoxControl();
                        cControl.SetControlID(value); // SetControlID will overwrite name label text.
                        cControl.SetMapper(_mapper);
                        cControl.Connect(_nodeMap, value);

                        control = cControl;
                    }
                    break;

                case ControlType.label:
                    {
                        LabelControl cControl = new LabelControl();
                        cControl.SetControlID(value); // SetControlID will overwrite name label text.
                        cControl.SetMapper(_mapper);
                        cControl.Connect(_nodeMap, value);

                        control = cControl;
                    }
                    break;

                case ControlType.lut:
                    {
                        LUTControl cControl = new LUTControl();
                        cControl.SetControlID(value); // SetControlID will overwrite name label text.
                        cControl.SetMapper(_mapper);
                        cControl.Connect(_nodeMap, value);

                        control = cControl;
                    }
                    break;

                case ControlType.slider:
                    {
                        SliderControl cControl = new SliderControl();
                        cControl.SetControlID(value); // SetControlID will overwrite name label text.
                        cControl.SetMapper(_mapper);
                        cControl.Connect(_nodeMap, value /* Here is node name */);

                        control = cControl;
                    }
                    break;

                case ControlType.logslider:
                    {
                        LogarithmicSliderControl cControl = new LogarithmicSliderControl();
                        cControl.SetControlID(value); // SetControlID will overwrite name label text.
                        cControl.SetMapper(_mapper);
                        cControl.Connect(_nodeMap, value /* Here is node name */);

                        control = cControl;
                    }
                    break;
                case ControlType.button:
                    {
                        ButtonControl cControl = new ButtonControl();
                        cControl.SetControlID(value); // SetControlID will overwrite name label text.
                        cControl.SetMapper(_mapper);
                        cControl.Connect(_nodeMap, value);

                        control = cControl;
                    }
                    break;

                case ControlType.radiobutton:
                    {
                        RadioButtonControl cControl = new RadioButtonControl();
                        cControl.SetControlID(value); // SetControlID will overwrite name label text.
                        cControl.SetMapper(_mapper);
                        cControl.Connect(_nodeMap, value /* Here is node name */);

                        control = cControl;
                    }
                    break;

                default:
                    // Only these node-bound types can be built without XML. Containers and the
                    // other types throw here.
                    log.Error($"{FormatedSerialNumber}Unknown ControlType found!");
                    throw new ArgumentException($"{FormatedSerialNumber}Unknown ControlType found!");
            }

            // We are assuming that if it is created via this method, it will be shown.
            // Thus add this control into the view list.
            if (_allControls == null)
            {
                // Every control handed out is tracked in this collection so that Dispose can
                // disconnect it.
                _allControls = new CameraControlCollection();
            }

            if (control != null)
            {
                _allControls.Add(control);
            }

            return control;
        }

        /// <summary>
        /// Create dialog helper -- object to hold details for various dialogs.
        /// </summary>
        public void CreateDialogHelpers()
        {
            var elements = _xmlRoot.Descendants("Dialog").Select(item => item);
            int elemCount = elements.Count();

            for (int i = 0; i < elemCount; i++)
            {
                DialogHelper dialog = new DialogHelper();

                string controlID = String.Empty;
                string title = String.Empty;
                // These defaults (700 by 500) are only used when an attribute is missing. A Width
                // or Height that does not parse becomes 0, yet is still marked as set.
                int width = 700;
                int height = 500;
                string childID = String.Empty;

                XElement elem = elements.ElementAt(i);
                // ElementAt never returns null for an index below the count, so this check does
                // not skip anything in practice.
                if (elem == null) { continue; }

                try
                {
                    controlID = elem.Attribute("ControlID").Value;
                    dialog.ControlID = controlID;

                }
                catch (Exception)
                {
                    // No ControlID??
                }

                try
                {
                    title = elem.Attribute("Title").Value.ToString();
                    dialog.UseDefaultTitle = false;
                    dialog.Title = title;
                }
                catch (Exception)
                {

                }

                try
                {
                    string widthString = elem.Attribute("Width").Value.ToString();
                    // A failed parse leaves width at 0, but UseDefaultWidth is still cleared.
                    Int32.TryParse(widthString, out width);

                    dialog.UseDefaultWidth = false;
                    dialog.Width = width;

                }
                catch (Exception)
                {

                }

                try
                {
                    string heightString = elem.Attribute("Height").Value.ToString();
                    Int32.TryParse(heightString, out height);

                    dialog.UseDefaultHeight = false;
                    dialog.Height = height;
                }
                catch (Exception)
                {

                }

                try
                {
                    childID = elem.Attribute("ChildID").Value.ToString();
                    dialog.ChildID = childID;
                }
                catch (Exception)
                {

                }

                // The first Dialog element without a ControlID is stored under an empty key. A
                // second such element makes Dictionary.Add throw.
                _dialogChildIDs.Add(controlID, childID);
                _dialogs.Add(controlID, dialog);
            }
        }

        /// <summary>
        /// Creates the controls. This function is not needed for the GUI (user-specific) -- only used by IsolatedGUI.
        /// </summary>
        public void CreateControls()
        {
            // The mapper must exist before the worker starts, because the nodemap walk in
            // worker_DoWork calls it from the background thread.
            InitializeMapper();

            // Start Creation
            _worker.RunWorkerAsync(_xmlRoot);
        }

        /// <summary>
        /// Retrieves a dialog window from the ControlID
        /// </summary>
        /// <param name="ControlID">Control ID for the window</param>
        /// <returns></returns>
        public Window GetDialogByName(string ControlID)
        {
            DialogHelper helper;

            if (_dialogs.TryGetValue(ControlID, out helper))
            {
                // create window
                Window wnd = new Window();

                // create dockpanel
                DockPanel dockpanel = new DockPanel();
                dockpanel.LastChildFill = true;

                // find child container
                string childID = string.Empty;
                if (_dialogChildIDs.TryGetValue(ControlID, out childID))
                {
                    UserControl child = GetControlByName(childID);

                    if (child != null)
                    {
                        // If the child control resolves to null, the window is left without
                        // content but is still configured and returned.
                        dockpanel.Children.Add(child);
                        wnd.Content = dockpanel;
                    }

                    ConfigureWindow(wnd, helper);
                }
                else
                {
                    log.Error($"{FormatedSerialNumber}Problem populating dialog {ControlID}: child {childID} not found");
                    // An unknown dialog ID, or a dialog with no child-ID entry, throws rather than
                    // returning null.
                    throw new InvalidOperationException($"{FormatedSerialNumber}Problem populating dialog {ControlID}: child {childID} not found");
                }

                return wnd;
            }
            else
            {
                log.Error($"{FormatedSerialNumber}Dialog with name: {ControlID} can not be found.");
                throw new InvalidOperationException($"{FormatedSerialNumber}Dialog with name: {ControlID} can not be found.");
            }
        }

        /// <summary>
        /// Helper method to Configure Window
        /// </summary>
        /// <param name="wnd"></param>
        /// <param name="configuration"></param>
        private void ConfigureWindow(Window wnd, DialogHelper configuration)
        {
            // Configure Title
            if (!configuration.UseDefaultTitle)
            {
                wnd.Title = configuration.Title;
            }

            // Configure Width
            if (!configuration.UseDefaultWidth)
            {
                wnd.Width = configuration.Width;
            }

            // Configure Height
            if (!configuration.UseDefaultHeight)
            {
                wnd.Height = configuration.Height;
            }

            // The window is sized to its content only when neither Width nor Height was given.
            if (configuration.UseDefaultHeight && configuration.UseDefaultWidth)
            {
                wnd.SizeToContent = SizeToContent.WidthAndHeight;
            }

            // The child ID is stored in Tag so callers can find which control the window hosts.
            if (configuration.ChildID != null)
            {
                wnd.Tag = configuration.ChildID;
            }
        }

        /// <summary>
        /// Retrieves a dialog window from the index
        /// </summary>
        /// <param name="index">Dialog number</param> 
        /// <returns></returns>
        public Window GetDialogByIndex(int index)
        {
            // Indexing follows the dictionary's enumeration order, which is not guaranteed. An
            // index outside the range throws from ElementAt.
            var key = _dialogs.Keys.ElementAt(index);
            return GetDialogByName(key);
        }

        /// <summary>
        /// Returns a number of dialog windows configured.
        /// </summary>
        /// <returns></returns>
        public int GetNumOfDialogs()
        {
            return _dialogs.Count;
        }

        /// <summary>
        /// Returns the list of Dialog ControlIDs.
        /// </summary>
        /// <returns></returns>
        public List<string> GetDialogNameList()
        {
            // The list is built once and cached, so dialogs added later will not show up in it.
            if (_dialogNameList == null)
            {
                _dialogNameList = new List<string>();

                foreach (KeyValuePair<string, DialogHelper> keyPair in _dialogs)
                {
                    _dialogNameList.Add(keyPair.Key.ToString());
                }
            }

            return _dialogNameList;
        }

        /// <summary>
        /// Returns the number of controls parsed from the GUI configuration XML file.
        /// </summary>
        /// <returns></returns>
        public int GetNumOfControls()
        {
            return _controlElements.Count;
        }

        /// <summary>
        /// Retrieve the control by index from the list of controls parsed from the GUI configuration XML file.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public UserControl GetControlByIndex(int index)
        {
            // The key may be a node name for placeholder entries as well as a ControlID.
            var key = _controlElements.ElementAt(index).Key.ToString();
            return GetControlByName(key);
        }

        /// <summary>
        /// Retrieve the control by name from the list of controls parsed from the GUI configuration XML file.
        /// Name may be "ControlID" or "NodeToControl" of the control in the GUI manifest.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public BaseClass GetControlByName(string name)
        {
            ControlInformationStruct info = new ControlInformationStruct();

            // Try finding control 
            if (!_controlElements.TryGetValue(name, out info))
            {
                // An unknown name returns null without any logging.
                return null;
            }

            BaseClass control = null;

            // No GUI XML element -- fall back into dummy control with controlID as the value being processed now.
            if (info.XMLElement == null)
            {
                // Placeholder entries build a live control connected to the node named by the
                // lookup key, not a dummy.
                control = CreateControlBasedOnControlType(name, info.ControlType);
                return control;
            }

            // make sure that the node (pointing to the feature through the feature /name/) exists in the nodmap.
            // if trying to find the ControlID from the XML, only the XML library gets involved
            // the nodemap doesnt know all that metadata.
            if (!String.IsNullOrEmpty(info.XMLElement.PropertyToControl))   // This takes priority over /name/
            {
                try
                {
                    IValue thisNodeValue = _nodeMap.GetNode<IValue>(info.XMLElement.PropertyToControl);

                    // A control whose feature is absent or not implemented is returned as null. In
                    // debug mode the code falls through instead, and a placeholder is built at the
                    // end of this method.
                    if (!thisNodeValue.IsImplemented && !_debugModeEnabled)
                    {
                        log.Debug($"{FormatedSerialNumber}\"{name}\" control returned as null. Feature \"{info.XMLElement.PropertyToControl}\" not implemented.");
                        return null;
                    }
                }
                catch (Exception)
                {
                    // Didnt find the node in the nodemap -- don't throw exception as this is not mission-critical.
                    if (!_debugModeEnabled)
                    {
                        log.Debug($"{FormatedSerialNumber}\"{name}\" control returned as null. Feature \"{info.XMLElement.PropertyToControl}\" not implemented.");
                        return null;
                    }

                    log.Debug($"{FormatedSerialNumber}Feature \"{info.XMLElement.PropertyToControl}\" for \"{name}\" control was not found.");
                }
            }

            // create table container
            if (info.ControlType == ControlType.table)
            {
                // The cast assumes CreateTableControl returned a container. If it returned null,
                // table is null and the loop below throws.
                TableContainer table = (TableContainer)CreateTableControl(info.XMLElement);
                CameraControlCollection children = new CameraControlCollection();

                foreach (string childName in table.ChildrenStringList)
                {
                    try
                    {
                        // Child lookup recurses through GetControlByName. A child that resolves to
                        // null is still added, and the container's build step decides how to
                        // handle it.
                        children.Add(GetControlByName(childName));
                    }
                    catch (Exception)
                    {
                        log.Debug($"{FormatedSerialNumber}There was a problem locating {childName} while processing Table Container.");
                    }
                }

                // The return value is combined with IsComplete when deciding whether to keep the
                // container.
                bool built = table.BuildTable(children);

                // Outside debug mode, the container is dropped only when it is both incomplete and
                // its build reported failure. In debug mode it is always kept.
                if (!_debugModeEnabled && !table.IsComplete && !built)
                {
                    control = null;
                }
                else
                {
                    control = table;
                }
            }
            // create stack panel container
            else if (info.ControlType == ControlType.stackpanel)
            {
                StackPanelContainer spanel = (StackPanelContainer)CreateStackPanelControl(info.XMLElement);
                CameraControlCollection children = new CameraControlCollection();

                foreach (string childName in spanel.ChildrenStringList)
                {
                    try
                    {
                        children.Add(GetControlByName(childName));
                    }
                    catch (Exception)
                    {
                        log.Debug($"{FormatedSerialNumber}There was a problem locating {childName} while processing StackPanel Container.");
                    }
                }

                bool built = spanel.PopulateStackPanel(children);

                if (!_debugModeEnabled && !spanel.IsComplete && !built)
                {
                    control = null;
                }
                else
                {
                    control = spanel;
                }
            }
            // create tab container
            else if (info.ControlType == ControlType.tab)
            {
                TabContainer tab = (TabContainer)CreateTabControl(info.XMLElement);
                CameraControlCollection children = new CameraControlCollection();

                foreach (string childName in tab.ChildrenStringList)
                {
                    try
                    {
                        children.Add(GetControlByName(childName));
                    }
                    catch (Exception)
                    {
                        log.Debug($"{FormatedSerialNumber}There was a problem locating {childName} while processing Tab Container");
                    }
                }

                bool built = tab.PopulateTabContainer(children);

                if (!_debugModeEnabled && !tab.IsComplete && !built)
                {
                    control = null;
                }
                else
                {
                    control = tab;
                }
            }
            else if (info.ControlType == ControlType.slider)
            {
                // These builders return null on failure. In debug mode that null is later replaced
                // by a placeholder.
                control = CreateSliderControl(info.XMLElement, _nodeMap);
            }
            else if (info.ControlType == ControlType.logslider)
            {
                control = CreateLogSliderControl(info.XMLElement, _nodeMap);
            }
            else if (info.ControlType == ControlType.radiobutton)
            {
                control = CreateRadioButtonControl(info.XMLElement, _nodeMap);
            }
            else if (info.ControlType == ControlType.combobox)
            {
                control = CreateComboBoxControl(info.XMLElement, _nodeMap);
            }

            // For controls that do not require additional check if they are supported by the underlying API.
            if (info.ControlType == ControlType.label)
            {
                control = CreateLabelControl(info.XMLElement, _nodeMap);
            }
            else if (info.ControlType == ControlType.checkbox)
            {
                control = CreateCheckBoxControl(info.XMLElement, _nodeMap);
            }
            else if (info.ControlType == ControlType.editbox)
            {
                control = CreateEditBoxControl(info.XMLElement, _nodeMap);
            }
            else if (info.ControlType == ControlType.button)
            {
                control = CreateButtonControl(info.XMLElement, _nodeMap);
            }
            else if (info.ControlType == ControlType.customimage)
            {
                // The customimage type is built as the ROI control.
                control = CreateROIControl(info.XMLElement, _nodeMap);
            }
            else if (info.ControlType == ControlType.lut)
            {
                control = CreateLUTControl(info.XMLElement, _nodeMap);
            }

            else if (info.ControlType == ControlType.selector)
            {
                control = CreateSelectorControl(info.XMLElement, _nodeMap);
            }
            else if (info.ControlType == ControlType.console)
            {
                // Console controls also need the camera object as well as the nodemap.
                control = CreateConsoleControl(info.XMLElement, _nodeMap, _camera);
            }
            else if (info.ControlType == ControlType.rangeslider)
            {
                control = CreateRangeSliderControl(info.XMLElement, _nodeMap);
            }
            else if (info.ControlType == ControlType.fileaccess)
            {
                control = CreateFileAccessControl(info.XMLElement, _nodeMap);
            }


            // We are assuming that if it is created via this method, it will be shown.
            // Thus add this control into the view list.
            if (_allControls == null)
            {
                _allControls = new CameraControlCollection();
            }

            // In debug mode any null result is replaced by a placeholder. That placeholder is then
            // added to _allControls, so it gets disconnected on dispose.
            if (_debugModeEnabled)
            {
                if (control == null)
                {
                    control = CreateDummyControl(name);
                }
            }

            if (control != null)
            {
                _allControls.Add(control);
            }

            return control;
        }

        /// <summary>
        /// Find controls based on GenICam SFNC (GenICam Standard Feature Naming) naming convention
        /// http://www.emva.org/wp-content/uploads/GenICam_SFNC_v2_3.pdf
        /// </summary>
        /// <param name="SFNCName"></param>
        /// <returns></returns>
        public List<UserControl> GetControlByGenICamSFNCName(string SFNCName)
        {
            List<UserControl> result = new List<UserControl>();
            List<string> matchingSFNCNames = new List<string>();

            foreach (KeyValuePair<string, ControlInformationStruct> keyValuePair in _controlElements)
            {
                if (keyValuePair.Value.XMLElement == null)
                    continue;

                // Only entries parsed from the XML are matched. Placeholders have no
                // NodeToControl.
                if (keyValuePair.Value.XMLElement.PropertyToControl.Equals(SFNCName))
                {
                    matchingSFNCNames.Add(keyValuePair.Key);
                }
            }

            foreach (string controlID in matchingSFNCNames)
            {
                UserControl control = GetControlByName(controlID);

                if (control != null)
                {
                    result.Add(control);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the list of Control IDs
        /// </summary>
        /// <returns>List of available controls in GUI XML</returns>
        public List<string> GetControlNameList()
        {
            // The list is cached on first call. Calling this before parsing finishes freezes a
            // partial list.
            if (_controlNameList == null)
            {
                _controlNameList = new List<string>();
                _controlNameList.AddRange(_controlElements.Keys);
            }

            return _controlNameList;
        }

        //
        // Visitor Pattern for creating widgets from parsing XML file.
        //
        public BaseClass CreateDummyControl(string controlID, bool isEssential = false)
        {
            try
            {

                ControlInformationStruct info = new ControlInformationStruct();

                // Try finding control 
                if (!_controlElements.TryGetValue(controlID, out info))
                {
                    // An ID unknown to the parser gets a fresh helper with a null element.
                    // ParseXElements is never called on it, so every setting keeps its field
                    // default.
                    info = new ControlInformationStruct();
                    info.XMLElement = new XMLXElementHelper(null, _mapper.DetermineControlTypeFromNodeName(controlID));
                    info.ControlType = _mapper.DetermineControlTypeFromNodeName(controlID);
                }

                // This entry may be the one shared in _controlElements, so the asterisked label is
                // stored there as well. Any later real build for the same ID will also carry the
                // asterisk label.
                info.XMLElement.ControlNameLabel = controlID + " *";
                info.XMLElement.UseDefaultControlNameLabel = false;

                BaseClass control = null;
                // title is built here but not used later in this method.
                string title = controlID + "*";
                // create table container
                if (info.ControlType == ControlType.table)
                {
                    TableContainer table = new TableContainer();
                    control = table;
                }
                // create stack panel container
                else if (info.ControlType == ControlType.stackpanel)
                {
                    StackPanelContainer spanel = new StackPanelContainer();
                    control = spanel;
                }
                // create tab container
                else if (info.ControlType == ControlType.tab)
                {
                    TabContainer tab = new TabContainer();
                    control = tab;
                }
                else if (info.ControlType == ControlType.slider)
                {
                    control = new SliderControl();
                }
                else if (info.ControlType == ControlType.logslider)
                {
                    control = new LogarithmicSliderControl();
                }
                else if (info.ControlType == ControlType.radiobutton)
                {
                    control = new RadioButtonControl();
                }
                else if (info.ControlType == ControlType.combobox)
                {
                    control = new ComboBoxControl();
                }
                // For controls that do not require additional check if supported by the underlying API.
                else if (info.ControlType == ControlType.label)
                {
                    control = new LabelControl();
                }
                else if (info.ControlType == ControlType.checkbox)
                {
                    control = new CheckboxControl();
                }
                else if (info.ControlType == ControlType.editbox)
                {
                    control = new EditBoxControl();
                }
                else if (info.ControlType == ControlType.button)
                {
                    control = new ButtonControl();
                }
                else if (info.ControlType == ControlType.customimage)
                {
                    CustomImageControl customImageControl = new CustomImageControl();
                    try
                    {
                        // Clearing first detaches the live content so that only the dummyGrid
                        // resource from the control's own resources is shown.
                        customImageControl.rootLayout.Children.Clear(); // unset reference to this dummy control.
                        Grid placeholderDummyGrid = customImageControl.rootLayout.Resources["dummyGrid"] as Grid;

                        if (placeholderDummyGrid != null)
                        {
                            customImageControl.rootLayout.Children.Add(placeholderDummyGrid);
                        }

                        customImageControl._featureAvailable = false;
                    }
                    catch (Exception) { }

                    customImageControl._featureAvailable = false;

                    control = customImageControl;
                }

                else if (info.ControlType == ControlType.lut)
                {
                    LUTControl lutControl = new LUTControl();

                    try
                    {
                        lutControl.rootLayout.Children.Clear(); // unset reference to this dummy control.
                        Grid placeholderDummyGrid = lutControl.rootLayout.Resources["dummyGrid"] as Grid;

                        if (placeholderDummyGrid != null)
                        {
                            lutControl.rootLayout.Children.Add(placeholderDummyGrid);
                        }

                        lutControl._featureAvailable = false;
                    }
                    catch (Exception) { }

                    control = lutControl;
                }
                else if (info.ControlType == ControlType.selector)
                {
                    control = new SelectorControl();
                }
                else if (info.ControlType == ControlType.console)
                {
                    control = new ConsoleControl();
                }
                else if (info.ControlType == ControlType.rangeslider)
                {
                    control = new RangeSliderControl();
                }
                else if (info.ControlType == ControlType.fileaccess)
                {
                    control = new FileAccessControl();
                }
                else
                {
                    control = new EditBoxControl();
                    title += " (unknown type)";
                }

                SetDummyControlProperties(info.XMLElement, control);

                control.SetNameLabelBoldness(true);

                if (isEssential)
                {
                    control.BorderBrush = Brushes.Red;
                    control.BorderThickness = new Thickness(2);
                }

                // When the mapper cannot classify the ID (undefined), the tooltip says the feature
                // was not found rather than not implemented.
                if (info.ControlType != ControlType.undefined)
                {
                    control.SetToolTip("Feature not implemented.");
                }
                else
                {
                    control.SetToolTip("Feature not found.");
                }


                return control;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem creating dummy control.", ex);
                return null;
            }
        }

        /// <summary>
        /// Concrete visitor class for Class Table Container. 
        /// If there IS a type mismatch, exception shall be thrown.
        /// </summary>
        /// <param name="helper"></param>
        private BaseClass CreateTableControl(XMLXElementHelper helper)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating Table Container. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating Table Container. XElement is null");
            }

            try
            {
                // Create a class
                TableContainer control = new TableContainer();
                // The serial number is passed to containers for their own log messages.
                control._serialNumber = _serialNumber;

                // Set Control Properties in bulk
                SetControlProperties(null, helper, control, true);

                control.NumberOfColumns = helper.NumOfColumns;
                control.NumberOfRows = helper.NumOfRows;

                // The container receives the helper's lists themselves, not copies, so any change
                // made on one side is seen by the other.
                control.ChildrenStringList = helper.ChildrenList;
                control.ChildrenPositionList = helper.ChildPositionList;

                control.RowHeights = helper.RowHeights;
                control.ColumnWidths = helper.ColWidths;

                control.CellHorizontalAlignmentStringList = helper.cellHorizontalAlignmentStringList;
                control.CellVerticalAlignmentStringList = helper.cellVerticalAlignmentStringList;

                control.ShowBorder = helper.ShowBorder;
                control.ShowGridLine = helper.ShowGridLine;

                control.RowSpanList = helper.RowSpanList;
                control.ColumnSpanList = helper.ColumnSpanList;

                // This may be null when the container has no Children element, because the list is
                // created only while reading the first child.
                control.RequiredChildren = helper.EssentialChildrenList;
                control.Parser = this;

                // The children are added again each time this container is built, so
                // _requiredControlNames can hold repeated names.
                foreach (string childName in control.ChildrenStringList)
                {
                    _requiredControlNames.Add(childName);
                }

                return control;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating Table Container control.", ex);

                return null;
            }
        }

        /// <summary>
        /// Concrete visitor class for Class StackPanel Container. 
        /// If there IS a type mismatch, exception shall be thrown.
        /// </summary>
        /// <param name="helper"></param>
        private BaseClass CreateStackPanelControl(XMLXElementHelper helper)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating StackPanel Container. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating StackPanel Container. XElement is null");
            }

            try
            {
                // Create a class
                StackPanelContainer control = new StackPanelContainer();
                control._serialNumber = _serialNumber;

                // Set Control Properties in bulk
                SetControlProperties(null, helper, control, true);

                control.ChildrenStringList = helper.ChildrenList;

                control.CellHorizontalAlignmentStringList = helper.cellHorizontalAlignmentStringList;
                control.CellVerticalAlignmentStringList = helper.cellVerticalAlignmentStringList;

                control.ShowBorder = helper.ShowBorder;
                control.RequiredChildren = helper.EssentialChildrenList;

                // The container's own orientation is left in place unless the XML set one.
                if (!helper.UseDefaultLayoutOrientation)
                {
                    control.LayoutOrientation = helper.LayoutOrientation;
                }

                control.Parser = this;

                foreach (string childName in control.ChildrenStringList)
                {
                    _requiredControlNames.Add(childName);
                }

                return control;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating StackPanel container.", ex);

                return null;
            }
        }

        /// <summary>
        /// Concrete visitor class for Class Tab Container. 
        /// If there IS a type mismatch, exception shall be thrown.
        /// </summary>
        /// <param name="helper"></param>
        private BaseClass CreateTabControl(XMLXElementHelper helper)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating Tab Container. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating Tab Container. XElement is null");
            }

            try
            {
                // Create a class
                TabContainer control = new TabContainer();
                control._serialNumber = _serialNumber;

                // Set Control Properties in bulk
                SetControlProperties(null, helper, control, true);

                control.TabNameList = helper.TabNameList;
                control.ChildrenStringList = helper.ChildrenList;
                control.ChildrenIndexList = helper.TabIndexList;

                control.Parser = this;
                control.RequiredChildren = helper.EssentialChildrenList;

                if (!helper.UseDefaultTabOrientation)
                {
                    control.TabOrientation = helper.TabOrientation;
                }

                foreach (string childName in control.ChildrenStringList)
                {
                    _requiredControlNames.Add(childName);
                }

                return control;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating Tab Container.", ex);

                return null;
            }
        }

        #region functor for parsing GUI File
        /// <summary>
        /// Concrete visitor class for Class ComboBox Control. 
        /// If there IS a type mismatch, exception shall be thrown.
        /// </summary>
        /// <param name="helper">XMLHelper, containing all the attributes of the given node.</param>
        private BaseClass CreateComboBoxControl(XMLXElementHelper helper, INodeMap nodemap)
        {
            if (helper == null)
            {
                // Each builder throws on a null helper but returns null for any other failure,
                // which leaves the fallback to GetControlByName.
                log.Error($"{FormatedSerialNumber}Problem generating ComboBox Control. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating ComboBox Control. XElement is null");
            }

            try
            {
                ComboBoxControl out_control = new ComboBoxControl();

                SetControlProperties(nodemap, helper, out_control);

                // The node name is recorded so the nodemap walk will not create a placeholder for
                // a feature that already has a control.
                _usedStandardControlNames.Add(helper.PropertyToControl);
                return out_control;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating ComboBox control.", ex);

                return null;
            }
        }

        /// <summary>
        /// Concrete visitor class for Class Label Control. 
        /// If there IS a type mismatch, exception shall be thrown.
        /// </summary>
        /// <param name="helper"></param>
        private BaseClass CreateLabelControl(XMLXElementHelper helper, INodeMap nodemap)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating Label Control. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating Label Control. XElement is null");
            }

            try
            {
                LabelControl out_control = new LabelControl();

                SetControlProperties(nodemap, helper, out_control);

                // Content visibility is applied only to labels.
                if (!helper.UseDefaultContentVisibility)
                {
                    out_control.ContentVisibility = helper.ContentVisibility;
                }

                _usedStandardControlNames.Add(helper.PropertyToControl);
                return out_control;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating Label control.", ex);

                return null;
            }
        }

        /// <summary>
        /// Concrete visitor class for Class Editbox Control. 
        /// </summary>
        /// <param name="helper"></param>
        private BaseClass CreateEditBoxControl(XMLXElementHelper helper, INodeMap nodemap)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating Editbox Control. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating Editbox Control. XElement is null");
            }

            try
            {
                // Create a class
                EditBoxControl out_control = new EditBoxControl();

                // settingIntegerDisplay
                out_control.SetIntegerDisplay(helper.IntegerOnly);

                // Set Control Properties
                SetControlProperties(nodemap, helper, out_control);
                _usedStandardControlNames.Add(helper.PropertyToControl);
                return out_control;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating EditBox control.", ex);

                return null;
            }
        }


        /// <summary>
        /// Concrete visitor class for Class Checkbox Control. 
        /// </summary>
        /// <param name="helper"></param>
        private BaseClass CreateCheckBoxControl(XMLXElementHelper helper, INodeMap nodemap)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating Checkbox Control. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating Checkbox Control. XElement is null");
            }

            try
            {
                CheckboxControl out_control = new CheckboxControl();

                SetControlProperties(nodemap, helper, out_control);

                _usedStandardControlNames.Add(helper.PropertyToControl);

                return out_control;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating CheckBox control.", ex);

                return null;
            }
        }

        /// <summary>
        /// Concrete visitor class for Class Slider Control. 
        /// If there IS a type mismatch, exception shall be thrown.
        /// </summary>
        private BaseClass CreateSliderControl(XMLXElementHelper helper, INodeMap nodemap)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating Slider Control. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating Slider Control. XElement is null");
            }

            try
            {
                SliderControl out_control = new SliderControl();

                SetControlProperties(nodemap, helper, out_control);

                // For Slider Control
                if (!helper.UseDefaultNameLabelVisibility)
                {
                    out_control.NameLabelVisibility = helper.NameLabelVisibility;
                }

                if (!helper.UseDefaultUnitLabelVisibility)
                {
                    out_control.UnitLabelVisibility = helper.UnitLabelVisibility;
                }

                if (!helper.UseDefaultMinLabelWidth)
                {
                    out_control.MinLabelWidth = helper.MinLabelWidth;
                }

                if (!helper.UseDefaultMaxLabelWidth)
                {
                    out_control.MaxLabelWidth = helper.MaxLabelWidth;
                }

                if (!helper.UseDefaultMinEditBoxWidth)
                {
                    out_control.MinEditBoxWidth = helper.MinEditBoxWidth;
                }

                if (!helper.UseDefaultMaxEditBoxWidth)
                {
                    out_control.MaxEditBoxWidth = helper.MaxEditBoxWidth;
                }

                _usedStandardControlNames.Add(helper.PropertyToControl);

                return out_control;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating slider control.", ex);

                return null;
            }
        }

        /// <summary>
        /// Concrete visitor class for Class Logarithmic Slider Control. 
        /// If there IS a type mismatch, exception shall be thrown.
        /// </summary>
        private BaseClass CreateLogSliderControl(XMLXElementHelper helper, INodeMap nodemap)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating LogarithmicSlider Control. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating LogarithmicSlider Control. XElement is null");
            }

            try
            {
                LogarithmicSliderControl out_control = new LogarithmicSliderControl();

                SetControlProperties(nodemap, helper, out_control);

                // For Log Slider Control
                if (!helper.UseDefaultNameLabelVisibility)
                {
                    out_control.NameLabelVisibility = helper.NameLabelVisibility;
                }

                if (!helper.UseDefaultUnitLabelVisibility)
                {
                    out_control.UnitLabelVisibility = helper.UnitLabelVisibility;
                }

                if (!helper.UseDefaultMinLabelWidth)
                {
                    out_control.MinLabelWidth = helper.MinLabelWidth;
                }

                if (!helper.UseDefaultMaxLabelWidth)
                {
                    out_control.MaxLabelWidth = helper.MaxLabelWidth;
                }

                if (!helper.UseDefaultMinEditBoxWidth)
                {
                    out_control.MinEditBoxWidth = helper.MinEditBoxWidth;
                }

                if (!helper.UseDefaultMaxEditBoxWidth)
                {
                    out_control.MaxEditBoxWidth = helper.MaxEditBoxWidth;
                }

                _usedStandardControlNames.Add(helper.PropertyToControl);

                return out_control;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating LogarithmicSlider control.", ex);

                return null;
            }
        }

        /// <summary>
        /// Concrete visitor class for Class Button Control. 
        /// If there IS a type mismatch, exception shall be thrown.
        /// </summary>
        /// <param name="helper"></param>
        private BaseClass CreateButtonControl(XMLXElementHelper helper, INodeMap nodemap)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating Button Control. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating Button Control. XElement is null");
            }

            try
            {
                ButtonControl out_control = new ButtonControl();

                SetControlProperties(nodemap, helper, out_control);

                if (!helper.UseDefaultButtonLabel)
                {
                    out_control.ButtonLabel = helper.ButtonLabel;
                }

                _usedStandardControlNames.Add(helper.PropertyToControl);

                return out_control;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating Button control.", ex);

                return null;
            }
        }


        /// <summary>
        /// Concrete visitor class for Class Radio Button Control. 
        /// If there IS a type mismatch, exception shall be thrown.
        /// </summary>
        /// <param name="helper"></param>
        private BaseClass CreateRadioButtonControl(XMLXElementHelper helper, INodeMap nodemap)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating RadioButton Control. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating RadioButton Control. XElement is null");
            }

            try
            {
                RadioButtonControl out_control = new RadioButtonControl();

                SetControlProperties(nodemap, helper, out_control);

                _usedStandardControlNames.Add(helper.PropertyToControl);

                return out_control;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating RadioButton control.", ex);

                return null;
            }
        }


        private BaseClass CreateRangeSliderControl(XMLXElementHelper helper, INodeMap nodemap)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating RangeSlider Control. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating RangeSlider Control. XElement is null");
            }

            try
            {
                RangeSliderControl out_control = new RangeSliderControl();

                SetControlProperties(nodemap, helper, out_control);

                // For RangeSlider Control
                if (!helper.UseDefaultNameLabelVisibility)
                {
                    out_control.NameLabelVisibility = helper.NameLabelVisibility;
                }

                if (!helper.UseDefaultUnitLabelVisibility)
                {
                    out_control.UnitLabelVisibility = helper.UnitLabelVisibility;
                }

                if (!helper.UseDefaultMinLabelWidth)
                {
                    out_control.MinLabelWidth = helper.MinLabelWidth;
                }

                if (!helper.UseDefaultMaxLabelWidth)
                {
                    out_control.MaxLabelWidth = helper.MaxLabelWidth;
                }

                if (!helper.UseDefaultMinEditBoxWidth)
                {
                    out_control.MinEditBoxWidth = helper.MinEditBoxWidth;
                }

                if (!helper.UseDefaultMaxEditBoxWidth)
                {
                    out_control.MaxEditBoxWidth = helper.MaxEditBoxWidth;
                }

                // Range sliders are not recorded in _usedStandardControlNames, so their nodes can
                // still receive placeholder entries.
                return out_control;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating RangeSlider control.", ex);

                return null;
            }
        }

        /// <summary>
        /// Concrete visitor class for Class LUT Control. 
        /// If there IS a type mismatch, exception shall be thrown.
        /// </summary>
        /// <param name="helper"></param>
        private BaseClass CreateLUTControl(XMLXElementHelper helper, INodeMap nodemap)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating LUT Control. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating LUT Control. XElement is null");
            }

            try
            {
                LUTControl lutControl = new LUTControl();
                SetControlProperties(nodemap, helper, lutControl);
                // LUT, ROI and Selector controls are also not recorded in
                // _usedStandardControlNames.
                return lutControl;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating LUT control.", ex);

                return null;
            }
        }


        /// <summary>
        /// Concrete visitor class for Class ROI/Image Control. 
        /// If there IS a type mismatch, exception shall be thrown.
        /// </summary>
        /// <param name="helper"></param>
        private BaseClass CreateROIControl(XMLXElementHelper helper, INodeMap nodemap)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating ROI Control. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating ROI Control. XElement is null");
            }

            try
            {
                CustomImageControl out_control = new CustomImageControl();
                SetControlProperties(nodemap, helper, out_control);

                return out_control;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating ROI control.", ex);

                return null;
            }
        }


        /// <summary>
        /// Concrete visitor class for Class Selecter Control. 
        /// If there IS a type mismatch, exception shall be thrown.
        /// </summary>
        /// <param name="helper"></param>
        private BaseClass CreateSelectorControl(XMLXElementHelper helper, INodeMap nodemap)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating Selector Control. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating Selector Control. XElement is null");
            }

            try
            {
                SelectorControl out_control = new SelectorControl();
                SetControlProperties(nodemap, helper, out_control);

                return out_control;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating Selector control.", ex);

                return null;
            }
        }

        /// <summary>
        /// Concrete visitor class for Class Console Control. 
        /// If there IS a type mismatch, exception shall be thrown.
        /// </summary>
        /// <param name="helper"></param>
        private BaseClass CreateConsoleControl(XMLXElementHelper helper, INodeMap nodemap, IManagedCamera camera)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating Console Control. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating Console Control. XElement is null");
            }

            if (camera == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating Console Control. ManagedCamera object is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating Console Control. ManagedCamera object is null");
            }

            if (nodemap == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating Console Control. NodeMap object is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating Console Control. NodeMap object is null");
            }

            try
            {
                ConsoleControl consoleControl = new ConsoleControl();
                SetControlProperties(nodemap, helper, consoleControl);

                // This uses the field _camera rather than the parameter. Both hold the same camera
                // passed to the constructor.
                consoleControl.Connect(_camera);

                return consoleControl;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating Console control.", ex);

                return null;
            }
        }

        /// <summary>
        /// Concrete visitor class for Class FileAccess Control. 
        /// If there IS a type mismatch, exception shall be thrown.
        /// </summary>
        /// <param name="helper"></param>
        private BaseClass CreateFileAccessControl(XMLXElementHelper helper, INodeMap nodemap)
        {
            if (helper == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating FileAccess Control. XElement is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating FileAccess Control. XElement is null");
            }

            if (nodemap == null)
            {
                log.Error($"{FormatedSerialNumber}Problem generating FileAccess Control. NodeMap object is null");
                throw new ArgumentException($"{FormatedSerialNumber}Problem generating FileAccess Control. NodeMap object is null");
            }

            try
            {
                FileAccessControl fileAccess = new FileAccessControl();
                SetControlProperties(nodemap, helper, fileAccess);
                // The file-access control connects with empty node names in both string arguments.
                fileAccess.Connect(nodemap, "", "");
                return fileAccess;
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem generating FileAccess control.", ex);

                return null;
            }
        }


        /// <summary>
        /// Set widget control's correct value; if available, default.
        /// </summary>
        /// <param name="nodemap"></param>
        /// <param name="helper"></param>
        /// <param name="control"></param>
        /// <param name="isContainer"></param>
        private void SetControlProperties(INodeMap nodemap, XMLXElementHelper helper, BaseClass control, bool isContainer = false)
        {
            // Set Mapper always - it doesnt matter.
            control.SetMapper(_mapper);

            // Attach control if not container
            if (!isContainer)
            {
                // Exact type comparison is used here, so a subclass of SelectorControl,
                // RangeSliderControl or ConsoleControl would take the generic Connect path.
                if (control.GetType() == typeof(SelectorControl))
                {
                    SelectorControl selectorControl = control as SelectorControl;
                    selectorControl.Connect(helper.SelectorEnableNodeName, helper.SelectorEnumNodeName, nodemap);
                }
                else if (control.GetType() == typeof(RangeSliderControl))
                {
                    RangeSliderControl rangeSliderControl = control as RangeSliderControl;
                    rangeSliderControl.Connect(nodemap, helper.LowerLimitNodeName, helper.UpperLimitNodeName);
                }
                else if (control.GetType() == typeof(ConsoleControl))
                {
                    ConsoleControl consoleControl = control as ConsoleControl;
                    consoleControl.TxNodeName = helper.TxNodeName;
                    consoleControl.RxNodeName = helper.RxNodeName;

                    control.SetNameLabelBoldness(helper.NameLabelBoldness);
                    control.SetVisibility(helper.ControlVisibility);
                    control.SetControlID(helper.ControlID);

                    // ConsoleControl returns early. Its range, size, tooltip and decimal settings
                    // are never applied, and the caller connects it to the camera afterwards.
                    return;
                }
                else
                {
                    // This passes ControlNameLabel, which is an empty string when the XML sets
                    // none.
                    control.Connect(nodemap, helper.PropertyToControl, helper.ControlNameLabel);
                }
            }

            // These three are applied to every control type, containers included, and come after
            // Connect.
            control.SetNameLabelBoldness(helper.NameLabelBoldness);
            control.SetVisibility(helper.ControlVisibility);
            control.SetControlID(helper.ControlID);

            // As these controls have unique properties and other controls dont
            // Need to do type checking explicitly -- cant do it earlier because of sanity.
            try
            {
                if (control is SliderControl)
                {
                    if (!helper.UseDefaultLayoutPosition)
                    {
                        SliderControl slider = control as SliderControl;
                        // Only the first true flag applies, in this order: label on top, label on
                        // bottom, slider left, slider right.
                        if (helper.LabelAppearOnTop)
                        {
                            slider.NameLabelOnTop = true;
                        }
                        else if (helper.LabelAppearOnBottom)
                        {
                            slider.NameLabelOnBottom = true;
                        }
                        else if (helper.SliderAppearLeft)
                        {
                            slider.SliderAppearLeft();
                        }
                        else if (helper.SliderAppearRight)
                        {
                            slider.SliderAppearRight();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem configuring SliderControl.", ex);
            }

            // As these controls have unique properties and other controls dont
            // Need to do type checking explicitly -- cant do it earlier because of sanity.
            try
            {

                if (control is LogarithmicSliderControl)
                {
                    if (!helper.UseDefaultLayoutPosition)
                    {
                        LogarithmicSliderControl logslider = control as LogarithmicSliderControl;
                        if (helper.LabelAppearOnTop)
                        {
                            logslider.NameLabelOnTop = true;
                        }
                        else if (helper.LabelAppearOnBottom)
                        {
                            logslider.NameLabelOnBottom = true;
                        }
                        else if (helper.SliderAppearLeft)
                        {
                            logslider.SliderAppearLeft();
                        }
                        else if (helper.SliderAppearRight)
                        {
                            logslider.SliderAppearRight();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem configuring LogarithmicSliderControl.", ex);
            }

            // As these controls have unique properties and other controls dont
            // Need to do type checking explicitly -- cant do it earlier because of sanity.
            try
            {
                if (control is RangeSliderControl)
                {
                    if (!helper.UseDefaultLayoutPosition)
                    {
                        RangeSliderControl rangeSlider = control as RangeSliderControl;
                        if (helper.LabelAppearOnTop)
                        {
                            rangeSlider.NameLabelOnTop = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem configuring RangeSliderControl.", ex);
            }

            if (!helper.UseDefaultRangeMin)
            {
                control.SetMin(helper.RangeMin);
            }
            if (!helper.UseDefaultRangeMax)
            {
                control.SetMax(helper.RangeMax);
            }
            if (!helper.UseDefaultControlNameLabel)
            {
                control.SetControlNameLabel(helper.ControlNameLabel);
            }
            if (!helper.UseDefaultNameLabelVisibility)
            {
                control.SetNameLabelVisibility(helper.NameLabelVisibility);
            }
            // Unlike most settings, the tooltip is applied whenever it is non-empty, whatever
            // UseDefaultToolTip says.
            if (helper.Tooltip.Length > 0)
            {
                control.SetToolTip(helper.Tooltip);
            }

            if (!helper.UseDefaultControlMaxSize)
            {
                // A size is applied only as a width and height pair. If only the width is given,
                // the height is still passed as 0.
                control.SetMaximumControlSize(new Size(helper.MaxControlWidth, helper.MaxControlHeight));
            }

            if (!helper.UseDefaultControlMinSize)
            {
                control.SetMinimumControlSize(new Size(helper.MinControlWidth, helper.MinControlHeight));
            }

            if (!helper.UseDefaultControlHeight)
            {
                control.SetControlHeight(helper.ControlHeight);
            }
            if (!helper.UseDefaultControlWidth)
            {
                control.SetControlWidth(helper.ControlWidth);
            }

            if (!helper.UseDefaultRefreshTime)
            {
                control.SetRefreshTime(helper.RefreshTime);
            }

            if (!helper.UseDefaultMargin)
            {
                // The margin is converted to a uniform Thickness, so the same value applies on all
                // four sides.
                control.SetMargin(new Thickness(helper.Margin));
            }

            // A control's own DecimalPlaces overrides the root value of _decimalPlaces, which
            // defaults to 2.
            if (helper.UseDefaultDecimalPlaces)
            {
                control.SetDecimalPlaces(_decimalPlaces);
            }
            else
            {
                control.SetDecimalPlaces(helper.DecimalPlaces);
            }
        }

        /// <summary>
        /// Set dummy control info from XML.
        /// </summary>
        /// <param name="helper"></param>
        /// <param name="control"></param>
        private void SetDummyControlProperties(XMLXElementHelper helper, BaseClass control)
        {
            // Placeholders get the same layout options as real controls but are never connected to
            // a node, and decimal places are not set.
            control.SetNameLabelBoldness(helper.NameLabelBoldness);
            control.SetVisibility(helper.ControlVisibility);
            control.SetControlID(helper.ControlID);

            // As these controls have unique properties and other controls dont
            // Need to do type checking explicitly -- cant do it earlier because of sanity.
            try
            {
                if (control is SliderControl)
                {
                    SliderControl slider = control as SliderControl;

                    if (!helper.UseDefaultLayoutPosition)
                    {
                        if (helper.LabelAppearOnTop)
                        {
                            slider.NameLabelOnTop = true;
                        }
                        else if (helper.LabelAppearOnBottom)
                        {
                            slider.NameLabelOnBottom = true;
                        }
                        else if (helper.SliderAppearLeft)
                        {
                            slider.SliderAppearLeft();
                        }
                        else if (helper.SliderAppearRight)
                        {
                            slider.SliderAppearRight();
                        }
                    }

                    if (!helper.UseDefaultUnitLabelVisibility)
                    {
                        slider.SetUnitLabelVisibility(helper.UnitLabelVisibility);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem configuring dummy SliderControl.", ex);
            }

            // As these controls have unique properties and other controls dont
            // Need to do type checking explicitly -- cant do it earlier because of sanity.
            try
            {

                if (control is LogarithmicSliderControl)
                {
                    LogarithmicSliderControl logslider = control as LogarithmicSliderControl;
                    if (!helper.UseDefaultLayoutPosition)
                    {
                        if (helper.LabelAppearOnTop)
                        {
                            logslider.NameLabelOnTop = true;
                        }
                        else if (helper.LabelAppearOnBottom)
                        {
                            logslider.NameLabelOnBottom = true;
                        }
                        else if (helper.SliderAppearLeft)
                        {
                            logslider.SliderAppearLeft();
                        }
                        else if (helper.SliderAppearRight)
                        {
                            logslider.SliderAppearRight();
                        }
                    }
                    if (!helper.UseDefaultUnitLabelVisibility)
                    {
                        logslider.SetUnitLabelVisibility(helper.UnitLabelVisibility);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem configuring dummy LogSliderControl.", ex);
            }

            // As these controls have unique properties and other controls dont
            // Need to do type checking explicitly -- cant do it earlier because of sanity.
            try
            {

                if (control is RangeSliderControl)
                {
                    RangeSliderControl rangeSlider = control as RangeSliderControl;
                    if (!helper.UseDefaultLayoutPosition)
                    {
                        if (helper.LabelAppearOnTop)
                        {
                            rangeSlider.NameLabelOnTop = true;
                        }
                    }
                    if (!helper.UseDefaultUnitLabelVisibility)
                    {
                        rangeSlider.SetUnitLabelVisibility(helper.UnitLabelVisibility);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug($"{FormatedSerialNumber}Problem configuring dummy RangeSliderControl.", ex);
            }

            if (!helper.UseDefaultRangeMin)
            {
                control.SetMin(helper.RangeMin);
            }
            if (!helper.UseDefaultRangeMax)
            {
                control.SetMax(helper.RangeMax);
            }
            if (!helper.UseDefaultControlNameLabel)
            {
                control.SetControlNameLabel(helper.ControlNameLabel);
            }
            if (!helper.UseDefaultNameLabelVisibility)
            {
                control.SetNameLabelVisibility(helper.NameLabelVisibility);
            }
            if (helper.Tooltip.Length > 0)
            {
                control.SetToolTip(helper.Tooltip);
            }

            if (!helper.UseDefaultControlMaxSize)
            {
                control.SetMaximumControlSize(new Size(helper.MaxControlWidth, helper.MaxControlHeight));
            }

            if (!helper.UseDefaultControlMinSize)
            {
                control.SetMinimumControlSize(new Size(helper.MinControlWidth, helper.MinControlHeight));
            }

            if (!helper.UseDefaultControlHeight)
            {
                control.SetControlHeight(helper.ControlHeight);
            }

            if (!helper.UseDefaultControlWidth)
            {
                control.SetControlWidth(helper.ControlWidth);
            }


            if (!helper.UseDefaultRefreshTime)
            {
                control.SetRefreshTime(helper.RefreshTime);
            }

            if (!helper.UseDefaultMargin)
            {
                control.SetMargin(new Thickness(helper.Margin));
            }
        }
        #endregion

    }
}
