namespace EvraRen.UI.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Threading;
	using System.Windows.Forms;
	using EvraRen.Utilities;

	/// <summary>
	///     BackgroundDialogService allows to show dialogs from different threads at the same time
	/// </summary>
	public partial class BackgroundDialogService : SingleDisposeThreadInstanceObject
	{
		readonly ManualResetEventSlim _manualResetEvent;
		readonly Stack<string> _displayedTitles = new Stack<string>();

		readonly Func<IBackgroundModalDialog> _modalDialogFactory;
		SynchronizationContext _ctx;
		IBackgroundModalDialog _modalDialog;

		#region Constructors
		public BackgroundDialogService(Func<IBackgroundModalDialog> modalDialogFactory)
			: base(ThreadAccessCheckerMode.None)
		{
			if (modalDialogFactory == null)
			{
				throw new ArgumentNullException("modalDialogFactory");
			}
			_modalDialogFactory = modalDialogFactory;
			if (ShowOnCallingThread())
			{
				return;
			}

			using (_manualResetEvent = new ManualResetEventSlim())
			{
				var thread = new Thread(() =>
				{
					// We need a message queue for the thread, this allows it
					// to handle messages that are sent to that thread.
					// The context is asynchronous so it supports SendOrPostCallback.
					// IMPORTANT: The initialization of SynchronizationContext requires a
					//            message pump, so it must be done after Application.Run
					//            has been called (but the window remains invisible
					//            until thread ends). That is, create the window after
					//            the Idle event has been signaled.
					Application.Idle += Application_Idle;
					Application.Run();
				}) { IsBackground = true };
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();

				// Wait until the thread is ready
				_manualResetEvent.Wait();
			}
		}

		void Application_Idle(object sender, EventArgs e)
		{
			_ctx = SynchronizationContext.Current;

			// Eliminate the Idle event which was just used for the initial setup
			Application.Idle -= Application_Idle;

			_modalDialog = _modalDialogFactory();
			_manualResetEvent.Set();
		}
		#endregion

		#region Public Methods
		public void Show(string title)
		{
			_ctx.Post(state =>
			{
				_modalDialog.Title = title;
				_displayedTitles.Push(title);
				if (!_modalDialog.Modal)
				{
					_modalDialog.ShowDialog();
				}
				else
				{
					_modalDialog.BringToFront();
				}
			}, null);
		}

		public void Hide()
		{
			_ctx.Send(state =>
			{
				if (_displayedTitles.Count < 1)
				{
					throw new InvalidOperationException("Show() must be called before Hide().");
				}
				_displayedTitles.Pop();
				if (_displayedTitles.Count > 0)
				{
					_modalDialog.Title = _displayedTitles.Peek();
					_modalDialog.BringToFront();
				}
				else
				{
					_modalDialog.Percentage = 100;
					_modalDialog.DialogResult = DialogResult.OK;
				}
			}, null);
		}

		public void UpdateTitleIfShown(string title)
		{
			_ctx.Send(state =>
			{
				if (_displayedTitles.Count < 1)
				{
					return;
				}
				_displayedTitles.Pop();
				_modalDialog.Title = title;
				_displayedTitles.Push(title);
			}, null);
		}

		public void UpdatePercentageIfShown(int percentage)
		{
			_ctx.Send(state =>
			{
				if (_displayedTitles.Count < 1)
				{
					return;
				}
				_modalDialog.Percentage = percentage;
			}, null);
		}
        #endregion

		[Conditional("DEBUG")]
		void CheckContextInitialized()
		{
			if (_ctx == null)
			{
				throw new InvalidProgramException("Synchronization context for the current thread does not exist.");
			}
		}

		protected override void DisposeManagedResources()
		{
			// Dispose() must be called from the same thread that started the context
			_ctx.Send(state =>
			{
				_modalDialog.Dispose();
				if (!(_ctx is CallingThreadContext))
					Application.ExitThread();
			}, null);
			_ctx = null;
		}
	}
}
