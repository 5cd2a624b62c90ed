using System.Drawing;
using OpenGLCanvas2DLib;
using OpenGLCanvasBase;
using OpenGLCanvas2DProps.Shaders;

namespace OpenGLCanvas2DProps.Overlays
{
	/// <summary>
	/// Paints the pixels set in a mask texture (e.g. the pixels in focus) in one colour over the
	/// image, through the pixel mask shader. The overlay draws only while a mask texture is set.
	/// </summary>
	public class MaskOverlay : GLSceneOverlayBase
	{
		private readonly ManagedShader _shader = new ManagedShader();
		private CountedRef<ManagedTexture> _maskTexture;

		public MaskOverlay(IUserInteractive userInteraction, bool autoRefresh)
			: base(userInteraction, autoRefresh)
		{
			// GL objects belong to the render-context thread.
			UserInteractive.RunOnRCThread(() => _shader.RecompileShader(PixelMaskShader.VertexShaderDefinition, PixelMaskShader.FragmentShaderDefinition));
		}

		/// <summary>
		/// The colour of the masked pixels, alpha included.
		/// </summary>
		public Color Color { get; set; }

		/// <summary>
		/// The mask, one texel per image pixel; the overlay keeps its own reference.
		/// </summary>
		public CountedRef<ManagedTexture> MaskTexture
		{
			get { return _maskTexture; }
			set
			{
				RemoveMaskTextureIfAny();
				if (value != null)
				{
					_maskTexture = value.Copy();
					OverlaySize = new Size(value.Value.Width - 1, value.Value.Height - 1);
				}
				else
				{
					OverlaySize = new Size(0, 0);
				}
				AutoRefreshWindow();
			}
		}

		protected override void DoRender()
		{
			if (_maskTexture == null)
				return;

			ManagedTexture texture = _maskTexture.Value;
			_shader.ActivateShader();
			_shader.SetUniformVector4f(PixelMaskShader.ColorUniform, Color.R / 255f, Color.G / 255f, Color.B / 255f, Color.A / 255f);
			_shader.SetUniformFloat(PixelMaskShader.TransparencyUniform, Transparency);
			_shader.SetUniformSampler2D(PixelMaskShader.MaskUniform, texture.Identifier, 0);
			// Texel centres on whole image coordinates, as the image overlay draws them.
			RenderService.RenderTexturedQuad(new PointF(TopLeft.X - 0.5f, TopLeft.Y - 0.5f), new SizeF(texture.Width, texture.Height));
			_shader.DeactivateShader();
		}

		protected override void Destroy()
		{
			RemoveMaskTextureIfAny();
			UserInteractive.RunOnRCThread(() => _shader.Dispose());
		}

		private void RemoveMaskTextureIfAny()
		{
			if (_maskTexture != null)
			{
				_maskTexture.Dispose();
				_maskTexture = null;
			}
		}
	}
}
