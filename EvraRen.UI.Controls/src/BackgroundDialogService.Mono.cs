namespace EvraRen.UI.Controls
{
	using System;
	using System.Threading;
	using System.Windows.Forms;

	/// <summary>
	///     Under Mono the dialog stays on the thread that makes the service (the UI thread, which
	///     calls it): Mono's X11 driver lets a second UI thread take the X events that the first
	///     waits for (e.g. the expose events of a scrolled tree view), and both hang. There the
	///     dialog shows without a modal loop and is drawn at each change.
	/// </summary>
	public partial class BackgroundDialogService
	{
		bool ShowOnCallingThread()
		{
			if (Type.GetType("Mono.Runtime") == null)
			{
				return false;
			}
			_ctx = new CallingThreadContext();
			_modalDialog = new ModelessDialog((Form)_modalDialogFactory());
			return true;
		}

		/// <summary>Runs every callback at once, on the caller's thread.</summary>
		sealed class CallingThreadContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state)
			{
				d(state);
			}

			public override void Send(SendOrPostCallback d, object state)
			{
				d(state);
			}
		}

		/// <summary>The dialog shown modeless: a result closes it.</summary>
		sealed class ModelessDialog : IBackgroundModalDialog
		{
			readonly Form _form;

			public ModelessDialog(Form form)
			{
				_form = form;
			}

			IBackgroundModalDialog Dialog
			{
				get { return (IBackgroundModalDialog)_form; }
			}

			public bool Modal
			{
				get { return _form.Visible; }
			}

			public string Title
			{
				get { return Dialog.Title; }
				set
				{
					Dialog.Title = value;
					_form.Refresh();
				}
			}

			public int Percentage
			{
				get { return Dialog.Percentage; }
				set
				{
					Dialog.Percentage = value;
					_form.Refresh();
				}
			}

			public DialogResult DialogResult
			{
				get { return _form.DialogResult; }
				set { _form.Hide(); }
			}

			public DialogResult ShowDialog()
			{
				_form.Show();
				_form.Refresh();
				return DialogResult.None;
			}

			public void BringToFront()
			{
				_form.BringToFront();
			}

			public void Dispose()
			{
				_form.Dispose();
			}
		}
	}
}
