using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SpinnakerNET.GUI.WPFControls.Components
{
    /// <summary>
    /// One row of a TreeList: a model item (Tag) with its child rows. Expanding it shows its
    /// children below it in the list; collapsing hides them and everything under them.
    /// </summary>
    internal class TreeNode : INotifyPropertyChanged
    {
        private readonly TreeList _tree;
        private bool _isExpanded;
        private bool _isSelected;

        internal TreeNode(TreeList tree, object tag, int level)
        {
            _tree = tree;
            Tag = tag;
            Level = level;
            Children = new Collection<TreeNode>();
            if (tag != null && tree.Model.HasChildren(tag))
            {
                foreach (object child in tree.Model.GetChildren(tag))
                {
                    Children.Add(new TreeNode(tree, child, level + 1));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public object Tag { get; private set; }
        public int Level { get; private set; }
        public Collection<TreeNode> Children { get; private set; }
        public bool HasChildren { get { return Children.Count > 0; } }
        public bool IsExpandable { get { return HasChildren; } }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value || !IsExpandable)
                {
                    return;
                }
                _isExpanded = value;
                if (value)
                {
                    _tree.ShowChildren(this);
                }
                else
                {
                    _tree.HideChildren(this);
                }
                NotifyPropertyChanged("IsExpanded");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        /// <summary>This row and the rows shown under it.</summary>
        internal IEnumerable<TreeNode> VisibleRows()
        {
            yield return this;
            if (_isExpanded)
            {
                foreach (TreeNode child in Children)
                {
                    foreach (TreeNode row in child.VisibleRows())
                    {
                        yield return row;
                    }
                }
            }
        }
    }

    /// <summary>The row container of a TreeList; its Node is the row's TreeNode.</summary>
    internal class TreeListItem : ListViewItem
    {
        public TreeNode Node { get { return DataContext as TreeNode; } }
    }

    /// <summary>
    /// A list view that shows a hierarchical model as a tree: the model's top items are the
    /// first rows, and each expanded row shows its children below it.
    /// </summary>
    internal class TreeList : ListView
    {
        private readonly ObservableCollection<TreeNode> _rows = new ObservableCollection<TreeNode>();
        private IHierarchicalDataModel _model;
        private ReadOnlyCollection<TreeNode> _nodes = new ReadOnlyCollection<TreeNode>(new List<TreeNode>());

        public TreeList()
        {
            ItemsSource = _rows;
        }

        public IHierarchicalDataModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                _rows.Clear();
                List<TreeNode> nodes = new List<TreeNode>();
                if (_model != null)
                {
                    foreach (object item in _model.GetChildren(null))
                    {
                        TreeNode node = new TreeNode(this, item, 0);
                        nodes.Add(node);
                        _rows.Add(node);
                    }
                }
                _nodes = new ReadOnlyCollection<TreeNode>(nodes);
            }
        }

        /// <summary>The top-level rows.</summary>
        public ReadOnlyCollection<TreeNode> Nodes { get { return _nodes; } }

        public TreeNode SelectedNode { get { return SelectedItem as TreeNode; } }

        internal void ShowChildren(TreeNode node)
        {
            int index = _rows.IndexOf(node);
            if (index < 0)
            {
                return;
            }
            foreach (TreeNode row in node.VisibleRows().Skip(1))
            {
                _rows.Insert(++index, row);
            }
        }

        internal void HideChildren(TreeNode node)
        {
            int index = _rows.IndexOf(node);
            if (index < 0)
            {
                return;
            }
            while (index + 1 < _rows.Count && _rows[index + 1].Level > node.Level)
            {
                _rows.RemoveAt(index + 1);
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListItem;
        }
    }

    internal static class ItemsControlExtensions
    {
        /// <summary>Scrolls a list so that the item is in view.</summary>
        public static void ScrollToCenterOfView(this ItemsControl itemsControl, object item)
        {
            ListBox list = itemsControl as ListBox;
            if (list != null)
            {
                list.ScrollIntoView(item);
                return;
            }
            FrameworkElement container = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
            if (container != null)
            {
                container.BringIntoView();
            }
        }
    }
}
