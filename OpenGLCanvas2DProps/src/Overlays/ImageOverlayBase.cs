/*
 * Abstract base for overlays that draw an image through a GLSL shader with optional inversion,
 * clipping marks, pseudo-color mapping and transparency. The shader is compiled, sent its filter
 * uniforms and disposed through RunOnRCThread. DoRender binds it around the subclass's RenderImage
 * and sets transparency and the pseudo-color texture each frame. The subclass's Active gates
 * rendering and the refresh after a filter changes. The I, C and P keys toggle the filters and
 * raise PropertyChanged.
 */
using System;
using System.Windows.Forms;
using OpenGLCanvas2DLib;
using OpenGLCanvasBase;

namespace OpenGLCanvas2DProps.Overlays
{
    public abstract class ImageOverlayBase : GLSceneOverlayBase
    {
        protected readonly ManagedShader _shader = new ManagedShader();

        private bool _inverted;
        private bool _clippings;
        private bool _pseudoColors;
        /// <summary>
        /// This overlay's own copy of the caller's texture reference, disposed when replaced or on
        /// Destroy.
        /// </summary>
        private CountedRef<ManagedTexture> _pseudoColorsTexture;

        protected ImageOverlayBase(IUserInteractive userInteraction, bool autoRefresh)
            : base(userInteraction, autoRefresh)
        {
            UserInteractive.RunOnRCThread(() =>
                {
                    // Fragments outside 0..1 texture coordinates are discarded. Luma uses the
                    // 0.299/0.587/0.114 weights on the original color and drives both the
                    // pseudo-color lookup and the clipping tests, which therefore ignore mapping
                    // and inversion. Luma exactly 1.0 turns red. Below 0.2 the color mixes toward
                    // blue by luma * 5, so luma 0.1 lands halfway. Alpha is scaled by 1 -
                    // transparency.
                    this._shader.RecompileShader(
                        @"#version 110
            // varying variables
	        varying vec2 texcoord;
	        // main function
	        void main()
	        {
                texcoord = gl_MultiTexCoord0.st;
		        gl_Position = ftransform();
	        }
            ",
                        @"#version 110
            // varying variables
            varying vec2 texcoord;
            // uniform variables
            uniform sampler2D image;
            uniform sampler1D pseudoColors;
            uniform bool invert;
            uniform bool clippings;
            uniform bool mapPseudoColors;
            uniform float transparency;
            // main function
	        void main()
	        {
                if (texcoord.x < 0.0 || texcoord.x > 1.0 || texcoord.y < 0.0 || texcoord.y > 1.0)
                { // discard fragments not covered by the loaded texture
                  discard;
                }

                vec4 color = texture2D(image, texcoord);
                float luma = 0.299 * color.x + 0.587 * color.y + 0.114 * color.z;
                
                if (mapPseudoColors)
                { // map pseudo colors
                    color = texture1D(pseudoColors, luma);
                }
                
                if (invert)
                { // invert color
                    color.xyz = 1.0 - color.xyz;
                }
                
                if (clippings && luma == 1.0)
                { // detect highlight clippings with a hard threshold and replace color
                    color.xyz = vec3(1.0, 0.0, 0.0);
                }
                else if (clippings && luma < 0.2)
                { // detect shadow clippings with a soft threshold and mix color
                    float key = luma * 5.0;
                    color.xyz = mix(vec3(0.0, 0.0, 1.0), color.xyz, key);
                }

                // apply transparency and write resulting color
                color.a = color.a * (1.0 - transparency);
                gl_FragColor = color;
	        }
            ");
                });
        }

        public bool Inverted
        {
            get
            {
                return _inverted;
            }
            set
            {
                if (_inverted == value)
                    return;

                _inverted = value;
                // The lambda captures value rather than the field, so a deferred call still sends
                // the value set here; the early return avoids queuing a redundant update.
                UserInteractive.RunOnRCThread(() => _shader.SetUniformBool("invert", value));

                if (Active)
                    AutoRefreshWindow();
            }
        }

        public bool Clippings
        {
            get
            {
                return _clippings;
            }
            set
            {
                if (_clippings == value)
                    return;

                _clippings = value;
                UserInteractive.RunOnRCThread(() => _shader.SetUniformBool("clippings", value));

                if (Active)
                    AutoRefreshWindow();
            }
        }

        public bool PseudoColors
        {
            get
            {
                return _pseudoColors;
            }
            set
            {
                if (_pseudoColors == value)
                    return;

                _pseudoColors = value;
                UserInteractive.RunOnRCThread(() => _shader.SetUniformBool("mapPseudoColors", value));

                if (Active)
                    AutoRefreshWindow();
            }
        }

        public CountedRef<ManagedTexture> PseudoColorsTexture
        {
            get { return _pseudoColorsTexture; }
            set
            {
                // Any held reference is released first, so assigning null just clears it. A Copy
                // of the new reference is kept and later disposed here, while the caller keeps its
                // own instance.
                RemovePseudoColorsTextureIfAny();
                if (value != null)
                    _pseudoColorsTexture = value.Copy();
                if (PseudoColors)
                    AutoRefreshWindow();
            }
        }

        private uint PseudoColorsTextureId
        {
            get { return PseudoColorsTexture == null ? 0 : PseudoColorsTexture.Value.Identifier; }
        }

        private void RemovePseudoColorsTextureIfAny()
        {
            if (_pseudoColorsTexture != null)
            {
                _pseudoColorsTexture.Dispose();
                _pseudoColorsTexture = null;
            }
        }

        protected override void DoRender()
        {
            if (!Active)
                return;

            _shader.ActivateShader();
            _shader.SetUniformFloat("transparency", Transparency);
            // The pseudo-color texture goes on unit 1; the image sampler is never assigned here,
            // so it keeps GL's default of unit 0.
            _shader.SetUniformSampler1D("pseudoColors", this.PseudoColorsTextureId, 1);
            RenderImage();
            _shader.DeactivateShader();
        }

        public abstract bool Active { get; }

        protected abstract void RenderImage();

        /// <summary>
        /// Only these key toggles raise PropertyChanged; setting the properties directly does not.
        /// Ctrl combinations are ignored, and P does nothing without a pseudo-color texture.
        /// </summary>
        protected override void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Control && e.KeyCode == Keys.I)
            {
                Inverted = !Inverted;
                OnPropertyChanged();
                return;
            }
            if (!e.Control && e.KeyCode == Keys.C)
            {
                Clippings = !Clippings;
                OnPropertyChanged();
                return;
            }
            if (!e.Control && e.KeyCode == Keys.P && PseudoColorsTexture != null)
            {
                PseudoColors = !PseudoColors;
                OnPropertyChanged();
                return;
            }
        }

        protected override void Destroy()
        {
            RemovePseudoColorsTextureIfAny();
            // The shader is disposed on the render-context thread where it was compiled, while the
            // texture reference is released on the calling thread.
            UserInteractive.RunOnRCThread(() => _shader.Dispose());
        }

        // some events
        public event EventHandler PropertyChanged;
        private void OnPropertyChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, EventArgs.Empty);
        }
    }
}
