// Stand-in for the AeroWizard library's wizard page and its event args, which no registry serves;
// only the members 011, 029 and 030 call. A page is a control that its container shows while it is
// the selected page. Initialize is raised each time the page becomes the selected page, Commit when
// Next or Finish leaves it and Rollback when Back leaves it; setting Cancel in Commit or Rollback
// keeps the wizard on the page.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AeroWizard
{
	/// <summary>
	/// The state a wizard gives one of its command buttons.
	/// </summary>
	public enum WizardCommandButtonState
	{
		Enabled,
		Disabled
	}

	/// <summary>
	/// Raised when a page is left; Cancel keeps the wizard on the page.
	/// </summary>
	public class WizardPageConfirmEventArgs : CancelEventArgs
	{
	}

	/// <summary>
	/// Raised when a page becomes the selected page.
	/// </summary>
	public class WizardPageInitEventArgs : EventArgs
	{
	}

	/// <summary>
	/// One page of a <see cref="WizardPageContainer"/>.
	/// </summary>
	public class WizardPage : Control
	{
		private bool _allowBack = true;
		private bool _isFinishPage;
		private WizardPage _nextPage;
		private bool _showCancel = true;
		private bool _suppress;

		public event EventHandler<WizardPageInitEventArgs> Initialize;
		public event EventHandler<WizardPageConfirmEventArgs> Commit;
		public event EventHandler<WizardPageConfirmEventArgs> Rollback;

		internal WizardPageContainer Owner { get; set; }

		/// <summary>
		/// Whether Back may leave this page.
		/// </summary>
		public bool AllowBack
		{
			get { return _allowBack; }
			set { _allowBack = value; Changed(); }
		}

		/// <summary>
		/// Whether Next finishes the wizard on this page (the button then shows the finish text).
		/// </summary>
		public bool IsFinishPage
		{
			get { return _isFinishPage; }
			set { _isFinishPage = value; Changed(); }
		}

		/// <summary>
		/// The page Next goes to; without one it goes to the following page of the container.
		/// </summary>
		public WizardPage NextPage
		{
			get { return _nextPage; }
			set { _nextPage = value; Changed(); }
		}

		/// <summary>
		/// Whether the Cancel button shows on this page.
		/// </summary>
		public bool ShowCancel
		{
			get { return _showCancel; }
			set { _showCancel = value; Changed(); }
		}

		/// <summary>
		/// A suppressed page is skipped when the wizard moves on.
		/// </summary>
		public bool Suppress
		{
			get { return _suppress; }
			set { _suppress = value; Changed(); }
		}

		public string HelpText { get; set; }

		internal void RaiseInitialize()
		{
			Initialize?.Invoke(this, new WizardPageInitEventArgs());
		}

		internal bool RaiseCommit()
		{
			return Confirm(Commit);
		}

		internal bool RaiseRollback()
		{
			return Confirm(Rollback);
		}

		private bool Confirm(EventHandler<WizardPageConfirmEventArgs> handler)
		{
			var e = new WizardPageConfirmEventArgs();
			handler?.Invoke(this, e);
			return !e.Cancel;
		}

		private void Changed()
		{
			if (Owner != null && Owner.SelectedPage == this)
				Owner.UpdateButtons();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Changed();
		}
	}
}
