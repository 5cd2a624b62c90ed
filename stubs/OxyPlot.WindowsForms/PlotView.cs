// Stand-in for OxyPlot.WindowsForms (not served): the WinForms control that shows an OxyPlot.Core
// 2.0 PlotModel, with only the members 031 calls beside the IPlotView interface. It renders the
// model through the GDI+ render context on each paint (updating its data first when the model asked
// for it), forwards the mouse buttons, moves, wheel and keys to its controller (pan, zoom, tracker),
// shows the tracker text in a label and the zoom rectangle as a frame.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OxyPlot.WindowsForms
{
	public class PlotView : Control, IPlotView
	{
		private readonly object _invalidateLock = new object();
		private readonly GraphicsRenderContext _renderContext = new GraphicsRenderContext();
		private readonly Label _trackerLabel;
		private PlotModel _model;
		private IPlotController _defaultController;
		private bool _updateDataFlag = true;
		private Rectangle _zoomRectangle;

		public PlotView()
		{
			DoubleBuffered = true;
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			PanCursor = Cursors.Hand;
			_trackerLabel = new Label { AutoSize = true, Visible = false, BorderStyle = BorderStyle.FixedSingle, BackColor = Color.LightSkyBlue, Padding = new Padding(2) };
			Controls.Add(_trackerLabel);
		}

		public PlotModel Model
		{
			get { return _model; }
			set
			{
				if (_model == value)
					return;
				if (_model != null)
					((IPlotModel) _model).AttachPlotView(null);
				_model = value;
				if (_model != null)
					((IPlotModel) _model).AttachPlotView(this);
				InvalidatePlot(true);
			}
		}

		public IPlotController Controller { get; set; }

		public Cursor PanCursor { get; set; }

		Model IView.ActualModel => _model;

		PlotModel IPlotView.ActualModel => _model;

		IController IView.ActualController => ActualController;

		private IPlotController ActualController => Controller ?? (_defaultController ?? (_defaultController = new PlotController()));

		OxyRect IView.ClientArea => new OxyRect(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, ClientRectangle.Height);

		public void HideTracker()
		{
			_trackerLabel.Visible = false;
		}

		void IPlotView.ShowTracker(TrackerHitResult trackerHitResult)
		{
			if (trackerHitResult == null)
			{
				HideTracker();
				return;
			}
			_trackerLabel.Text = trackerHitResult.ToString();
			Size size = _trackerLabel.PreferredSize;
			int x = (int) trackerHitResult.Position.X - size.Width / 2;
			int y = (int) trackerHitResult.Position.Y - size.Height - 8;
			if (y < 0)
				y = (int) trackerHitResult.Position.Y + 8;
			_trackerLabel.Location = new Point(Math.Max(0, Math.Min(x, Width - size.Width)), y);
			_trackerLabel.Visible = true;
		}

		void IView.ShowZoomRectangle(OxyRect rectangle)
		{
			_zoomRectangle = new Rectangle((int) rectangle.Left, (int) rectangle.Top, (int) rectangle.Width, (int) rectangle.Height);
			Invalidate();
		}

		void IView.HideZoomRectangle()
		{
			_zoomRectangle = Rectangle.Empty;
			Invalidate();
		}

		void IView.SetCursorType(CursorType cursorType)
		{
			switch (cursorType)
			{
				case CursorType.Pan:
					Cursor = PanCursor;
					break;
				case CursorType.ZoomRectangle:
					Cursor = Cursors.SizeNWSE;
					break;
				case CursorType.ZoomHorizontal:
					Cursor = Cursors.SizeWE;
					break;
				case CursorType.ZoomVertical:
					Cursor = Cursors.SizeNS;
					break;
				default:
					Cursor = Cursors.Arrow;
					break;
			}
		}

		void IPlotView.SetClipboardText(string text)
		{
			if (!string.IsNullOrEmpty(text))
				Clipboard.SetText(text);
		}

		/// <summary>
		/// Repaints the plot; with <paramref name="updateData"/> the model reads its series' data
		/// again first. Safe from any thread.
		/// </summary>
		public void InvalidatePlot(bool updateData)
		{
			lock (_invalidateLock)
				_updateDataFlag |= updateData;
			if (InvokeRequired && IsHandleCreated)
				BeginInvoke((Action) Invalidate);
			else
				Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			e.Graphics.Clear(BackColor);
			IPlotModel model = _model;
			if (model != null && Width > 0 && Height > 0)
			{
				bool updateData;
				lock (_invalidateLock)
				{
					updateData = _updateDataFlag;
					_updateDataFlag = false;
				}
				lock (_model.SyncRoot)
				{
					model.Update(updateData);
					_renderContext.SetGraphicsTarget(e.Graphics);
					model.Render(_renderContext, Width, Height);
					_renderContext.CleanUp();
				}
			}
			if (!_zoomRectangle.IsEmpty)
			{
				using (var brush = new SolidBrush(Color.FromArgb(64, Color.Yellow)))
					e.Graphics.FillRectangle(brush, _zoomRectangle);
				e.Graphics.DrawRectangle(Pens.Black, _zoomRectangle);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			Capture = true;
			ActualController.HandleMouseDown(this, new OxyMouseDownEventArgs
			{
				ChangedButton = ToOxyButton(e.Button),
				ClickCount = e.Clicks,
				Position = new ScreenPoint(e.X, e.Y),
				ModifierKeys = GetModifiers()
			});
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			ActualController.HandleMouseMove(this, ToMouseEventArgs(e.X, e.Y));
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			ActualController.HandleMouseUp(this, ToMouseEventArgs(e.X, e.Y));
			Capture = false;
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			Point p = PointToClient(MousePosition);
			ActualController.HandleMouseEnter(this, ToMouseEventArgs(p.X, p.Y));
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			Point p = PointToClient(MousePosition);
			ActualController.HandleMouseLeave(this, ToMouseEventArgs(p.X, p.Y));
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			ActualController.HandleMouseWheel(this, new OxyMouseWheelEventArgs
			{
				Delta = e.Delta,
				Position = new ScreenPoint(e.X, e.Y),
				ModifierKeys = GetModifiers()
			});
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			var args = new OxyKeyEventArgs { Key = ToOxyKey(e.KeyCode), ModifierKeys = GetModifiers() };
			e.Handled |= ActualController.HandleKeyDown(this, args);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_renderContext.Dispose();
			base.Dispose(disposing);
		}

		private static OxyMouseEventArgs ToMouseEventArgs(int x, int y)
		{
			return new OxyMouseEventArgs { Position = new ScreenPoint(x, y), ModifierKeys = GetModifiers() };
		}

		private static OxyModifierKeys GetModifiers()
		{
			OxyModifierKeys modifiers = OxyModifierKeys.None;
			if ((ModifierKeys & Keys.Shift) == Keys.Shift)
				modifiers |= OxyModifierKeys.Shift;
			if ((ModifierKeys & Keys.Control) == Keys.Control)
				modifiers |= OxyModifierKeys.Control;
			if ((ModifierKeys & Keys.Alt) == Keys.Alt)
				modifiers |= OxyModifierKeys.Alt;
			return modifiers;
		}

		private static OxyMouseButton ToOxyButton(MouseButtons button)
		{
			switch (button)
			{
				case MouseButtons.Left:
					return OxyMouseButton.Left;
				case MouseButtons.Middle:
					return OxyMouseButton.Middle;
				case MouseButtons.Right:
					return OxyMouseButton.Right;
				case MouseButtons.XButton1:
					return OxyMouseButton.XButton1;
				case MouseButtons.XButton2:
					return OxyMouseButton.XButton2;
				default:
					return OxyMouseButton.None;
			}
		}

		// The keys share their names in both enums, but for these.
		private static OxyKey ToOxyKey(Keys key)
		{
			switch (key)
			{
				case Keys.Back:
					return OxyKey.Backspace;
				case Keys.Return:
					return OxyKey.Enter;
				case Keys.Oemplus:
					return OxyKey.Add;
				case Keys.OemMinus:
					return OxyKey.Subtract;
			}
			OxyKey result;
			return Enum.TryParse(key.ToString(), out result) && Enum.IsDefined(typeof (OxyKey), result) ? result : OxyKey.Unknown;
		}
	}
}
