using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace SpinnakerNET.GUI.WPFControls.Components
{
    /// <summary>A wrapped text in which each occurrence of SearchText is highlighted.</summary>
    internal class SearchableTextControl : UserControl
    {
        private readonly TextBlock _block = new TextBlock { TextWrapping = TextWrapping.Wrap };
        private string _text = string.Empty;
        private string _searchText = string.Empty;
        private bool _isMatchCase;

        public SearchableTextControl()
        {
            Content = new ScrollViewer { Content = _block, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        public string Text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; Render(); }
        }

        public string SearchText
        {
            get { return _searchText; }
            set { _searchText = value ?? string.Empty; Render(); }
        }

        public bool IsMatchCase
        {
            get { return _isMatchCase; }
            set { _isMatchCase = value; Render(); }
        }

        private void Render()
        {
            _block.Inlines.Clear();
            StringComparison comparison = _isMatchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            int start = 0;
            while (_searchText.Length > 0)
            {
                int found = _text.IndexOf(_searchText, start, comparison);
                if (found < 0)
                {
                    break;
                }
                _block.Inlines.Add(new Run(_text.Substring(start, found - start)));
                _block.Inlines.Add(new Run(_text.Substring(found, _searchText.Length)) { Background = Brushes.Yellow });
                start = found + _searchText.Length;
            }
            _block.Inlines.Add(new Run(_text.Substring(start)));
        }
    }
}
