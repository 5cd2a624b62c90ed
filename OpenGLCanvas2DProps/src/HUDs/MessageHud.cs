/*
 * Shows one text message centered on the canvas in a configurable font and color, and draws
 * nothing while the message is null or empty.
 */
using System.Drawing;
using OpenGLCanvas2DLib;
using OpenGLCanvasBase;

namespace OpenGLCanvas2DProps.HUDs
{
	public class MessageHud : GLScreenOverlayBase
	{
		string _message;
		/// <summary>
		/// This font is replaced only through ChangeFont, which disposes the old instance first.
		/// </summary>
		Font _textFont = new Font("Trebuchet MS", 12, FontStyle.Regular);
		Color _textColor = Color.Red;

		public MessageHud(IUserInteractive userInteraction, bool autoRefresh)
			: base(userInteraction, autoRefresh)
		{
		}

		public string Message
		{
			get { return _message; }
			set
			{
				_message = value;
				// Setting the message triggers a refresh. Color and font setters do not.
				AutoRefreshWindow();
			}
		}

		public string FontFamilyName
		{
			get { return _textFont.FontFamily.Name; }
			set { ChangeFont(value, EmSize, FontStyle); }
		}

		public FontStyle FontStyle
		{
			get { return _textFont.Style; }
			set { ChangeFont(FontFamilyName, EmSize, value); }
		}

		public Color TextColor
		{
			get { return _textColor; }
			set { _textColor = value; }
		}

		public float EmSize
		{
			get { return _textFont.Size; }
			set { ChangeFont(FontFamilyName, value, FontStyle); }
		}

		protected override void DoRender()
		{
			if (string.IsNullOrEmpty(Message))
			{
				return;
			}
			// The canvas center is the text's center point.
			PointF position = new PointF(UserInteractive.CanvasSize.Width * 0.5f, UserInteractive.CanvasSize.Height * 0.5f);
			SizeF textSize = ((GLRenderingServiceBase)RenderService).GetTextSize(_textFont, Message);
			RenderService.RenderCenteredHudText(_textFont, Message, position, TextColor, textSize);
		}

		protected override void Destroy()
		{
		}

		/// <summary>
		/// A Font's family, size and style cannot change after creation, so each setter rebuilds it
		/// from the other two current values.
		/// </summary>
		private void ChangeFont(string fontFamily, float emSize, FontStyle style)
		{
			_textFont.Dispose();
			_textFont = new Font(fontFamily, emSize, style);
		}
	}
}
