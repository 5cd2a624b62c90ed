// Stand-in for the AeroWizard library's page container, which no registry serves; only the
// members 011, 029 and 030 call. It is a page stack: it shows one page of Pages at a time and
// drives it with the Back, Next and Cancel buttons it is given. When it is shown it starts on the
// first page that is not suppressed. Next commits the page and goes to its NextPage or the
// following page, skipping suppressed ones, or finishes on a finish page or the last page; Back
// rolls the page back and returns to the page it came from; Cancel closes the form.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace AeroWizard
{
	/// <summary>
	/// The pages of a wizard, in order; adding one hosts it in the wizard.
	/// </summary>
	public class WizardPageCollection : Collection<WizardPage>
	{
		private readonly WizardPageContainer _owner;

		internal WizardPageCollection(WizardPageContainer owner)
		{
			_owner = owner;
		}

		protected override void InsertItem(int index, WizardPage item)
		{
			base.InsertItem(index, item);
			_owner.Host(item);
		}
	}

	public class WizardPageContainer : ContainerControl, ISupportInitialize
	{
		private readonly Stack<WizardPage> _history = new Stack<WizardPage>();
		private ButtonBase _backButton;
		private ButtonBase _nextButton;
		private ButtonBase _cancelButton;
		private string _backButtonText = "Back";
		private string _finishButtonText = "&Finish";
		private string _cancelButtonText = "Cancel";
		private bool _initializing;

		public WizardPageContainer()
		{
			Pages = new WizardPageCollection(this);
		}

		/// <summary>
		/// Raised after Next has committed the last or a finish page.
		/// </summary>
		public event EventHandler Finished;

		public event EventHandler SelectedPageChanged;

		public WizardPageCollection Pages { get; }

		public WizardPage SelectedPage { get; private set; }

		public ButtonBase BackButton
		{
			get { return _backButton; }
			set { _backButton = Wire(_backButton, value, BackButton_Click); }
		}

		public ButtonBase NextButton
		{
			get { return _nextButton; }
			set { _nextButton = Wire(_nextButton, value, NextButton_Click); }
		}

		public ButtonBase CancelButton
		{
			get { return _cancelButton; }
			set { _cancelButton = Wire(_cancelButton, value, CancelButton_Click); }
		}

		public string BackButtonText
		{
			get { return _backButtonText; }
			set { _backButtonText = value; UpdateButtons(); }
		}

		public string FinishButtonText
		{
			get { return _finishButtonText; }
			set { _finishButtonText = value; UpdateButtons(); }
		}

		public string CancelButtonText
		{
			get { return _cancelButtonText; }
			set { _cancelButtonText = value; UpdateButtons(); }
		}

		/// <summary>
		/// Where pages are placed; a wizard with its own frame puts them inside it.
		/// </summary>
		protected virtual Control PageArea => this;

		void ISupportInitialize.BeginInit()
		{
			_initializing = true;
		}

		void ISupportInitialize.EndInit()
		{
			_initializing = false;
			UpdateButtons();
		}

		internal void Host(WizardPage page)
		{
			page.Owner = this;
			page.Dock = DockStyle.Fill;
			page.Visible = page == SelectedPage;
			if (page.Parent != PageArea)
				PageArea.Controls.Add(page);
		}

		/// <summary>
		/// Starts again on the first page that is not suppressed, with no pages to go back to.
		/// </summary>
		protected void RestartPages()
		{
			_history.Clear();
			WizardPage first = null;
			foreach (WizardPage page in Pages)
			{
				if (!page.Suppress)
				{
					first = page;
					break;
				}
			}
			Select(first);
		}

		private void NextButton_Click(object sender, EventArgs e)
		{
			WizardPage current = SelectedPage;
			if (current == null || !current.RaiseCommit())
				return;
			WizardPage next = GetNextPage(current);
			if (next == null)
			{
				OnFinished();
				return;
			}
			_history.Push(current);
			Select(next);
		}

		private void BackButton_Click(object sender, EventArgs e)
		{
			WizardPage current = SelectedPage;
			if (current == null || _history.Count == 0 || !current.AllowBack || !current.RaiseRollback())
				return;
			Select(_history.Pop());
		}

		private void CancelButton_Click(object sender, EventArgs e)
		{
			CloseForm(DialogResult.Cancel);
		}

		protected virtual void OnFinished()
		{
			Finished?.Invoke(this, EventArgs.Empty);
		}

		protected void CloseForm(DialogResult result)
		{
			Form form = FindForm();
			if (form == null)
				return;
			if (form.Modal)
				form.DialogResult = result;
			else
				form.Close();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible && SelectedPage == null && !_initializing)
				RestartPages();
		}

		/// <summary>
		/// Sets the buttons for the selected page: Back while there is a page to return to and
		/// the page allows it, Next or the finish text, Cancel as the page shows it.
		/// </summary>
		protected internal virtual void UpdateButtons()
		{
			WizardPage page = SelectedPage;
			if (_backButton != null)
			{
				_backButton.Text = _backButtonText;
				SetState(_backButton, page != null && page.AllowBack && _history.Count > 0 ? WizardCommandButtonState.Enabled : WizardCommandButtonState.Disabled);
			}
			if (_nextButton != null)
			{
				_nextButton.Text = page != null && GetNextPage(page) == null ? _finishButtonText : "&Next";
				SetState(_nextButton, page != null ? WizardCommandButtonState.Enabled : WizardCommandButtonState.Disabled);
			}
			if (_cancelButton != null)
			{
				_cancelButton.Text = _cancelButtonText;
				_cancelButton.Visible = page == null || page.ShowCancel;
			}
		}

		private static void SetState(ButtonBase button, WizardCommandButtonState state)
		{
			button.Enabled = state == WizardCommandButtonState.Enabled;
		}

		private WizardPage GetNextPage(WizardPage page)
		{
			if (page.IsFinishPage)
				return null;
			do
			{
				int index = Pages.IndexOf(page);
				if (page.NextPage != null)
					page = page.NextPage;
				else
					page = index >= 0 && index < Pages.Count - 1 ? Pages[index + 1] : null;
			} while (page != null && page.Suppress);
			return page;
		}

		private void Select(WizardPage page)
		{
			WizardPage previous = SelectedPage;
			SelectedPage = page;
			if (page != null)
			{
				page.Visible = true;
				page.BringToFront();
			}
			if (previous != null && previous != page)
				previous.Visible = false;
			if (page != null)
			{
				page.RaiseInitialize();
				if (!page.ContainsFocus)
					page.SelectNextControl(null, true, true, true, false);
			}
			UpdateButtons();
			SelectedPageChanged?.Invoke(this, EventArgs.Empty);
		}

		private ButtonBase Wire(ButtonBase old, ButtonBase button, EventHandler click)
		{
			if (old != null)
				old.Click -= click;
			if (button != null)
				button.Click += click;
			UpdateButtons();
			return button;
		}
	}
}
