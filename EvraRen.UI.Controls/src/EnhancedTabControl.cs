namespace EvraRen.UI.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;

	/// <summary>
	/// An enhanced version of the standard <see cref="TabControl"/>, that has the following enhancements:
	/// - Individual tabs can be shown or hidden.
	/// </summary>
	public class EnhancedTabControl : TabControl
	{
		/// <summary>
		/// Set while ShowTabPage inserts a page itself, so the ControlAdded handler does not append
		/// that page to _allTabs a second time.
		/// </summary>
		private bool _isTabVisibilityChanging;
		/// <summary>
		/// Every page, hidden or shown, in canonical order; TabPages holds only the visible ones,
		/// in the same relative order.
		/// </summary>
		private List<EnhancedTabPage> _allTabs = new List<EnhancedTabPage>();

		public EnhancedTabControl()
		{
			// Pages added through Controls or TabPages are appended to _allTabs here as visible
			// tabs.
			this.ControlAdded += EnhancedTabControl_ControlsAdded;
		}

		/// <summary>
		/// Gets or sets whether a tab is selected automatically when it is shown.
		/// </summary>
		public bool AutoSelectTabWhenShown { get; set; }

		/// <summary>
		/// Returns all TabPages reference, in their canonical order.
		/// </summary>
		/// <returns></returns>
		public IReadOnlyList<TabPage> GetAllTabPages()
		{
			// A new list on each call, so callers cannot reorder or change _allTabs through it.
			return _allTabs.Select(item => item.TabPage).ToList();
		}

		private void EnhancedTabControl_ControlsAdded(object sender, ControlEventArgs e)
		{
			var tabPage = e.Control as TabPage;
			if (tabPage != null) SyncTabs(new EnhancedTabPage(tabPage));
		}

		/// <summary>
		/// Adds a hidden tab to the tab control, ordered by its <see cref="TabPage.Text"/> property.
		/// </summary>
		/// <param name="tabPage"></param>
		public void AddTabPageSorted(TabPage tabPage)
		{
			// The page is only registered here, not added to TabPages; it appears once it is shown
			// by name or text.
			var newTab = new EnhancedTabPage(tabPage) { IsTabHidden = true };
			// Existing tabs keep their order; the new tab goes before the first tab whose text
			// sorts after it, so it follows tabs with equal text.
			var insertIndex = _allTabs.FindIndex(item => Comparer<string>.Default.Compare(item.TabPage.Text, tabPage.Text) > 0);
			if (insertIndex < 0) insertIndex = _allTabs.Count;
			_allTabs.Insert(insertIndex, newTab);
		}

		/// <summary>
		/// Checks whether a tab with the supplied <paramref name="tabText"/> exists, and if it exists,
		/// whether it is visible or not.
		/// </summary>
		/// <param name="tabText"></param>
		/// <returns></returns>
		public bool TabPageExistsAndIsVisible(string tabText)
		{
			if (TabPageExistsByText(tabText))
			{
				// With duplicate texts only the first matching tab is consulted.
				var tabIndex = GetOriginalPageIndexByText(tabText);
				var tab = _allTabs[tabIndex];
				return !tab.IsTabHidden;
			}

			return false;
		}

		/// <summary>
		/// Checks whether a tab with the supplied <paramref name="tabText"/> exists.
		/// </summary>
		/// <param name="tabText"></param>
		/// <returns></returns>
		public bool TabPageExistsByText(string tabText)
		{
			return _allTabs.Any(item => item.TabPage.Text == tabText);
		}

		/// <summary>
		/// If the specified tab is hidden, makes it visible.
		/// </summary>
		/// <param name="tabName"></param>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		public void ShowTabPageByName(string tabName)
		{
			var canonicalIndex = GetOriginalPageIndexByName(tabName);
			ShowTabPage(canonicalIndex);
		}

		/// <summary>
		/// Gets the canonical index (in <see cref="_allTabs"/>) of the tab whose text is <paramref name="tabText"/>.
		/// </summary>
		/// <param name="tabText"></param>
		/// <returns></returns>
		public int GetOriginalPageIndexByText(string tabText)
		{
			var result = _allTabs.FindIndex(item => item.TabPage.Text == tabText);
			if (result < 0) throw new ArgumentOutOfRangeException("tabText");

			return result;
		}

		/// <summary>
		/// If the specified tab is hidden, makes it visible.
		/// </summary>
		/// <param name="tabText"></param>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		public void ShowTabPageByText(string tabText)
		{
			var canonicalIndex = GetOriginalPageIndexByText(tabText);
			ShowTabPage(canonicalIndex);
		}

		/// <summary>
		/// Hides the tab whose name is the specified <paramref name="tabName"/>.
		/// </summary>
		/// <param name="tabName"></param>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		public void HideTabPageByName(string tabName)
		{
			var canonicalIndex = GetOriginalPageIndexByName(tabName);
			HideTabPage(canonicalIndex);
		}

		/// <summary>
		/// Hides the tab whose text is the specified <paramref name="tabText"/>.
		/// </summary>
		/// <param name="tabText"></param>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		public void HideTabPageByText(string tabText)
		{
			var canonicalIndex = GetOriginalPageIndexByText(tabText);
			HideTabPage(canonicalIndex);
		}

		private void ShowTabPage(int pageIndex)
		{
			if (pageIndex < 0 | pageIndex >= _allTabs.Count) throw new ArgumentOutOfRangeException();

			var tab = _allTabs[pageIndex];
			if (!tab.IsTabHidden) return;

			// Insert raises ControlAdded; the flag keeps SyncTabs from registering the page again.
			_isTabVisibilityChanging = true;
			Enabled = false;
			// The position is the count of visible tabs before it in canonical order. Example:
			// canonical A shown, B hidden, C shown, D hidden; showing D inserts at 2, after A and
			// C.
			TabPages.Insert(GetAdjustedPageIndex(pageIndex), tab.TabPage);
			if (this.AutoSelectTabWhenShown) SelectedTab = tab.TabPage;
			Enabled = true;
			_isTabVisibilityChanging = false;

			tab.IsTabHidden = false;
		}

		private void HideTabPage(int pageIndex)
		{
			if (pageIndex < 0 | pageIndex >= _allTabs.Count) throw new ArgumentOutOfRangeException();

			var tab = _allTabs[pageIndex];
			if (tab.IsTabHidden) return;

			_isTabVisibilityChanging = true;
			Enabled = false;

			// Only earlier tabs are counted, so this is the page's current index in TabPages.
			var adjustedPageIndex = GetAdjustedPageIndex(pageIndex);
			// Remove parent to preserve Visible property
			TabPages[adjustedPageIndex].Parent = null;

			Enabled = true;
			_isTabVisibilityChanging = false;

			tab.IsTabHidden = true;
		}

		private void SyncTabs(EnhancedTabPage tabPage)
		{
			if (_isTabVisibilityChanging) return;

			// Since synchronize can only occur when a new TabPage is added (through one of the Controls.Add method overloads),
			// Insert method is unnecessary. It the operation adds more than one TabPage, the order is stil preserved in this moethod.
			_allTabs.Add(tabPage);
		}

		private int GetOriginalPageIndexByName(string tabName)
		{
			var result = _allTabs.FindIndex(item => item.TabPage.Name == tabName);
			if (result < 0) throw new ArgumentOutOfRangeException("tabName");

			return result;
		}

		/// <summary>
		/// Maps a canonical index to a TabPages index by counting the visible tabs that precede it.
		/// </summary>
		private int GetAdjustedPageIndex(int pageIndex)
		{
			var adjustedPageIndex = 0;
			// loop through all previous pages (from _allTabs)
			for (var i = 0; i < pageIndex; ++i)
			{
				if (!_allTabs[i].IsTabHidden)
					++adjustedPageIndex;
			}

			return adjustedPageIndex;
		}

		/// <summary>
		/// Removes the specified TabPage. If the tab with <paramref name="text"/> is visible, it will also be removed from the <see cref="EnhancedTabControl.TabPages"/> collection.
		/// </summary>
		/// <param name="text"></param>
		/// <returns>The original index of the removed tab.</returns>
		public int RemoveTabByText(string text)
		{
			// Throws ArgumentOutOfRangeException when no tab has this text. The index stays valid
			// after hiding, since hiding does not touch _allTabs.
			var index = this.GetOriginalPageIndexByText(text);
			if (TabPageExistsAndIsVisible(text))
			{
				this.HideTabPageByText(text);
			}

			_allTabs.RemoveAt(index);

			return index;
		}

		class EnhancedTabPage
		{
			public EnhancedTabPage(TabPage tabPage)
			{
				this.TabPage = tabPage;
			}

			public TabPage TabPage { get; private set; }
			public bool IsTabHidden { get; set; }
		}

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);


		/// <summary>
		/// Runs again whenever the handle is recreated, so the message is resent to each new
		/// handle.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// Remove flicker (double paint) upon tab switching
			// https://msdn.microsoft.com/en-us/library/windows/desktop/bb773178(v=vs.85).aspx
			SendMessage(this.Handle, 0x1311, IntPtr.Zero, (IntPtr)0x0a);
		}
	}
}
