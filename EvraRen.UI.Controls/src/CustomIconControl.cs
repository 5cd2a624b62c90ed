/*
 * Paints one of the system icons centred in its bounds, chosen through IconType.
 */
namespace EvraRen.UI.Controls
{
	using System.Drawing;
	using System.Windows.Forms;

	public class CustomIconControl : Control
	{
		#region Constructor

		public CustomIconControl()
		{
			this.IconType = CustomIcon.None;
		}
		#endregion

		#region icon managemnt

		/// <summary>
		///     Which type of icon this control should show
		/// </summary>
		public CustomIcon IconType
		{
			get
			{
				return this._iconType;
			}
			set
			{
				// The setter caches the matching SystemIcons icon; None clears it so OnPaint draws
				// nothing, and a value with no case keeps the previous icon.
				this._iconType = value;
				switch(value)
				{
					case CustomIcon.None:
						this._icon = null;
						break;
					case CustomIcon.Application:
						this._icon = SystemIcons.Application;
						break;
					case CustomIcon.Asterisk:
						this._icon = SystemIcons.Asterisk;
						break;
					case CustomIcon.Error:
						this._icon = SystemIcons.Error;
						break;
					case CustomIcon.Exclamation:
						this._icon = SystemIcons.Exclamation;
						break;
					case CustomIcon.Hand:
						this._icon = SystemIcons.Hand;
						break;
					case CustomIcon.Information:
						this._icon = SystemIcons.Information;
						break;
					case CustomIcon.Question:
						this._icon = SystemIcons.Question;
						break;
					case CustomIcon.Shield:
						this._icon = SystemIcons.Shield;
						break;
					case CustomIcon.Warning:
						this._icon = SystemIcons.Warning;
						break;
					case CustomIcon.WinLogo:
						this._icon = SystemIcons.WinLogo;
						break;
				}
			}
		}

		#endregion

		#region Control overrides
		protected override void OnPaint(PaintEventArgs e)
		{
			if (this._icon != null)
			{
				// Center the icon, in case the control has different size than the icon.
				int iLeft = (this.Size.Width - this._icon.Width) / 2;
				// For a 48 by 48 control and a 32 by 32 icon, both offsets are (48 - 32) / 2 = 8;
				// a control smaller than the icon gives negative offsets, and the edges are
				// clipped.
				int iTop = (this.Size.Height - this._icon.Height) / 2;
				e.Graphics.DrawIcon(this._icon, iLeft, iTop);
			}
			// The base paint runs after the icon is drawn, so Paint event handlers draw on top of
			// it.
			base.OnPaint(e);
		}
		#endregion

		#region private variables
		private Icon _icon;
		private CustomIcon _iconType;
		#endregion
	}
}
