/*
 * Builds a camera status bar and its context menu from an XML layout. ParserUI starts a
 * BackgroundWorker that reads the debug and decimal-place settings and fetches the camera node
 * map. The worker then turns each Category element into a StatusbarHierarchicalModel tree, whose
 * ParseElements reads the Item and SubCategory children. The finished list goes through
 * ReportProgress, so BindToViewModel builds the WPF TextBlocks and MenuItems in the
 * ProgressChanged handler. RunWorkerCompleted then raises UICreationCompletedEventCallback with
 * the WrapPanel. Node maps and mappers are shared fields filled lazily, and Cleanup walks the
 * models to disconnect their view models.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// Holds the node maps, mappers, worker and generated WPF elements for parsing. The models
    /// list, panel and menu are not reset, so running ParserUI again appends to them rather than
    /// replacing them.
    /// </summary>
    class ViewerParser
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ViewerParser));

        #region nested classes
        /// <summary>
        /// One category of the layout. Its Item children become DynamicStatusBarViewModel entries
        /// in Children and its SubCategory children become nested models in SubModels; both are
        /// filled only when ParseElements is called after construction.
        /// </summary>
        internal class StatusbarHierarchicalModel
        {
            private static readonly ILog log = LogManager.GetLogger(typeof(StatusbarHierarchicalModel));

            #region private fields
            private List<DynamicStatusBarViewModel> _children;
            private List<StatusbarHierarchicalModel> _subModels;
            private string _categoryName;
            private XElement _element;
            private string _tooltip;
            /// <summary>
            /// Fallback precision that BindToViewModel uses for items without their own
            /// DecimalPlaces entry. The parser overwrites it for top-level categories, while
            /// sub-models created in ParseElements keep this value of 2.
            /// </summary>
            private int _defaultDecimalPlaces = 2;
            /// <summary>
            /// Set by the parser on top-level models only and put in front of log text as is.
            /// Sub-models created in ParseElements keep the empty string.
            /// </summary>
            internal string _serialNumber = "";
            /// <summary>
            /// Maps an item's Name to its DecimalPlaces value. Keys are added with Add, so two
            /// items in one category with the same Name and a DecimalPlaces setting make
            /// ParseElements throw.
            /// </summary>
            private Dictionary<string, int> _decimalPlaces;
            #endregion

            #region internal parameters
            /// <summary>
            /// Gives a prefix such as "[SN:1234] " when a serial number is set and an empty string
            /// otherwise, so it can be put in front of log text without a check.
            /// </summary>
            internal string FormattedSerialNumber
            {
                get
                {
                    if (!string.IsNullOrEmpty(_serialNumber))
                    {
                        return String.Format("[SN:{0}] ", _serialNumber);
                    }
                    return "";
                }
            }
            #endregion

            #region public parameters
            public string CategoryName
            {
                get
                {
                    return _categoryName;
                }
                set
                {
                    _categoryName = value;
                }
            }
            public List<DynamicStatusBarViewModel> Children
            {
                get
                {
                    return _children;
                }
            }
            public List<StatusbarHierarchicalModel> SubModels
            {
                get
                {
                    return _subModels;
                }
            }
            public string ToolTip
            {
                get
                {
                    return _tooltip;
                }
                set
                {
                    _tooltip = value;
                }
            }
            public int DefaultDecimalPlaces
            {
                get
                {
                    return _defaultDecimalPlaces;
                }
                set
                {
                    _defaultDecimalPlaces = value;
                }
            }
            public Dictionary<string, int> DecimalPlaces
            {
                get
                {
                    return _decimalPlaces;
                }
            }
            #endregion

            /// <summary>
            /// Only stores the element. Tooltip, children and sub-models stay unset until
            /// ParseElements runs, and a null element is only detected there.
            /// </summary>
            public StatusbarHierarchicalModel(XElement element, string categoryName)
            {
                this._element = element;
                _categoryName = categoryName;

                _decimalPlaces = new Dictionary<string, int>();
            }

            #region internal methods
            /// <summary>
            /// Reads the element in a fixed order: the tooltip, then every SubCategory recursively,
            /// then every Item. Each setting is taken from an attribute first and from a child
            /// element of the same name only when the attribute is absent, so the attribute wins
            /// when both exist.
            /// </summary>
            internal void ParseElements()
            {
                //throw exception if the given element is null
                if (_element == null)
                {
                    // The message carries the raw serial number without the [SN:] brackets. The
                    // exception aborts the whole parse; called from the parser's worker, it ends
                    // DoWork before any progress is reported.
                    log.Error(String.Format("{0}XElement is null. Aborting!", _serialNumber));
                    throw new Exception(String.Format("{0}XElement is null. Aborting!", _serialNumber));
                }

                // A Tooltip attribute or element replaces any tooltip the caller set beforehand;
                // when neither exists, the caller's value is kept.
                XAttribute tooltipAttribute = _element.Attribute("Tooltip");
                if (tooltipAttribute != null)
                {
                    _tooltip = tooltipAttribute.Value;
                }
                else
                {
                    XElement tooltipElement = _element.Element("Tooltip");
                    if (tooltipElement != null)
                    {
                        _tooltip = tooltipElement.Value;
                    }
                }

                //Check subcategories Element/Attributes
                if (_element.Elements("SubCategory") != null)
                {
                    if (SubModels == null)
                    {
                        _subModels = new List<StatusbarHierarchicalModel>();
                    }
                    // Each SubCategory becomes its own model. Only its Name and Tooltip attributes
                    // are read here, though the child's own ParseElements can still pick up a
                    // Tooltip element.
                    var subcategories = _element.Elements("SubCategory");

                    if (subcategories != null)
                    {
                        foreach (var item in subcategories)
                        {
                            //get name
                            string categoryName = "";
                            XAttribute categoryNameAttribute = item.Attribute("Name");
                            if (categoryNameAttribute != null)
                            {
                                categoryName = categoryNameAttribute.Value;
                            }

                            //get summary
                            string summary = "";
                            XAttribute summaryAttribute = item.Attribute("Tooltip");
                            if (summaryAttribute != null)
                            {
                                summary = summaryAttribute.Value;
                            }

                            // Recursion depth follows the nesting of SubCategory elements. A
                            // child's own SubCategory and Item elements are fully parsed before
                            // the child is added to _subModels.
                            StatusbarHierarchicalModel cat = new StatusbarHierarchicalModel(item, categoryName);
                            cat.ToolTip = summary;
                            cat.ParseElements();

                            _subModels.Add(cat);
                        }
                    }
                }

                //Check Item Elements
                if (_element.Elements("Item") != null)
                {
                    var items = _element.Elements("Item");

                    if (items != null)
                    {
                        // Elements never returns null, so Children is created here even for a
                        // category with no Item elements. This lets BindToViewModel iterate it
                        // without a null check.
                        if (_children == null)
                        {
                            _children = new List<DynamicStatusBarViewModel>();
                        }
                        //check for namespace attribute/element
                        foreach (var item in items)
                        {
                            // One view model is built per Item and added to Children only after
                            // every setting below has been read. A namespace that fails to parse
                            // skips the item, and a missing Name throws.
                            DynamicStatusBarViewModel child = new DynamicStatusBarViewModel();

                            XAttribute namespaceAttribute = item.Attribute("Namespace");
                            if (namespaceAttribute != null)
                            {
                                try
                                {
                                    // Lower-casing lets values such as "GenTL" match the lowercase
                                    // enum members like gentl. An unknown value logs a warning,
                                    // and the continue drops this Item from Children entirely.
                                    child.UINamespace = (UINameSpace)Enum.Parse(typeof(UINameSpace), namespaceAttribute.Value.ToLower());
                                }
                                catch (Exception)
                                {
                                    log.Warn(String.Format("{1}Unknown control namespace: \"{0}\" found.", namespaceAttribute, _serialNumber));
                                    continue;
                                }
                            }
                            else
                            {
                                // Same parsing for a Namespace child element. If neither the
                                // attribute nor the element exists, UINamespace keeps whatever
                                // value the new view model starts with.
                                XElement namespaceElement = item.Element("Namespace");
                                if (namespaceElement != null)
                                {
                                    try
                                    {
                                        child.UINamespace = (UINameSpace)Enum.Parse(typeof(UINameSpace), namespaceElement.Value.ToLower());
                                    }
                                    catch (Exception)
                                    {
                                        log.Warn(String.Format("{1}Unknown control namespace: \"{0}\" found.", namespaceElement, _serialNumber));
                                        continue;
                                    }
                                }
                            }

                            // Name is the only required setting. It keys the DecimalPlaces
                            // dictionary and is the feature name later passed to
                            // LabelControl.Connect, so without it the whole parse stops with an
                            // exception.
                            XAttribute nameAttribute = item.Attribute("Name");
                            if (nameAttribute != null)
                            {
                                child.Name = nameAttribute.Value;
                            }
                            else
                            {
                                XElement nameElement = item.Element("Name");
                                if (nameElement != null)
                                {
                                    child.Name = nameElement.Value;
                                }
                                else
                                {
                                    log.Fatal(String.Format("{1}XML error: Name attribute not found in {0}.", item.Value, _serialNumber));
                                    throw new Exception(String.Format("{1}XML error: Name attribute not found in {0}.", item.Value, _serialNumber));
                                }
                            }

                            XAttribute typeAttribute = item.Attribute("Type");
                            if (typeAttribute != null)
                            {
                                try
                                {
                                    // Unlike an unknown namespace, an unknown Type only logs a
                                    // warning, and the item is kept with its existing ItemType.
                                    child.ItemType = (DynamicStatusBarItemTypes)Enum.Parse(typeof(DynamicStatusBarItemTypes), typeAttribute.Value.ToLower());
                                }
                                catch (Exception)
                                {
                                    log.Warn(String.Format("{1}Unknown control type attribute: \"{0}\" found.", typeAttribute.Value, _serialNumber));
                                }
                            }
                            else
                            {
                                XElement typeElement = item.Element("Type");
                                if (typeElement != null)
                                {
                                    try
                                    {
                                        child.ItemType = (DynamicStatusBarItemTypes)Enum.Parse(typeof(DynamicStatusBarItemTypes), typeElement.Value.ToLower());
                                    }
                                    catch (Exception)
                                    {
                                        log.Warn(String.Format("{1}Unknown control type Element: \"{0}\" found.", typeElement.Value, _serialNumber));
                                    }
                                }
                            }

                            // TryParse sets its out value to 0 on failure, so the fallback to 2 is
                            // reassigned. DecimalPlaces="abc" stores 2 and "4" stores 4. Items
                            // with no setting get no entry and later use DefaultDecimalPlaces.
                            XAttribute decimalAttribute = item.Attribute("DecimalPlaces");
                            if (decimalAttribute != null)
                            {
                                int temporalPlaces = 2;
                                if (!Int32.TryParse(decimalAttribute.Value, out temporalPlaces))
                                {
                                    temporalPlaces = 2;
                                }
                                _decimalPlaces.Add(child.Name, temporalPlaces);
                            }
                            else
                            {
                                XElement decimalElement = item.Element("DecimalPlaces");
                                if (decimalElement != null)
                                {
                                    int temporalPlaces = 2;
                                    if (!Int32.TryParse(decimalElement.Value, out temporalPlaces))
                                    {
                                        temporalPlaces = 2;
                                    }
                                    _decimalPlaces.Add(child.Name, temporalPlaces);
                                }
                            }

                            // Onoff sets the initial visibility. Boolean.TryParse accepts "true"
                            // or "false" in any letter case, and any other text leaves boolTemp
                            // false, so Onoff="yes" hides the item. Without the setting, IsVisible
                            // is left as it was.
                            XAttribute onoffAttribute = item.Attribute("Onoff");
                            if (onoffAttribute != null)
                            {
                                try
                                {
                                    bool boolTemp = false;
                                    Boolean.TryParse(onoffAttribute.Value, out boolTemp);
                                    child.IsVisible = boolTemp;
                                }
                                catch (Exception)
                                {
                                    log.Warn(String.Format("{1}Unknown On/off flag attribute: \"{0}\" found.", onoffAttribute.Value, _serialNumber));
                                }
                            }
                            else
                            {
                                XElement onoffElement = item.Element("Onoff");
                                if (onoffElement != null)
                                {
                                    try
                                    {
                                        bool boolTemp = false;
                                        Boolean.TryParse(onoffElement.Value, out boolTemp);
                                        child.IsVisible = boolTemp;
                                    }
                                    catch (Exception)
                                    {
                                        log.Warn(String.Format("{1}Unknown Onoff flag Element: \"{0}\" found.", onoffAttribute.Value, _serialNumber));
                                    }
                                }
                            }

                            // The item's own tooltip. When it is empty, BindToViewModel asks the
                            // connected label control for one instead.
                            XAttribute ToolTipAttribute = item.Attribute("Tooltip");
                            if (ToolTipAttribute != null)
                            {
                                try
                                {
                                    child.ToolTip = ToolTipAttribute.Value;
                                }
                                catch (Exception)
                                {
                                    log.Warn(String.Format("{1}Unknown ToolTip text attribute: \"{0}\" found.", onoffAttribute.Value, _serialNumber));
                                }
                            }
                            else
                            {
                                XElement ToolTipElement = item.Element("Tooltip");
                                if (ToolTipElement != null)
                                {
                                    try
                                    {
                                        child.ToolTip = ToolTipElement.Value;
                                    }
                                    catch (Exception)
                                    {
                                        log.Warn(String.Format("{1}Unknown ToolTip text Element: \"{0}\" found.", ToolTipElement.Value, _serialNumber));
                                    }
                                }
                            }
                            _children.Add(child);
                        }
                    }
                }
            }

            /// <summary>
            /// Walks the tree depth-first, calling Disconnect on each view model and then on each
            /// sub-model. Lists that were never created are skipped, and nothing is removed from
            /// the model.
            /// </summary>
            public void Disconnect()
            {
                if (Children != null)
                {
                    foreach (DynamicStatusBarViewModel item in Children)
                    {
                        item.Disconnect();
                    }
                }
                if (_subModels != null)
                {
                    foreach (StatusbarHierarchicalModel item in _subModels)
                    {
                        item.Disconnect();
                    }
                }
            }
            #endregion
        }
        #endregion

        #region public delegate
        /// <summary>
        /// Signature of the completion notification. The panel is the WrapPanel that holds the
        /// status labels, or null when no progress was reported before the worker finished.
        /// </summary>
        public delegate void StatusbarCreationCompleted(WrapPanel panel);
        #endregion

        #region public event
        public event StatusbarCreationCompleted UICreationCompletedEventCallback;
        #endregion

        #region private fields
        /// <summary>
        /// Used to fetch a node map that was not passed to the constructor, at the moment a feature
        /// from that namespace is first needed.
        /// </summary>
        private IManagedCamera _camera;
        private BackgroundWorker _worker;
        private XElement _xmlRoot;
        private SpinnakerNET.GenApi.INodeMap _gentlNodeMap;
        private SpinnakerNET.GenApi.INodeMap _streamNodeMap;
        private SpinnakerNET.GenApi.INodeMap _camNodeMap;

        /// <summary>
        /// Top-level models built on the worker thread and handed to the UI thread through
        /// ReportProgress; nested SubCategory models hang off each entry.
        /// </summary>
        private List<StatusbarHierarchicalModel> _models;

        private WrapPanel _panel;
        private ContextMenu _menu;
        /// <summary>
        /// Read from the XML in DoWork. When true, features that cannot be connected or are
        /// unavailable still get a label with placeholder text instead of being skipped.
        /// </summary>
        private bool _debugModeActive;
        /// <summary>
        /// Document-wide default precision, read in DoWork and copied into each top-level model's
        /// DefaultDecimalPlaces.
        /// </summary>
        private int _decimalPlaces = 2;
        /// <summary>
        /// One Mapper per node map. _mapper is built in DoWork for the camera node map; the other
        /// two are created on first use in BindToViewModel and reused for every later item of their
        /// namespace.
        /// </summary>
        private Mapper _mapper;
        private Mapper _genTLMapper;
        private Mapper _streamMapper;

        private string _serialNumber = "";
        #endregion

        #region public parameters
        /// <summary>
        /// True while the worker runs. Calling ParserUI at that point would make RunWorkerAsync
        /// throw InvalidOperationException.
        /// </summary>
        internal bool IsBusy
        {
            get
            {
                return _worker != null && _worker.IsBusy;
            }
        }

        /// <summary>
        /// Same "[SN:...] " prefix as the nested model's FormattedSerialNumber, used in the debug
        /// messages written while binding.
        /// </summary>
        internal string FormatedSerialNumber
        {
            get
            {
                if (!string.IsNullOrEmpty(_serialNumber))
                {
                    return String.Format("[SN:{0}] ", _serialNumber);
                }
                return "";
            }
        }

        /// <summary>
        /// Null until the progress handler has run, so read it in or after
        /// UICreationCompletedEventCallback.
        /// </summary>
        public WrapPanel Panel
        {
            get
            {
                return _panel;
            }
        }

        public ContextMenu Menu
        {
            get
            {
                return _menu;
            }
        }

        public List<StatusbarHierarchicalModel> Models
        {
            get
            {
                return _models;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Any node map argument may be null and is then fetched lazily from the camera. The serial
        /// number is read only when the camera node map is supplied; otherwise the log prefixes
        /// stay empty. Parsing does not start until ParserUI is called.
        /// </summary>
        public ViewerParser(IManagedCamera camera, SpinnakerNET.GenApi.INodeMap genicamNodeMap,
            SpinnakerNET.GenApi.INodeMap streamNodeMap, SpinnakerNET.GenApi.INodeMap genTLNodemap, XElement xmlRoot)
        {
            _xmlRoot = xmlRoot;
            _camera = camera;
            _gentlNodeMap = genTLNodemap;
            _streamNodeMap = streamNodeMap;
            _camNodeMap = genicamNodeMap;

            if (_camNodeMap != null)
            {
                _serialNumber = BaseClass.RetrieveDeviceID(_camNodeMap);
            }

            _models = new List<StatusbarHierarchicalModel>();

            _worker = new BackgroundWorker();
            // Progress reporting has to be enabled because the parsed models reach the UI through
            // ReportProgress, which throws InvalidOperationException without it.
            _worker.WorkerReportsProgress = true;

            _worker.DoWork += worker_DoWork;
            _worker.ProgressChanged += worker_ProgressChanged;
            _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }


        /// <summary>
        /// The progress and completion handlers run on the synchronization context that is current
        /// when this is called. Calling it from the WPF UI thread is what lets BindToViewModel
        /// create controls there.
        /// </summary>
        public void ParserUI()
        {
            _worker.RunWorkerAsync(_xmlRoot);
        }

        /// <summary>
        /// Disconnects every model in the list and, through them, their view models, but leaves the
        /// panel, menu and models in place.
        /// </summary>
        public void Cleanup()
        {
            if (_models != null)
            {
                foreach (StatusbarHierarchicalModel item in _models)
                {
                    item.Disconnect();
                }
            }
        }
        #endregion

        #region RoutedEvents
        /// <summary>
        /// Makes each label only ever grow. When the text widens, MinWidth rises to the new width,
        /// so a width of 60 that grows to 80 stays 80 even when a later value needs only 70. The
        /// labels after it in the WrapPanel then do not shift back. Shrink events are only marked
        /// handled.
        /// </summary>
        private void Textblock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width > e.PreviousSize.Width)
            {
                try
                {
                    TextBlock tb = (TextBlock)sender;
                    if (tb != null)
                    {
                        tb.MinWidth = e.NewSize.Width;
                        e.Handled = true;
                    }
                }
                catch (Exception)
                {
                    //an exception will be thrown if ViewerParser is still creating the UI. Ignore exceptions
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Unchecks every checkable sibling of the clicked item, found through its parent
        /// ContextMenu or MenuItem. OfType skips separators, and non-checkable entries such as
        /// Check All, Uncheck All and sub-category headers are left alone. Because IsChecked is
        /// bound two-way to IsVisible, this writes false to each sibling's IsVisible.
        /// </summary>
        private void contextmenu_uncheck_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                IEnumerable<MenuItem> miparent = null;
                MenuItem mi = (MenuItem)sender;
                if (mi.Parent is ContextMenu) miparent = ((ContextMenu)mi.Parent).Items.OfType<MenuItem>();
                if (mi.Parent is MenuItem) miparent = ((MenuItem)mi.Parent).Items.OfType<MenuItem>();
                if (miparent != null)
                {
                    foreach (MenuItem item in miparent)
                    {
                        if (item.IsCheckable && item != mi) item.IsChecked = false;
                    }
                }
            }
        }

        

        /// <summary>
        /// Mirror of the uncheck handler: it sets IsChecked on every checkable sibling, which
        /// writes true to each view model's IsVisible through the same two-way binding.
        /// </summary>
        private void contextmenu_check_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                IEnumerable<MenuItem> miparent = null;
                MenuItem mi = (MenuItem)sender;
                if (mi.Parent is ContextMenu) miparent = ((ContextMenu)mi.Parent).Items.OfType<MenuItem>();
                if (mi.Parent is MenuItem) miparent = ((MenuItem)mi.Parent).Items.OfType<MenuItem>();
                if (miparent != null)
                {
                    foreach (MenuItem item in miparent)
                    {
                        if (item.IsCheckable && item != mi) item.IsChecked = true;
                    }
                }
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Runs after the progress handler has built the controls. If DoWork threw before reporting
        /// progress, _panel can still be null here, because the error in e is not checked.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (UICreationCompletedEventCallback != null)
            {
                UICreationCompletedEventCallback(_panel);
            }
        }

        /// <summary>
        /// Only progress value 50, which DoWork reports once together with the model list, triggers
        /// UI creation. The menu and panel are created here on first use, on the UI thread, because
        /// WPF controls are tied to the thread that creates them.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int state = e.ProgressPercentage;
            switch (state)
            {
                case 50:
                    {
                        List<StatusbarHierarchicalModel> models = e.UserState as List<StatusbarHierarchicalModel>;
                        if (_menu == null)
                        {
                            _menu = new ContextMenu();
                        }
                        if (_panel == null)
                        {
                            _panel = new WrapPanel();
                        }
                        BindToViewModel(null, models);
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Turns models into menu entries and status labels. For each model it builds a MenuItem
        /// and recurses into each sub-model with that MenuItem as parent. Then, for each child, it
        /// connects a LabelControl for the child's namespace, adds a bound TextBlock to _panel and
        /// adds a checkable entry to the MenuItem. The MenuItem goes to parentMenu, or to _menu at
        /// the top level, only if the section has a connected control or a viewerctrl item.
        /// </summary>
        private void BindToViewModel(MenuItem parentMenu, List<StatusbarHierarchicalModel> models)
        {
            foreach (StatusbarHierarchicalModel item in models)
            {
                MenuItem mi = new MenuItem();
                mi.Header = item.CategoryName;
                if (!string.IsNullOrEmpty(item.ToolTip))
                {
                    mi.ToolTip = item.ToolTip;
                }

                //here we check for subcategories
                if (item.SubModels != null && item.SubModels.Count > 0)
                {
                    // Sub-models are passed one at a time in a one-item list, so each becomes a
                    // submenu of mi. These submenus come before mi's own entries and are dropped
                    // along with mi if mi is later skipped.
                    foreach (StatusbarHierarchicalModel childModel in item.SubModels)
                    {
                        List<StatusbarHierarchicalModel> subList = new List<StatusbarHierarchicalModel>();
                        subList.Add(childModel);
                        BindToViewModel(mi, subList);
                    }
                }

                // Stays true unless a viewerctrl child is seen; below, it decides whether a
                // section with no connected control can be dropped.
                bool berefoundInSection = true;
                foreach (DynamicStatusBarViewModel child in item.Children)
                {
                    switch (child.UINamespace)
                    {
                        case UINameSpace.genicam:
                            // Fetched lazily when neither the constructor nor DoWork provided the
                            // camera node map. A failed fetch is ignored and the field stays null.
                            if (_camNodeMap == null)
                            {
                                try
                                {
                                    _camNodeMap = _camera.GetNodeMap();
                                }
                                catch { }
                            }
                            // Uses the _mapper built in DoWork; a node map fetched just above does
                            // not get a mapper of its own here.
                            LabelControl labelControl = new LabelControl();
                            labelControl.SetMapper(_mapper);
                            labelControl._serialNumber = _serialNumber;
                            try
                            {
                                // If Connect throws, the item is skipped in normal mode and gets
                                // neither a label nor a menu entry. In debug mode the control is
                                // kept and shows "<Feature not found>".
                                labelControl.Connect(_camNodeMap, child.Name);
                            }
                            catch (Exception)
                            {
                                log.Debug(string.Format("{1}Feature {0} not found.", child.Name, FormatedSerialNumber));
                                //null this component label
                                if (!_debugModeActive)
                                {
                                    labelControl = null;
                                    continue; //move to next UI statusbar element
                                }
                                else
                                {
                                    labelControl.ControlNameLabel = child.Name;
                                    labelControl.ContentLabel = "<Feature not found>";
                                    log.Debug(string.Format("{1}Creating dummy label for {0} feature", child.Name, FormatedSerialNumber));
                                }

                            }
                            child.GeniCamLabelControl = labelControl;
                            // A connected but unavailable feature is disconnected and skipped in
                            // normal mode. Clearing GeniCamLabelControl makes the section check
                            // below ignore it. Debug mode keeps it with "<Feature not
                            // implemented>".
                            if (!labelControl.GetFeatureAvailability())
                            {
                                if (!_debugModeActive)
                                {
                                    try
                                    {
                                        labelControl.Disconnect();
                                    }
                                    catch { }
                                    child.GeniCamLabelControl = null;
                                    continue; //move to next UI statusbar element
                                }
                                else
                                {
                                    labelControl.ControlNameLabel = child.Name;
                                    labelControl.ContentLabel = "<Feature not implemented>";
                                    log.Debug(string.Format("{1}Creating dummy label for {0} feature", child.Name, FormatedSerialNumber));
                                }
                            }

                            break;
                        case UINameSpace.gentl:
                            // Same flow as the genicam case, but against the transport-layer
                            // device node map and a _genTLMapper created once from it on first
                            // use. If the fetch fails, the mapper is built with a null node map.
                            if (_gentlNodeMap == null)
                            {
                                try
                                {
                                    _gentlNodeMap = _camera.GetTLDeviceNodeMap();
                                }
                                catch
                                { }
                            }
                            if (_genTLMapper == null)
                            {
                                _genTLMapper = new Mapper(_xmlRoot, _gentlNodeMap);
                            }
                            
                            LabelControl labelControlGenTL = new LabelControl();
                            labelControlGenTL.SetMapper(_genTLMapper);
                            labelControlGenTL._serialNumber = _serialNumber;
                            try { labelControlGenTL.Connect(_gentlNodeMap, child.Name); } catch (Exception)
                            {
                                //null this component label
                                if (!_debugModeActive)
                                {
                                    labelControlGenTL = null;
                                    continue; //move to next UI statusbar element
                                }
                                else
                                {
                                    labelControlGenTL.ControlNameLabel = child.Name;
                                    labelControlGenTL.ContentLabel = "<Feature not found>";
                                    log.Debug(string.Format("{1}Creating dummy label for {0} feature", child.Name, FormatedSerialNumber));
                                }
                            }
                            child.GeniCamLabelControl = labelControlGenTL;
                            if (!labelControlGenTL.GetFeatureAvailability())
                            {
                                if (!_debugModeActive)
                                {
                                    try
                                    {
                                        labelControlGenTL.Disconnect();
                                    }
                                    catch { }
                                    child.GeniCamLabelControl = null;
                                    continue; //move to next UI statusbar element
                                }
                                else
                                {
                                    labelControlGenTL.ControlNameLabel = child.Name;
                                    labelControlGenTL.ContentLabel = "<Feature not implemented>";
                                    log.Debug(string.Format("{1}Creating dummy label for {0} feature", child.Name, FormatedSerialNumber));
                                }
                            }

                            break;
                        case UINameSpace.stream:
                            // Same flow again for the stream node map and _streamMapper, each
                            // fetched or created once on first use and reused for later stream
                            // items.
                            if (_streamNodeMap == null)
                            {
                                _streamNodeMap = _camera.GetTLStreamNodeMap();
                            }
                            if (_streamMapper == null)
                            {
                                _streamMapper = new Mapper(_xmlRoot, _streamNodeMap);
                            }

                            LabelControl labelControlStream = new LabelControl();
                            labelControlStream.SetMapper(_streamMapper);
                            labelControlStream._serialNumber = _serialNumber;
                            try { labelControlStream.Connect(_streamNodeMap, child.Name); } catch (Exception)
                            {
                                //null this component label
                                if (!_debugModeActive)
                                {
                                    labelControlStream = null;
                                    continue; //move to next UI statusbar element
                                }
                                else
                                {
                                    labelControlStream.ControlNameLabel = child.Name;
                                    labelControlStream.ContentLabel = "<Feature not found>";
                                    log.Debug(string.Format("{1}Creating dummy label for {0} feature", child.Name, FormatedSerialNumber));
                                }
                            }
                            child.GeniCamLabelControl = labelControlStream;
                            if (!labelControlStream.GetFeatureAvailability())
                            {
                                if (!_debugModeActive)
                                {
                                    try
                                    {
                                        labelControlStream.Disconnect();
                                    }
                                    catch { }
                                    child.GeniCamLabelControl = null;
                                    continue; //move to next UI statusbar element
                                }
                                else
                                {
                                    labelControlStream.ControlNameLabel = child.Name;
                                    labelControlStream.ContentLabel = "<Feature not implemented>";
                                    log.Debug(string.Format("creating dummy label for {0} feature", child.Name));
                                }
                            }

                            break;
                        // viewerctrl items get no label control, but their presence keeps the
                        // section's menu even when no feature is connected.
                        case UINameSpace.viewerctrl:
                            berefoundInSection = false;
                            break;
                        // undefined items also get no control, but they still receive a TextBlock
                        // and a menu entry below.
                        case UINameSpace.undefined:
                            break;
                        default:
                            break;
                    }
                    // Precision comes from the item's own DecimalPlaces entry, else from the model
                    // default. With DecimalPlaces="3" on one item and a document default of 1,
                    // that item shows 3 places and its siblings 1.
                    if (child.GeniCamLabelControl != null)
                    {
                        /*
                         * Check for Decimal precision in xml file
                         */

                        int temporalPlaces = 2;//default value
                        if (item.DecimalPlaces.TryGetValue(child.Name, out temporalPlaces))
                        {
                            child.GeniCamLabelControl.DecimalPlaces = temporalPlaces;
                        }
                        else
                        {
                            child.GeniCamLabelControl.DecimalPlaces = item.DefaultDecimalPlaces;
                        }
                    }

                    //Label inside statusbar
                    TextBlock statusLabel = new TextBlock();
                    // The label's text and visibility come from bindings to the view model's Text
                    // and TextVisibility. The label is added to _panel even for items without a
                    // connected control, such as viewerctrl or undefined ones.
                    Binding bindText = new Binding("Text");
                    bindText.Source = child;
                    Binding bindingText = new Binding("TextVisibility");
                    bindingText.Source = child;
                    statusLabel.SetBinding(TextBlock.TextProperty, bindText);
                    statusLabel.SetBinding(TextBlock.VisibilityProperty, bindingText);
                    statusLabel.Margin = new Thickness(8, 0, 8, 0);
                    statusLabel.TextTrimming = TextTrimming.CharacterEllipsis;
                    statusLabel.FontWeight = FontWeights.DemiBold;
                    statusLabel.FontSize = 11.5;
                    statusLabel.SizeChanged += Textblock_SizeChanged;
                    _panel.Children.Add(statusLabel);   //label



                    //Menu
                    MenuItem subMenuItem = new MenuItem();
                    // IsChecked starts from IsVisible and is also bound two-way to it. Ticking or
                    // unticking the entry, or the Check All and Uncheck All handlers, writes back
                    // to the view model's IsVisible.
                    subMenuItem.IsCheckable = true;
                    subMenuItem.IsChecked = child.IsVisible;

                    Binding bindSubMenuValue = new Binding("Text");
                    bindSubMenuValue.Source = child;
                    Binding bindIsChecked = new Binding("IsVisible");
                    bindIsChecked.Source = child;
                    bindIsChecked.Mode = BindingMode.TwoWay;
                    subMenuItem.SetBinding(MenuItem.HeaderProperty, bindSubMenuValue);
                    subMenuItem.SetBinding(MenuItem.IsCheckedProperty, bindIsChecked);
                    // The XML tooltip wins. Only when it is empty does the tooltip come from the
                    // connected label control, and items with neither get none.
                    if (string.IsNullOrEmpty(child.ToolTip))
                    {
                        if (child.GeniCamLabelControl != null)
                        {
                            subMenuItem.ToolTip = child.GeniCamLabelControl.GetToolTip();
                            statusLabel.ToolTip = child.GeniCamLabelControl.GetToolTip();
                        }
                    }
                    else
                    {
                        subMenuItem.ToolTip = child.ToolTip;
                        statusLabel.ToolTip = child.ToolTip;
                    }
                    mi.Items.Add(subMenuItem);//menu
                }

                //check if this is a non-genicam namespace
                if (berefoundInSection)
                {
                    //if it exists, add separator
                    bool beseedgenicamcontrol = true;
                    // For a section with no viewerctrl items, looks for any child that kept a
                    // label control. If none did, the continue skips the separator, the Check All
                    // and Uncheck All entries and adding mi, so the section has no menu, though
                    // its TextBlocks remain in the panel.
                    foreach (DynamicStatusBarViewModel child in item.Children)
                    {
                        if (child.GeniCamLabelControl != null)
                        {
                            beseedgenicamcontrol = false;
                            break;
                        }
                    }

                    if (beseedgenicamcontrol)
                    {
                        //continue to next section
                        continue;
                    }
                }

                // Kept sections get a separator, then Check All and Uncheck All, whose handlers
                // act on the checkable siblings inside this same MenuItem.
                mi.Items.Add(new Separator());

                //Add extra check/uncheck all in item menu
                MenuItem subMenuCheckAll = new MenuItem();
                subMenuCheckAll.IsCheckable = false;
                subMenuCheckAll.Header = "Check All";
                subMenuCheckAll.ToolTip = "Select all items";
                subMenuCheckAll.Click += contextmenu_check_Click;
                MenuItem subMenuUncheckAll = new MenuItem();
                subMenuUncheckAll.IsCheckable = false;
                subMenuUncheckAll.Header = "Uncheck All";
                subMenuUncheckAll.ToolTip = "Un-select all items";
                subMenuUncheckAll.Click += contextmenu_uncheck_Click;
                mi.Items.Add(subMenuCheckAll);
                mi.Items.Add(subMenuUncheckAll);

                //Add to context menu
                if (parentMenu == null)
                {
                    // Top-level sections go straight into the context menu; for sub-categories,
                    // the recursion above passed in their parent MenuItem.
                    _menu.Items.Add(mi);
                }
                else
                {
                    parentMenu.Items.Add(mi);
                }
            }
        }
        
        /// <summary>
        /// Runs on a pool thread and builds only data objects: settings, mapper and models. A
        /// failure while reading settings or fetching the camera node map is swallowed, which
        /// leaves _debugModeActive, _decimalPlaces or _mapper at their earlier values. An exception
        /// from ParseElements ends the worker without reporting progress.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            // The argument is the _xmlRoot that ParserUI passed in; the settings are read from
            // _xmlRoot directly, so both are the same element.
            XElement xmlParsedData = (XElement)e.Argument;


            try
            {
                _debugModeActive = XMLParser.CheckDebugFlag(_xmlRoot);
                _decimalPlaces = XMLParser.CheckDecimalPlaces(_xmlRoot);

                if (_camNodeMap == null)
                {
                    _camNodeMap = _camera.GetNodeMap();
                }
                _mapper = new Mapper(_xmlRoot, _camNodeMap);
            }
            catch
            { }


            // Descendants finds Category elements at any depth, not only direct children of the
            // root, and each becomes its own top-level model, in document order.
            IEnumerable<XElement> categoryItemsElement =
                (from item in xmlParsedData.Descendants("Category")
                 select item);
            int categoryElementCount = categoryItemsElement.Count<XElement>();

            //foreach item inside specific category
            foreach (XElement categoryElement in categoryItemsElement)
            {
                //get category name
                string categoryName = "";

                XAttribute categoryNameAttribute = categoryElement.Attribute("Name");
                if (categoryNameAttribute != null)
                {
                    categoryName = categoryNameAttribute.Value;
                }

                //get tooltip
                string tooltip = "";

                XAttribute tooltipAttribute = categoryElement.Attribute("Tooltip");
                if (tooltipAttribute != null)
                {
                    tooltip = tooltipAttribute.Value;
                }

                // Top-level models get the document's default precision and the serial number
                // before ParseElements runs, so their log messages carry the serial number.
                StatusbarHierarchicalModel subModels = new StatusbarHierarchicalModel(categoryElement, categoryName);
                subModels.ToolTip = tooltip;
                subModels.DefaultDecimalPlaces = _decimalPlaces;
                subModels._serialNumber = _serialNumber;
                subModels.ParseElements();

                _models.Add(subModels);

            }

            // The whole model list is sent once with the fixed value 50 that ProgressChanged waits
            // for, which hands the models to the UI thread for BindToViewModel.
            worker.ReportProgress(50, _models);
        }
        #endregion
    }
}
