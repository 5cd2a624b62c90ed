/*
 * Represents one node of a searchable property tree for a WPF grid. It carries a feature's names,
 * tooltip, enumeration entries, editor control and child nodes, and raises PropertyChanged so
 * bindings refresh. Search text, alternative keywords, search options and the active visibility
 * level come from the FeatureModel assigned to Model, which must be set before IsVisible or the
 * keyword properties are read. IsVisible recomputes the match on every read and walks children
 * recursively. Setters such as KeyWord, IsVisible and CurrentGridVisibility therefore only raise
 * notifications that make bindings re-read it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using log4net;
using SpinnakerNET;
using SpinnakerNET.GenApi;
using System.Xml.Serialization;
using Visibility = SpinnakerNET.GenApi.Visibility;


namespace SpinnakerNET.GUI.WPFControls
{
    class PropertyGridFeature : INotifyPropertyChanged
    {        
        /// <summary>
        /// Left null by the constructor and filled only through Model.
        /// </summary>
        private FeatureModel _model;

        private bool _isSelectorNode = false;
             
        private IValue _node = null;        

        private UserControl _control = null;

        /// <summary>
        /// Holds the value given to CurrentGridVisibility, but IsVisible reads the level from the
        /// model instead of this field.
        /// </summary>
        private Visibility _currentGridVisibility = Visibility.Guru;

        /// <summary>
        /// The node's own level, set through NodeVisibility and compared with the model's level at
        /// the end of IsVisible.
        /// </summary>
        private Visibility _visibility = Visibility.Guru;

        private string _featureDisplayName = string.Empty;

        private string _featureName = string.Empty;
        
        private ObservableCollection<PropertyGridFeature> _childFeatures;

        private string _tooltip;

        /// <summary>
        /// Consulted by SearchEnumerationEntries only when _nodeType is Enumeration.
        /// </summary>
        private List<string> _entries;

        private Type _nodeType;

        private bool _isExpanded = false;
        
        #region Notify Property Changed

        /// <summary>
        /// The name strings passed here must match the property names exactly for WPF bindings to
        /// react.
        /// </summary>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public String NodeDescriptionString
        {
            get
            {
                // Uses the node's own description when a node is attached, otherwise the tooltip
                // text.
                if (_node != null)
                {
                    return _node.Description;
                }
                return ToolTipString;
            }
        }

        public Type NodeType
        {
            get { return _nodeType; }
            set { _nodeType = value; }
        }

        public List<string> EnumEntries {
            get
            {
                // Created lazily so callers can add entries without assigning a list first.
                // Reading this makes _entries non-null but possibly empty, which
                // SearchEnumerationEntries handles by checking Count.
                if (_entries == null)
                {
                    _entries = new List<string>();
                }
                return _entries;
            }
            set { _entries = value; }
        }

        public bool IsSelectorNode
        {
            get
            {
                return _isSelectorNode;
            }
            set
            {
                _isSelectorNode = value; 
                NotifyPropertyChanged("IsSelectorNode");
            }
        }

        public FontWeight NameFontWeight
        {
            get
            {
                // Computed on each read from the current child count; nodes with any children are
                // drawn bold.
                if (ChildFeatures != null && ChildFeatures.Count > 0)
                {
                    return FontWeights.Bold;
                }
                else
                {
                    return FontWeights.Normal;
                }
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                _isExpanded = value;
                NotifyPropertyChanged("IsExpanded");
            }
        }


        public string FullKeyWords
        {
            get
            {
                // Joins the search text and the alternative keywords with one space: search text
                // "gain" and alternative "amplification" give "gain amplification". With no
                // alternatives, only the search text is returned.
                return string.IsNullOrEmpty(AlternativeSearchKeyWords) ? KeyWord : KeyWord + " " + AlternativeSearchKeyWords;
            }
        }

        #region KeyWord
        public string KeyWord               
        {
            get
            {
                return SearchKeyWords;
            }
            // The assigned value is discarded; the keyword text lives in the model, and this
            // setter only tells bindings to re-read KeyWord.
            set
            {               
                NotifyPropertyChanged("KeyWord");
            }
        }

        internal string AlternativeSearchKeyWords
        {
            get
            {
                return _model.AlternativeKeywords;
            }
        }

        internal string SearchKeyWords
        {
            get
            {
                return _model.KeyWords;
            }
        }

        #endregion

        #region Model
        public FeatureModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
            }
        }
        #endregion

        #region CurrentGridVisibility
        public Visibility CurrentGridVisibility
        {
            get
            {
                return _currentGridVisibility;
            }
            set
            {
                // Raises a change for IsVisible rather than for this property, so filtered views
                // re-evaluate; IsVisible itself reads the model's level.
                _currentGridVisibility = value;                
                NotifyPropertyChanged("IsVisible"); 
            }
        }
        #endregion

        #region IsVibile
        public bool IsVisible
        {
            get
            {                
                // Null or empty search text shows the node without checking alternative keywords
                // or children; only the level filter below still applies.
                bool showMe = false;
                if ((SearchKeyWords == null) || (SearchKeyWords.Length == 0))
                {
                    showMe = true;
                }
                else
                {
                    if (!Model.SearchWholeWords)
                    {
                        // Word mode trims the text, splits it on single spaces, and matches if any
                        // one word is found. For example, "exposure gain" matches a node named
                        // "GainAuto" through "gain" when case is ignored.
                        string[] searchWordSet = SearchKeyWords.Trim().Split(' ');
                        foreach (string word in searchWordSet)
                        {
                            // Each word is checked against the display name and name, then the
                            // enumeration entries, then the tooltip, but the tooltip only when
                            // description search is on. The first hit stops the loop.
                            if (Model.MatchCase)
                            {
                                if (FeatureDisplayName.Contains(word) || FeatureName.Contains(word))
                                {
                                    showMe = true;
                                    break;
                                }
                                else if (SearchEnumerationEntries(word, true))
                                {
                                    showMe = true;
                                    break;
                                }
                                else
                                {
                                    if (Model.SearchDescriptionArea)
                                    {
                                        if (ToolTipString != null && ToolTipString.Length > 0)
                                        {
                                            if (ToolTipString.Contains(word))
                                            {
                                                showMe = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The case-insensitive branch lowers both sides with ToLower,
                                // which follows the current culture.
                                if (FeatureDisplayName.ToLower().Contains(word.ToLower()) || FeatureName.ToLower().Contains(word.ToLower()))
                                {
                                    showMe = true;
                                    break;
                                }
                                else if (SearchEnumerationEntries(word)) {
                                    showMe = true;
                                    break;
                                }
                                else
                                {
                                    if (Model.SearchDescriptionArea)
                                    {
                                        if (ToolTipString != null && ToolTipString.Length > 0)
                                        {
                                            if (ToolTipString.ToLower().Contains(word.ToLower()))
                                            {
                                                showMe = true;
                                                break;
                                            }
                                        }
                                    }
                                }                                
                            }

                        }
                    }
                    else
                    {
                        // Phrase mode requires the entire untrimmed search text to appear as one
                        // substring. For example, "Exposure Time" matches "Exposure Time Abs" but
                        // not "Time of Exposure". This is substring containment, not a
                        // word-boundary match.
                        if (Model.MatchCase)
                        {
                            if (FeatureDisplayName.Contains(SearchKeyWords) || FeatureName.Contains(SearchKeyWords))
                            {
                                showMe = true;
                            }
                            else if (SearchEnumerationEntries(SearchKeyWords, true))
                            {
                                showMe = true;
                            }
                            else
                            {
                                if (Model.SearchDescriptionArea)
                                {
                                    if (ToolTipString != null && ToolTipString.Length > 0)
                                    {
                                        if (ToolTipString.Contains(SearchKeyWords))
                                        {
                                            showMe = true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (FeatureDisplayName.ToLower().Contains(SearchKeyWords.ToLower()) || FeatureName.ToLower().Contains(SearchKeyWords.ToLower()))
                            {
                                showMe = true;
                            }
                            else if (SearchEnumerationEntries(SearchKeyWords))
                            {
                                showMe = true;
                            }
                            else
                            {
                                if (Model.SearchDescriptionArea)
                                {
                                    if (ToolTipString != null && ToolTipString.Length > 0)
                                    {
                                        if (ToolTipString.ToLower().Contains(SearchKeyWords.ToLower()))
                                        {
                                            showMe = true;
                                        }
                                    }
                                }
                            } 
                        }
                    }
                    // handle alterantive keywords
                    if (!string.IsNullOrEmpty(AlternativeSearchKeyWords))
                    {
                        // Alternative keywords are matched as one whole string and always ignore
                        // case, whatever MatchCase and SearchWholeWords say. They can only turn a
                        // miss into a hit.
                        if (FeatureDisplayName.ToLower().Contains(AlternativeSearchKeyWords.ToLower()) || FeatureName.ToLower().Contains(AlternativeSearchKeyWords.ToLower()))
                        {
                            showMe = true;
                        }
                        else if (SearchEnumerationEntries(AlternativeSearchKeyWords))
                        {
                            showMe = true;
                        }
                        else
                        {
                            if (Model.SearchDescriptionArea)
                            {
                                if (ToolTipString != null && ToolTipString.Length > 0)
                                {
                                    if (ToolTipString.ToLower().Contains(AlternativeSearchKeyWords.ToLower()))
                                    {
                                        showMe = true;
                                    }
                                }
                            }
                        }
                    }

                    // parent is visible if one child is visible
                    if (ChildFeatures != null && ChildFeatures.Count > 0)
                    {
                        // Each child's IsVisible is computed recursively and applies that child's
                        // own level filter. A parent with a matching child shows even if its own
                        // names do not match, and the cost grows with the size of the subtree.
                        foreach (PropertyGridFeature child in ChildFeatures)
                        {
                            if (child.IsVisible)
                            {
                                showMe = true;
                                break;
                            }
                        }
                    }
                }

                // filter out visibility conditions based on current set value
                switch (_model.CurrentGridVisibility)
                {
                    // Level filter: at Beginner only Beginner nodes pass; Expert passes Beginner
                    // and Expert nodes; Guru passes every node; Invisible and any other level hide
                    // everything. For example, model level Expert and node level Guru give false
                    // even when the text matched.
                    case Visibility.Beginner:                        
                        if (_visibility == Visibility.Beginner)
                        {
                            return showMe;
                        }
                        break;
                    case Visibility.Expert:                                                
                        if (_visibility == Visibility.Expert || _visibility == Visibility.Beginner)
                        {
                            return showMe;
                        }
                        break;
                    case Visibility.Guru:                        
                        return showMe;
                    case Visibility.Invisible:                        
                        return false;
                    default:
                        return false;
                }
                return false;
            }

            // The assigned value is ignored; setting IsVisible only asks bindings to recompute the
            // getter.
            set {
                NotifyPropertyChanged("IsVisible");
            }
        }
        #endregion

        #region Node
        public IValue Node
        {
            get
            {
                return _node;
            }
            set
            {
                _node = value;
                NotifyPropertyChanged("Node");
            }
        }
        #endregion

        #region Visibility
        public Visibility NodeVisibility
        {
            get
            {             
                return _visibility;
            }
            set
            {
                // No notification is raised here, so a changed level shows only when IsVisible is
                // next re-read for another reason.
                _visibility = value;
            }
        }
        #endregion

        #region FeatureName
        public string FeatureName
        {
            get
            {
                return _featureName;
            }
            set
            {
                _featureName = value;
                NotifyPropertyChanged("FeatureName");
            }
        }
        #endregion

        #region FeatureDisplayName
        public string FeatureDisplayName
        {
            get
            {
                return _featureDisplayName;
            }
            set
            {
                
                _featureDisplayName = value;
                NotifyPropertyChanged("FeatureDisplayName");                
            }
        }
        #endregion

        #region ToolTipString
        public string ToolTipString
        {
            get { return _tooltip; }
            set {
                _tooltip = value;
                NotifyPropertyChanged("ToolTipString");
            }
        }
        #endregion

        #region ChildFeatures
        public ObservableCollection<PropertyGridFeature> ChildFeatures
        {
            get
            {
                return _childFeatures;
            }
            set
            {
                _childFeatures = value;
                NotifyPropertyChanged("ChildFeatures");
            }
        }
        #endregion

        #region MELREMEXNodeControl
        public UserControl MELREMEXNodeControl
        {
            get
            {
                return _control;
            }
            set
            {
                _control = value;
                NotifyPropertyChanged("MELREMEXNodeControl");
            }
        }
        #endregion

        public PropertyGridFeature()
        {
            _featureDisplayName = "";            
            _tooltip = "";
            _control = null;

            // Children start as an empty collection, so GetAllChildren and the child loop in
            // IsVisible work on a fresh node.
            _childFeatures = new ObservableCollection<PropertyGridFeature>();
        }

        /// <summary>
        /// Depth-first pre-order flattening that excludes this node. For a node with children B
        /// (which has child C) and D, the result is B, C, D. OfType also skips any null entries.
        /// </summary>
        public IEnumerable<PropertyGridFeature> GetAllChildren()
        {
            var result = new List<PropertyGridFeature>();

            foreach (var o in ChildFeatures.OfType<PropertyGridFeature>())
            {
                result.Add(o);
                result.AddRange(o.GetAllChildren());
            }

            return result;
        }

        private bool SearchEnumerationEntries(string keyword, bool matchCase = false)
        {
            bool showMe = false;
            // Only enumeration nodes with at least one entry are searched; any other node returns
            // false.
            if ((_nodeType == typeof(Enumeration)) && _entries != null && _entries.Count > 0)
            {
                foreach (string cmdEntry in _entries)
                {
                    if (!matchCase)
                    {
                        // Substring test, so keyword "cont" matches entry "Continuous". It ignores
                        // case by default and requires exact case when matchCase is true.
                        if (cmdEntry.ToLower().Contains(keyword.ToLower()))
                        {
                            return true;
                        }
                    }
                    else if (matchCase)
                    {
                        if (cmdEntry.Contains(keyword))
                        {
                            return true;
                        }
                    }

                }
            }
            // Reached only when no entry matched, so the value returned here is always false.
            return showMe;
        }

    }
}
