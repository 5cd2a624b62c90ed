/*
 * Builds a tree of PropertyGridFeature objects from the GenApi category hierarchy of one or more
 * node maps, and serves that tree to a hierarchical view through GetChildren and HasChildren. Each
 * CreateModel or CreateSelectorModel call first loads a GUI XML: a device-supplied string, else an
 * Input.XML file, else an embedded default. It reads a debug flag and decimal places from that XML
 * and builds a Mapper that picks a control type per node name. The recursive builders walk
 * category features, skip unimplemented or Invisible nodes unless debug mode is on, and create a
 * UI control for each value feature through CreateControlForFeature. The selector variant nests
 * selected features under their selector and uses _knownNodeNames so a node is not listed twice.
 * Created controls accumulate in _allCameraControlObjects, which a model built with the copy
 * constructor shares and which selector builds can reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using log4net;
using SpinnakerNET;
using SpinnakerNET.GenApi;
using SpinnakerNET.GUI.WPFControls.Components;
using Visibility = SpinnakerNET.GenApi.Visibility;

namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// The model for the WPF et of concepts or data structures that are used to model the behavior of the PropertyGrid.
    ///    
    /// The Model defines the containment relationships between categories and features. Its method creates the internal data structures for all containment relationships and generates the control framework for every feature.
    /// The model has a few purposes:
    ///     * ntegrates with the WPF to provide hierarchical data
    ///     * allows property grid models to be built
    ///     * allows selectorNode models to be built
    ///     * Will parse input XML to build custom control
    /// </summary>
    internal class FeatureModel : IHierarchicalDataModel
    {
        /// <summary>
        /// Logger keyed by PropertyGridControl's type, so messages from this class are written
        /// under that logger name.
        /// </summary>
        private readonly static ILog log = LogManager.GetLogger(typeof(PropertyGridControl));

        /// <summary>
        /// When non-empty, LoadGUIXML parses this string and does not look for any file; it is set
        /// through GUIXML and must be set before a Create call to take effect.
        /// </summary>
        private string _guiXML = string.Empty;
        /// <summary>
        /// Recursion depth shared by both tree builders: incremented on entry and decremented on
        /// exit. A value of 1 means the builder is handling the direct children of the category it
        /// was first called with.
        /// </summary>
        private int _level = 0;
        /// <summary>
        /// Replaced by a fresh root on every Create call, so a rebuild discards the previous tree;
        /// GetChildren(null) returns this root's children.
        /// </summary>
        private PropertyGridFeature _rootFeature;
        private string _keyWords = string.Empty;
        private string _alternativeKeywords = string.Empty;
        private bool _searchDescriptionArea = false;
        private bool _searchWholeWords = false;
        private bool _matchCase = false;
        /// <summary>
        /// Set only by the single-map overloads; the list overloads fill _nodeMaps instead.
        /// </summary>
        private INodeMap _nodeMap;
        private List<INodeMap> _nodeMaps;
        /// <summary>
        /// Kept only by the single-map overloads; the list overloads build a local Mapper per map
        /// from the same XML.
        /// </summary>
        private Mapper _mapper;
        /// <summary>
        /// Read from the GUI XML on each Create call. When true, unimplemented and Invisible nodes
        /// are logged but still built into the tree rather than skipped.
        /// </summary>
        private bool _debugModeActive = false;
        /// <summary>
        /// Passed to every newly created control through SetDecimalPlaces; stays 2 until an XML has
        /// been read.
        /// </summary>
        private int _decimalPlaces = 2;
        internal string _serialNumber = "";
        /// <summary>
        /// Prefix for log messages: a serial "123" gives "[SN:123] ", while an empty serial gives
        /// an empty prefix so messages carry no tag.
        /// </summary>
        internal string FormattedSerialNumber { get { return string.IsNullOrEmpty(_serialNumber) ? string.Empty : string.Format("[SN:{0}] ", _serialNumber); } }
        /// <summary>
        /// Static, so it is shared by all FeatureModel instances; it is incremented for each node
        /// that passes the implemented and visibility checks and is not reset anywhere in this
        /// class.
        /// </summary>
        public static int count = 0;
        /// <summary>
        /// Visibility threshold for value features during building: a feature is attached only when
        /// its NodeVisibility compares at or below this value.
        /// </summary>
        private Visibility _visibility;

        /// <summary>
        /// Every control built by CreateControlForFeature, excluding controls that were reused;
        /// created lazily and shared by reference with models made through the copy constructor.
        /// </summary>
        private List<ICameraControl> _allCameraControlObjects;
        /// <summary>
        /// IDs of existing controls already reused in a selector build, so that a second feature
        /// with the same name gets a new control instead of taking the same one again.
        /// </summary>
        private List<string> _matchedExistingControls;

        #region FUNCTIONS

        

        /// <summary>
        /// Starts with an empty root so GetChildren and HasChildren work before any Create call.
        /// </summary>
        public FeatureModel()
        {
            _rootFeature = new PropertyGridFeature();
        }

        /// <summary>
        /// Shares the other model's root feature and control list by reference rather than copying
        /// them. _matchedExistingControls starts null here, so the first selector build can reuse
        /// any of the shared controls; all other settings start at their defaults.
        /// </summary>
        public FeatureModel(FeatureModel model)
        {
            _rootFeature = model.RootFeature;
            _allCameraControlObjects = model.AllControls;
        }

        /// <summary>
        /// Builds the plain (non-selector) tree for one map. The XML must be loaded before the
        /// Mapper is constructed because the Mapper takes the XML root. The cast of map["Root"]
        /// throws if that node is not an ICategory. The method returns true whenever it completes.
        /// </summary>
        public bool CreateModel(INodeMap map, Visibility visibility)
        {
            _nodeMap = map;
            _visibility = visibility;

            // Starts as null; LoadGUIXML assigns a new element in every branch and ignores the
            // value passed in.
            XElement _inputXMLRoot = null;
            // Load/create XML Input Wrapper
            _inputXMLRoot = LoadGUIXML(_inputXMLRoot);
            _debugModeActive = XMLParser.CheckDebugFlag(_inputXMLRoot);
            _decimalPlaces = XMLParser.CheckDecimalPlaces(_inputXMLRoot);
            // Map features for wrapper XML
            _mapper = new Mapper(_inputXMLRoot, _nodeMap);


            // Get the category nodes and enumerate the children to create
            // the categories and their related features.
            ICategory rootCategory = (ICategory)map["Root"];
            _rootFeature = new PropertyGridFeature();
            _rootFeature.FeatureDisplayName = "root";
            _rootFeature.FeatureName = "root";
            _rootFeature.NodeVisibility = Visibility.Beginner;
            // _level is 0 before this call, so the Root category's direct subcategories are
            // attached even if they end up empty, while deeper empty categories are pruned.
            CreateFeatureTreeModel(rootCategory, _rootFeature, map, _mapper);

            return true;
        }

        /// <summary>
        /// Builds one tree from several maps. When categoryStrings is given, entry i names the
        /// wrapper node for map i, so the list needs at least as many entries as maps or indexing
        /// throws. For example, two maps with {"Camera","Stream"} give the root two children, each
        /// holding its own map's tree. Without the list, all maps' categories merge directly under
        /// the root.
        /// </summary>
        public bool CreateModel(List<INodeMap> maps, Visibility visibility, List<string> categoryStrings = null)
        {
            _nodeMaps = maps;
            _visibility = visibility;

            XElement _inputXMLRoot = null;
            // Load/create XML Input Wrapper
            _inputXMLRoot = LoadGUIXML(_inputXMLRoot);
            _debugModeActive = XMLParser.CheckDebugFlag(_inputXMLRoot);
            _decimalPlaces = XMLParser.CheckDecimalPlaces(_inputXMLRoot);

            _rootFeature = new PropertyGridFeature();
            _rootFeature.FeatureDisplayName = "root";
            _rootFeature.FeatureName = "root";
            _rootFeature.NodeVisibility = Visibility.Beginner;

            int i = 0;

            // The foreach casts each INodeMap element to NodeMap, so an element of another
            // implementation throws InvalidCastException.
            foreach (NodeMap map in maps)
            {
                // Map features for wrapper XML
                Mapper mapper = new Mapper(_inputXMLRoot, map);


                // Get the category nodes and enumerate the children to create
                // the categories and their related features.
                ICategory rootCategory = (ICategory)map["Root"];

                if (categoryStrings != null)
                {
                    // Wrapper node per map, backed by that map's Root category so it has a Node
                    // like the other features.
                    PropertyGridFeature category = new PropertyGridFeature();
                    category.Model = this;
                    category.FeatureDisplayName = categoryStrings[i++];
                    category.FeatureName = category.FeatureDisplayName;
                    category.Node = rootCategory;
                    category.NodeVisibility = Visibility.Beginner;
                    // Falls back to the display name as tooltip when the Root category has no
                    // tooltip text.
                    category.ToolTipString = String.IsNullOrEmpty(rootCategory.ToolTip) ? category.FeatureDisplayName : rootCategory.ToolTip;
                    // _level is back to 0 here, so each map's top-level categories are kept under
                    // the wrapper node even when empty.
                    CreateFeatureTreeModel(rootCategory, category, map, mapper);

                    _rootFeature.ChildFeatures.Add(category);
                }
                else
                {
                    CreateFeatureTreeModel(rootCategory, _rootFeature, map, mapper);
                }
            }

            return true;
        }

        /// <summary>
        /// Create the root feature for a map. 
        /// </summary>
        public bool CreateSelectorModel(INodeMap map, Visibility visibility)
        {
            _nodeMap = map;
            _visibility = visibility;

            XElement _inputXMLRoot = null;
            _knownNodeNames = null;
            // Load/create XML Input Wrapper
            _inputXMLRoot = LoadGUIXML(_inputXMLRoot);
            _debugModeActive = XMLParser.CheckDebugFlag(_inputXMLRoot);
            _decimalPlaces = XMLParser.CheckDecimalPlaces(_inputXMLRoot);
            // Map features for wrapper XML
            _mapper = new Mapper(_inputXMLRoot, _nodeMap);


            // Get the category nodes and enumerate the children to create
            // the categories and their related features.
            ICategory rootCategory = (ICategory)map["Root"];
            _rootFeature = new PropertyGridFeature();
            _rootFeature.FeatureDisplayName = "root";
            _rootFeature.FeatureName = "root";
            _rootFeature.NodeVisibility = Visibility.Beginner;
            CreateSelectorBasedFeatureTreeModel(rootCategory, _rootFeature, map, _mapper);

            return true;
        }

        /// <summary>
        /// _knownNodeNames is reset once before the loop, so a node name placed while handling one
        /// map is skipped in every later map. The category-name rules match the non-selector list
        /// overload.
        /// </summary>
        public bool CreateSelectorModel(List<INodeMap> maps, Visibility visibility, List<string> categoryStrings = null)
        {
            _nodeMaps = maps;
            _visibility = visibility;

            XElement _inputXMLRoot = null;
            _knownNodeNames = null;
            // Load/create XML Input Wrapper
            _inputXMLRoot = LoadGUIXML(_inputXMLRoot);
            _debugModeActive = XMLParser.CheckDebugFlag(_inputXMLRoot);
            _decimalPlaces = XMLParser.CheckDecimalPlaces(_inputXMLRoot);
            _rootFeature = new PropertyGridFeature();
            _rootFeature.FeatureDisplayName = "root";
            _rootFeature.FeatureName = "root";

            int i = 0;

            foreach (NodeMap map in maps)
            {
                // Map features for wrapper XML
                Mapper mapper = new Mapper(_inputXMLRoot, map);


                // Get the category nodes and enumerate the children to create
                // the categories and their related features.
                ICategory rootCategory = (ICategory)map["Root"];


                if (categoryStrings != null)
                {
                    PropertyGridFeature category = new PropertyGridFeature();
                    category.Model = this;
                    category.FeatureDisplayName = categoryStrings[i++];
                    category.FeatureName = category.FeatureDisplayName;
                    category.NodeVisibility = Visibility.Beginner;
                    category.Node = rootCategory;
                    category.ToolTipString = String.IsNullOrEmpty(rootCategory.ToolTip) ? category.FeatureDisplayName : rootCategory.ToolTip;
                    CreateSelectorBasedFeatureTreeModel(rootCategory, category, map, mapper);

                    _rootFeature.ChildFeatures.Add(category);
                }
                else
                {
                    CreateSelectorBasedFeatureTreeModel(rootCategory, _rootFeature, map, mapper);
                }
            }

            return true;
        }

        /// <summary>
        /// Chooses the GUI XML by precedence: the _guiXML string, then Input.XML, then the embedded
        /// DefaultInput resource. A malformed Input.XML falls back to the default. A malformed
        /// _guiXML string is parsed outside any try, so its exception reaches the Create caller.
        /// </summary>
        private XElement LoadGUIXML(XElement _xmlRoot)
        {
            if (string.IsNullOrEmpty(_guiXML))
            {
                // A relative path resolved against the process's current directory, which is why
                // the success log records Environment.CurrentDirectory.
                if (System.IO.File.Exists("Input.XML"))
                {
                    bool successLoadingHostSideXML = true;
                    // Load xml
                    

                    try
                    {
                        _xmlRoot = XElement.Load("Input.XML");
                        log.Debug(string.Format("{1}GUI_XML_PATH = {0}.", Environment.CurrentDirectory.ToString(), FormattedSerialNumber));
                    }
                    catch (Exception)
                    {
                        log.Debug("Host-side GUI XML not found.");
                        successLoadingHostSideXML = false;
                    }

                    // Reached only when loading the existing file threw; the embedded default
                    // keeps the build going.
                    if (!successLoadingHostSideXML)
                    {
                        _xmlRoot = XElement.Parse(SpinnakerNET.GUI.Properties.Resources.DefaultInput);
                        log.Debug(string.Format("{0}GUI_XML_PATH = default.", FormattedSerialNumber));
                    }
                }
                else
                {
                    _xmlRoot = XElement.Parse(SpinnakerNET.GUI.Properties.Resources.DefaultInput);
                    log.Debug(string.Format("{0}GUI_XML_PATH = default.", FormattedSerialNumber));
                }
            }
            else
            {
                log.Debug(string.Format("{0}GUI_XML_PATH = device.", FormattedSerialNumber));
                _xmlRoot = XElement.Parse(_guiXML);
            }

            return _xmlRoot;
        }

        public List<ICameraControl> AllControls
        {
            get
            {
                // Returns the live list, not a copy; it is null until the first control has been
                // created.
                return _allCameraControlObjects;
            }
        }

        /// <summary>
        /// Used for adding _inputXMLRoot device information from the application.
        /// </summary>
        public string GUIXML
        {
            get { return _guiXML; }
            set { _guiXML = value; }
        }

        /// <summary>
        /// Search the description.
        /// </summary>     
        public bool SearchDescriptionArea
        {
            get { return _searchDescriptionArea; }
            set { _searchDescriptionArea = value; }
        }

        /// <summary>
        /// Search for whole words only (start and end of word have the match).
        /// </summary>
        public bool SearchWholeWords
        {
            get { return _searchWholeWords; }
            set { _searchWholeWords = value; }
        }

        /// <summary>
        /// Match cases.
        /// </summary>
        public bool MatchCase
        {
            get { return _matchCase; }
            set { _matchCase = value; }
        }

        /// <summary>
        /// The root feature; this feature has all of the model features as children.
        /// </summary>
        public PropertyGridFeature RootFeature
        {
            get { return _rootFeature; }
        }

        /// <summary>
        /// Concatenated default keywords and custom keywords for filtering.
        /// </summary>
        public string FullKeyWords
        {
            get
            {
                // For example, KeyWords "gain" with AlternativeKeywords "exposure" gives "gain
                // exposure", while an empty alternative returns KeyWords unchanged with no
                // trailing space.
                if (string.IsNullOrEmpty(this.AlternativeKeywords))
                {
                    return this.KeyWords;
                }
                else
                {
                    return this.KeyWords + " " + this.AlternativeKeywords;
                }
            }
        }

        /// <summary>
        /// Default space separated search keywords
        /// </summary>
        public string KeyWords
        {
            get { return _keyWords; }
            set { _keyWords = value; }
        }

        /// <summary>
        /// Additional space separated search keywords
        /// </summary>
        public string AlternativeKeywords
        {
            get { return _alternativeKeywords; }
            set { _alternativeKeywords = value; }
        }

        /// <summary>
        /// The current grid visibility so features can be added/removed from the parent feature accordingly.
        /// </summary>
        public Visibility CurrentGridVisibility
        {
            get { return _visibility; }
            // The builders read this threshold only while building, so changing it afterwards does
            // not re-filter features already in the tree.
            set { _visibility = value; }
        }
        #endregion

        #region PRIVATE FUNCTIONS


        /// <summary>
        /// Function gathers all the descendants of the root node.
        /// </summary>
        internal IEnumerable<PropertyGridFeature> GetAllChildren()
        {
            // Depth-first pre-order: each top-level child is followed by its own descendants
            // through PropertyGridFeature.GetAllChildren. The root itself is not included, and
            // OfType skips any entries that are not PropertyGridFeature.
            List<PropertyGridFeature> list = new List<PropertyGridFeature>();
            foreach (PropertyGridFeature feature in this._rootFeature.ChildFeatures.OfType<PropertyGridFeature>())
            {
                list.Add(feature);
                list.AddRange(feature.GetAllChildren());
            }
            return list;
        }

        /// <summary>
        /// Create a tree view model that represents the "Root" category.
        /// </summary>
        /// <param name="category"></param>
        /// <param name="parentFeature"></param>
        /// <param name="map"></param>
        /// <param name="mapper"></param>
        private void CreateFeatureTreeModel(ICategory category, PropertyGridFeature parentFeature, INodeMap map, Mapper mapper)
        {
            _level++;
            string space = new string(' ', 2);

            // Get all features in the default visibility level and add them.
            // If there is a category node (contains sub-features), that category
            // will only be added if there is at least one feature in the category.
            foreach (IValue item in category.Features)
            {
                if (item is ICategory)
                {
                    try
                    {


                        // Unimplemented categories are skipped unless debug mode is on, in which
                        // case they are only logged.
                        if (!item.IsImplemented)
                        {
                            log.Debug(string.Format("{1}\"{0}\" feature not implemented.", item.Name, FormattedSerialNumber));
                            if (!_debugModeActive)
                            {
                                log.Debug(String.Format("{1}Skipping \"{0}\" node in PropertyGrid [Debug_Flag = false].", item.Name, FormattedSerialNumber));
                                continue;
                            }
                        }
                        // The same debug rule applies to Invisible categories: they are skipped
                        // unless debug mode is on.
                        if (item.Visibility == SpinnakerNET.GenApi.Visibility.Invisible)
                        {
                            log.Debug(string.Format("{1}\"{0}\" feature is Invisible.", item.Name, FormattedSerialNumber));
                            if (!_debugModeActive)
                            {
                                log.Debug(String.Format("{1}Skipping \"{0}\" node in PropertyGrid [Debug_Flag = false].", item.Name, FormattedSerialNumber));
                                continue;
                            }
                        }

                        count++;
                        // At depth 1 (direct children of the starting category), categories are
                        // always attached so that top-level groups appear even when all their
                        // features are filtered out.
                        if (_level <= 1)
                        {
                            try
                            {
                                PropertyGridFeature node = new PropertyGridFeature();
                                node.FeatureDisplayName = item.DisplayName;
                                node.FeatureName = item.Name;
                                node.MELREMEXNodeControl = null;
                                node.NodeVisibility = item.Visibility;
                                node.Model = this;
                                node.Node = item;
                                node.NodeType = typeof(Category);
                                node.ToolTipString = item.ToolTip;
                                // Recursion runs before the node is added, so a failure inside it
                                // is caught below and the node is not attached.
                                CreateFeatureTreeModel((ICategory)item, node, map, mapper);
                                parentFeature.ChildFeatures.Add(node);
                            }
                            catch (Exception exception)
                            {
                                log.Debug("Problem creating feature.", exception);
                            }
                        }
                        else
                        {
                            try
                            {
                                PropertyGridFeature node = new PropertyGridFeature();
                                node.Node = item;
                                node.FeatureDisplayName = item.DisplayName;
                                node.FeatureName = item.Name;
                                node.NodeVisibility = item.Visibility;
                                node.Model = this;
                                node.Node = item;
                                node.NodeType = typeof(Category);
                                node.ToolTipString = item.ToolTip;
                                // Children are built first so the count check below can decide
                                // whether this category is kept.
                                CreateFeatureTreeModel((ICategory)item, node, map, mapper);
                                // For example, a subcategory whose only features are Guru level,
                                // under an Expert threshold, ends with zero children and is
                                // dropped.
                                if (node.ChildFeatures.Count > 0)
                                {
                                    parentFeature.ChildFeatures.Add(node);
                                }

                            }
                            catch (Exception exception)
                            {
                                log.Debug("Problem creating feature.", exception);
                            }

                        }
                    }
                    catch (Exception exception)
                    {
                        log.Debug("Problem creating feature.", exception);
                    }
                }
                else
                {
                    try
                    {

                        // Value features follow the same implemented and Invisible rules as
                        // categories, with the same debug-mode override.
                        if (!item.IsImplemented)
                        {
                            log.Debug(string.Format("{1}\"{0}\" feature not implemented.", item.Name, FormattedSerialNumber));
                            if (!_debugModeActive)
                            {
                                log.Debug(String.Format("{1}Skipping \"{0}\" node in PropertyGrid [Debug_Flag = false].", item.Name, FormattedSerialNumber));
                                continue;
                            }
                        }
                        if (item.Visibility == SpinnakerNET.GenApi.Visibility.Invisible)
                        {
                            log.Debug(string.Format("{1}\"{0}\" feature is Invisible.", item.Name, FormattedSerialNumber));
                            if (!_debugModeActive)
                            {
                                log.Debug(String.Format("{1}Skipping \"{0}\" node in PropertyGrid [Debug_Flag = false].", item.Name, FormattedSerialNumber));
                                continue;
                            }
                        }
                        // The control type comes from the Mapper's lookup by node name, and it
                        // decides which control class CreateControlForFeature builds.
                        ControlType controlType = mapper.DetermineControlTypeFromNodeName(item.Name);


                        count++;
                        PropertyGridFeature node = new PropertyGridFeature();
                        // Replaces the instance created above with the feature that carries the
                        // new control, its name and its display name; the remaining properties are
                        // set next.
                        node = CreateControlForFeature(item, map, mapper, controlType);
                        node.ToolTipString = item.ToolTip;
                        node.NodeVisibility = item.Visibility;
                        node.Model = this;
                        node.Node = item;
                        node.NodeType = item.GetType();
                        // The comparison is on the exact runtime type, so only nodes whose type is
                        // exactly Enumeration get their entries' display names copied, in entry
                        // order.
                        if (item.GetType() == typeof(Enumeration))
                        {
                            IEnum enum1 = item as IEnum;
                            if (enum1 != null)
                            {
                                foreach (EnumEntry enumEntry in enum1.Entries)
                                {
                                    node.EnumEntries.Add(enumEntry.DisplayName);
                                }
                            }
                        }
                        // The control has already been created and recorded in
                        // _allCameraControlObjects even when this check leaves the node out of the
                        // tree.
                        if (node.NodeVisibility <= this._visibility)
                        {
                            parentFeature.ChildFeatures.Add(node);
                        }                        


                    }
                    catch (Exception exception)
                    {
                        log.Error(String.Format("{0}There was a problem populating propertygrid.", FormattedSerialNumber), exception);
                    }

                }
            }
            // Restores the depth so the caller's level check sees its own depth again.
            _level--;
        }

        /// <summary>
        /// Names already placed in the current selector tree; null marks a fresh build, and the
        /// list is created on first use in CreateSelectorBasedFeatureTreeModel.
        /// </summary>
        private List<string> _knownNodeNames;

        /// <summary>
        /// Same walk as CreateFeatureTreeModel, but a value that is a selector is handed to
        /// CreateSelectorNodes, which nests its selected features under it. Names recorded there
        /// are skipped when the walk reaches them later. The category branch has no try of its own,
        /// so an exception while building a category reaches the caller. Category nodes here do not
        /// get a NodeType.
        /// </summary>
        internal void CreateSelectorBasedFeatureTreeModel(ICategory category, PropertyGridFeature parentFeature, INodeMap map, Mapper mapper)
        {
            _level++;
            string space = new string(' ', 2);

            // Get all features in the default visibility level and add them.
            // If there is a category node (contains sub-features), that category
            // will only be added if there is at least one feature in the category.
            foreach (IValue item in category.Features)
            {

                if (item is ICategory)
                {
                    {

                        {
                            if (!item.IsImplemented)
                            {
                                log.Debug(string.Format("{1}\"{0}\" feature not implemented.", item.Name, FormattedSerialNumber));
                                if (!_debugModeActive)
                                {
                                    log.Debug(String.Format("{1}Skipping \"{0}\" node in PropertyGrid [Debug_Flag = false].", item.Name, FormattedSerialNumber));
                                    continue;
                                }
                            }
                            if (item.Visibility == SpinnakerNET.GenApi.Visibility.Invisible)
                            {
                                log.Debug(string.Format("{1}\"{0}\" feature is Invisible.", item.Name, FormattedSerialNumber));
                                if (!_debugModeActive)
                                {
                                    log.Debug(String.Format("{1}Skipping \"{0}\" node in PropertyGrid [Debug_Flag = false].", item.Name, FormattedSerialNumber));
                                    continue;
                                }
                            }
                            count++;
                            // As in the plain builder, depth 1 categories are always attached,
                            // while deeper ones need at least one child.
                            if (_level <= 1)
                            {
                                PropertyGridFeature node = new PropertyGridFeature();
                                node.FeatureDisplayName = item.DisplayName;
                                node.FeatureName = item.Name;
                                node.MELREMEXNodeControl = null;
                                node.NodeVisibility = item.Visibility;
                                node.Model = this;
                                node.Node = item;
                                node.ToolTipString = item.ToolTip;
                                CreateSelectorBasedFeatureTreeModel((ICategory)item, node, map, mapper);
                                parentFeature.ChildFeatures.Add(node);
                            }
                            else
                            {
                                PropertyGridFeature node = new PropertyGridFeature();
                                node.Node = item;
                                node.FeatureDisplayName = item.DisplayName;
                                node.FeatureName = item.Name;
                                node.NodeVisibility = item.Visibility;
                                node.Model = this;
                                node.Node = item;
                                node.ToolTipString = item.ToolTip;
                                CreateSelectorBasedFeatureTreeModel((ICategory)item, node, map, mapper);

                                if (node.ChildFeatures.Count > 0)
                                {
                                    parentFeature.ChildFeatures.Add(node);
                                }



                            }

                        }

                    }
                }
                else
                {

                    if (!item.IsImplemented)
                    {
                        log.Debug(string.Format("{1}\"{0}\" feature not implemented.", item.Name, FormattedSerialNumber));
                        if (!_debugModeActive)
                        {
                            log.Debug(String.Format("{1}Skipping \"{0}\" node in PropertyGrid [Debug_Flag = false].", item.Name, FormattedSerialNumber));
                            continue;
                        }
                    }
                    if (item.Visibility == SpinnakerNET.GenApi.Visibility.Invisible)
                    {
                        log.Debug(string.Format("{1}\"{0}\" feature is Invisible.", item.Name, FormattedSerialNumber));
                        if (!_debugModeActive)
                        {
                            log.Debug(String.Format("{1}Skipping \"{0}\" node in PropertyGrid [Debug_Flag = false].", item.Name, FormattedSerialNumber));
                            continue;
                        }
                    }
                    // The list is created here, before CreateSelectorNodes runs, which relies on
                    // it being non-null.
                    if (_knownNodeNames == null)
                        _knownNodeNames = new List<string>();
                    // Skips a node that an earlier selector already placed among its selected
                    // features.
                    if (_knownNodeNames.Contains(item.Name))
                        continue;
                    ControlType controlType = DetermineControlType(map, mapper, item);

                    count++;
                    // Selectors and their selected features are built as a group; other values
                    // follow the same path as in the plain builder.
                    if (((ISelector)item).IsSelector)
                    {
                        try
                        {
                            CreateSelectorNodes(parentFeature, map, mapper, item, controlType);
                        }
                        catch (Exception exception)
                        {
                            log.Error(String.Format("{0}There was a problem populating propertygrid.", FormattedSerialNumber), exception);
                        }
                    }
                    else
                    {
                        try
                        {


                            PropertyGridFeature node = new PropertyGridFeature();
                            // Passing true lets CreateControlForFeature reuse a matching control
                            // from _allCameraControlObjects instead of building a new one.
                            node = CreateControlForFeature(item, map, mapper, controlType, true);
                            node.ToolTipString = item.ToolTip;
                            node.NodeVisibility = item.Visibility;
                            node.Model = this;
                            node.Node = item;
                            node.NodeType = item.GetType();
                            if (item.GetType() == typeof(Enumeration))
                            {
                                IEnum enum1 = item as IEnum;
                                if (enum1 != null)
                                {
                                    foreach (EnumEntry enumEntry in enum1.Entries)
                                    {
                                        node.EnumEntries.Add(enumEntry.DisplayName);
                                    }
                                }
                            }
                            // Only CreateSelectorNodes records names in _knownNodeNames; values
                            // attached here are not recorded.
                            if (node.NodeVisibility <= this._visibility)
                            {
                                parentFeature.ChildFeatures.Add(node);
                            }


                        }
                        catch (Exception exception)
                        {
                            log.Error(String.Format("{0}There was a problem populating propertygrid.", FormattedSerialNumber), exception);
                        }
                    }
                }
            }
            _level--;
        }

        /// <summary>
        /// Builds a node for a selector, flagged IsSelectorNode, and attaches its selected features
        /// as children; nested selectors recurse with this node as their parent. Selected features
        /// are not filtered by visibility here. For example, a selector S selecting A and B yields
        /// node S with children A and B, and records A, B, then S, so the category loop skips A and
        /// B later.
        /// </summary>
        private void CreateSelectorNodes(PropertyGridFeature parentFeature, INodeMap map, Mapper mapper, IValue value, ControlType controlType)
        {
            try
            {

                if (value is ISelector)
                {
                    ISelector selectorNode = (ISelector)(value as ISelector);
                    PropertyGridFeature node = new PropertyGridFeature();
                    node = CreateControlForFeature(value, map, mapper, controlType, true);
                    node.ToolTipString = value.ToolTip;
                    node.NodeVisibility = value.Visibility;
                    node.Model = this;
                    node.Node = value;
                    node.IsSelectorNode = true;
                    node.NodeType = value.GetType();
                    if (value.GetType() == typeof(Enumeration))
                    {
                        IEnum enum1 = value as IEnum;
                        if (enum1 != null)
                        {
                            foreach (EnumEntry enumEntry in enum1.Entries)
                            {
                                node.EnumEntries.Add(enumEntry.DisplayName);
                            }
                        }
                    }
                    foreach (IValue selected in selectorNode.SelectedFeatures)
                    {
                        try
                        {
                            // Features already placed elsewhere are skipped, as are unimplemented
                            // ones, regardless of debug mode.
                            if (_knownNodeNames.Contains(selected.Name))
                                continue;
                            if (!selected.IsImplemented)
                                continue;
                            // A selected feature that is itself a selector gets its own nested
                            // group under this selector's node.
                            if (((ISelector)selected).IsSelector)
                            {
                                ControlType controlType2 = DetermineControlType(map, mapper, selected);
                                CreateSelectorNodes(node, map, mapper, selected, controlType2);
                            }
                            else
                            {
                                ControlType controlType2 = DetermineControlType(map, mapper, selected);
                                PropertyGridFeature childNode = new PropertyGridFeature();

                                childNode = CreateControlForFeature(selected, map, mapper, controlType2, true);
                                childNode.ToolTipString = selected.ToolTip;
                                childNode.NodeVisibility = selected.Visibility;
                                childNode.Model = this;
                                childNode.Node = selected;
                                childNode.NodeType = selected.GetType();
                                if (selected.GetType() == typeof(Enumeration))
                                {
                                    IEnum enum1 = selected as IEnum;
                                    if (enum1 != null)
                                    {
                                        foreach (EnumEntry enumEntry in enum1.Entries)
                                        {
                                            childNode.EnumEntries.Add(enumEntry.DisplayName);
                                        }
                                    }
                                }
                                node.ChildFeatures.Add(childNode);
                            }
                            // The name is recorded only after its node was built; the empty catch
                            // means a failing feature is skipped silently and is not recorded.
                            _knownNodeNames.Add(selected.Name);
                        }
                        catch
                        { }
                    }
                    // The selector itself is recorded and attached last, after all its children
                    // are in place.
                    _knownNodeNames.Add(value.Name);
                    parentFeature.ChildFeatures.Add(node);

                }
            }
            catch (Exception exception)
            {
                // Logged as a warning, and the selector node is not attached to the parent.
                log.Warn(string.Format("There was a problem creating selector feature \"{0}\"", value.Name), exception);
            }
        }

        private ControlType DetermineControlType(INodeMap map, Mapper mapper, IValue value)
        {
            // The control type depends only on the node name as looked up by the Mapper.
            ControlType controlType = mapper.DetermineControlTypeFromNodeName(value.Name);

            return controlType;
        }

        /// <summary>
        /// Returns a new PropertyGridFeature holding a control, the display name and the name; the
        /// caller sets tooltip, visibility, model and node. In selector builds, an existing control
        /// is reused when its ID equals the node name case-insensitively and it is a BaseClass.
        /// Reused controls keep their existing setup and are not styled again.
        /// </summary>
        private PropertyGridFeature CreateControlForFeature(IValue value, INodeMap map, Mapper mapper, ControlType controlType, bool IsSelectorModel = false)
        {
            PropertyGridFeature feature = new PropertyGridFeature();


            ICameraControl melremexControl = null;
            bool blnUpdating = false;

            if (_allCameraControlObjects != null && IsSelectorModel)
            {
                foreach (ICameraControl control in this._allCameraControlObjects)
                {
                    // Both sides are lowercased, so the ID "Gain" matches the node name "gain".
                    if (control.GetControlID().ToLower() == value.Name.ToLower())
                    {
                        // If this name was already reused once, the search stops and a new control
                        // is built instead.
                        if (_matchedExistingControls != null && _matchedExistingControls.Contains(value.Name))
                            break;
                        if (control is BaseClass)
                        {
                            blnUpdating = true;
                            melremexControl = control;
                            break;
                        }
                    }
                }
            }


            // A new control is built when nothing was reused. Each case sets the ID and Mapper and
            // then connects the control to the node of the same name in the map.
            if (melremexControl == null)
            {
                switch (controlType)
                {
                    case ControlType.checkbox:
                        CheckboxControl checkBoxControl = new CheckboxControl();
                        checkBoxControl.SetControlID(value.Name);
                        checkBoxControl.SetMapper(mapper);
                        checkBoxControl.Connect(map, value.Name, "");
                        melremexControl = checkBoxControl;
                        break;

                    case ControlType.combobox:
                        ComboBoxControl comboBoxControl = new ComboBoxControl();
                        comboBoxControl.SetControlID(value.Name);
                        comboBoxControl.SetMapper(mapper);
                        comboBoxControl.Connect(map, value.Name, "");
                        melremexControl = comboBoxControl;
                        break;


                    case ControlType.editbox:
                        EditBoxControl editBoxControl = new EditBoxControl();
                        editBoxControl.SetControlID(value.Name);
                        editBoxControl.SetMapper(mapper);
                        editBoxControl.Connect(map, value.Name, "");
                        melremexControl = editBoxControl;
                        break;

                    case ControlType.label:
                        LabelControl labelControl = new LabelControl();
                        labelControl.SetControlID(value.Name);
                        labelControl.SetMapper(mapper);
                        labelControl.Connect(map, value.Name, "");
                        melremexControl = labelControl;
                        break;


                    case ControlType.slider:
                        SliderControl sliderControl = new SliderControl();
                        sliderControl.SetControlID(value.Name);
                        sliderControl.SetMapper(mapper);
                        sliderControl.Connect(map, value.Name, "");
                        // An empty unit string collapses the unit label so it takes no space.
                        if (sliderControl.Unit == "")
                        {
                            sliderControl.UnitLabelVisibility = System.Windows.Visibility.Collapsed;
                        }
                        melremexControl = sliderControl;
                        break;

                    case ControlType.logslider:
                        LogarithmicSliderControl logarithmicSliderControl = new LogarithmicSliderControl();
                        logarithmicSliderControl.SetControlID(value.Name);
                        logarithmicSliderControl.SetMapper(mapper);
                        logarithmicSliderControl.Connect(map, value.Name, "");
                        if (logarithmicSliderControl.Unit == "")
                        {
                            logarithmicSliderControl.UnitLabelVisibility = System.Windows.Visibility.Collapsed;
                        }
                        melremexControl = logarithmicSliderControl;
                        break;


                    case ControlType.button:
                        ButtonControl buttonControl = new ButtonControl();
                        buttonControl.SetControlID(value.Name);
                        buttonControl.SetMapper(mapper);
                        buttonControl.Connect(map, value.Name, "");
                        melremexControl = buttonControl;
                        break;


                    case ControlType.radiobutton:
                        RadioButtonControl radioButtonControl = new RadioButtonControl();
                        radioButtonControl.SetControlID(value.Name);
                        radioButtonControl.SetMapper(mapper);
                        radioButtonControl.Connect(map, value.Name, "");
                        melremexControl = radioButtonControl;
                        break;

                    // Any other ControlType value gets an edit box.
                    default:
                        EditBoxControl editBoxControl2 = new EditBoxControl();
                        editBoxControl2.SetControlID(value.Name);
                        editBoxControl2.SetMapper(mapper);
                        editBoxControl2.Connect(map, value.Name, "");
                        melremexControl = editBoxControl2;
                        break;
                }
                ((ICameraControl)melremexControl).SetNameLabelVisibility(System.Windows.Visibility.Collapsed);
                melremexControl.SetMargin(new System.Windows.Thickness(3, 0, 3, 0));
                ((System.Windows.Controls.UserControl)melremexControl).FontSize = 12;
                melremexControl.SetDecimalPlaces(_decimalPlaces);
                // Sliders are shown as a narrow edit box with the slider itself collapsed, to fit
                // a grid row.
                if (melremexControl is SliderControl)
                {
                    SliderControl thisMelremexControl = melremexControl as SliderControl;
                    thisMelremexControl.EditBoxWidth = 65;
                    thisMelremexControl.SliderVisibility = System.Windows.Visibility.Collapsed;
                    thisMelremexControl.editbox.FontSize = 11;
                    thisMelremexControl.SliderAppearRight();
                }
                else if (melremexControl is EditBoxControl)
                {
                    EditBoxControl thisMelremexControl = melremexControl as EditBoxControl;
                    thisMelremexControl.editbox.FontSize = 11;
                    thisMelremexControl.editbox.MinWidth = 105;
                    thisMelremexControl.editbox.Margin = new System.Windows.Thickness(0);
                }
                else if (melremexControl is LogarithmicSliderControl)
                {
                    LogarithmicSliderControl thisMelremexControl = melremexControl as LogarithmicSliderControl;
                    thisMelremexControl.EditBoxWidth = 65;
                    thisMelremexControl.SliderVisibility = System.Windows.Visibility.Collapsed;
                    thisMelremexControl.editbox.FontSize = 11;
                    thisMelremexControl.SliderAppearRight();
                }

            }

            // The same UserControl cast applies to reused controls, which were not styled again
            // above.
            feature.MELREMEXNodeControl = (System.Windows.Controls.UserControl)melremexControl;
            feature.FeatureDisplayName = value.DisplayName;
            feature.FeatureName = value.Name;

            // Both lists are created lazily, so a model that never builds a control keeps
            // AllControls null.
            if(_allCameraControlObjects == null)
                _allCameraControlObjects = new List<ICameraControl>();
            if (_matchedExistingControls == null)
                _matchedExistingControls = new List<string>();
            // New controls join the shared list; reused ones are only recorded by ID so they are
            // not added a second time.
            if (!blnUpdating)
                _allCameraControlObjects.Add(melremexControl);
            else
                this._matchedExistingControls.Add(melremexControl.GetControlID());

            return feature;
        }



        #region IHierarchicalDataModel region 

        /// <summary>
        /// A null parent stands for the root, which lets a view request the top level. Any other
        /// parent must be a PropertyGridFeature, or the as-cast yields null and the member access
        /// throws NullReferenceException.
        /// </summary>
        public IEnumerable GetChildren(object parent)
        {

            if (parent == null)
            {
                parent = this._rootFeature;
            }

            return (parent as PropertyGridFeature).ChildFeatures;
        }

        /// <summary>
        /// Expects a PropertyGridFeature; returns true when that feature has at least one child
        /// feature.
        /// </summary>
        public bool HasChildren(object parent)
        {

            return (parent as PropertyGridFeature).ChildFeatures.Count > 0;

        }
        #endregion

        #endregion

    }
}
