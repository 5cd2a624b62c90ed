using OpenGLCanvasBase;
using OpenTK;
using OpenTK.Graphics.OpenGL;


namespace OpenGLCanvas2DProps.Shaders
{
    /// <summary>
    /// Implements a simple image effect shader that supports basic color inversions, color mapping based on RGB luminance, color mapping via pseudo color LUTs, and basic clipping warnings.
    /// </summary>
    internal struct ImageShader
    {
        #region Constants

        /// <summary>
        /// Contains the name of the image uniform.
        /// </summary>
        public const string ImageUniform = "image";

        /// <summary>
        /// Contains the name of the pseudo color LUT uniform.
        /// </summary>
        public const string PseudoColorsUniform = "pseudoColors";

        /// <summary>
        /// Contains the name of the invert uniform.
        /// </summary>
        public const string InvertUniform = "invert";

        /// <summary>
        /// Contains the name of the clipping detection uniform.
        /// </summary>
        public const string ClippingsUniform = "clippings";

        /// <summary>
        /// Contains the name of the pseudo color mapping uniform.
        /// </summary>
        public const string MapPseudoColorsUniform = "mapPseudoColors";

        /// <summary>
        /// Contains the name of the transparency uniform.
        /// </summary>
        public const string TransparencyUniform = "transparency";

        /// <summary>
        /// Contains an ready-to-use implementation of an image effect vertex shader.
        /// </summary>
        public const string VertexShaderDefinition =
            @"#version 110
            // varying variables
	        varying vec2 texcoord;
	        // main function
	        void main()
	        {
                texcoord = gl_MultiTexCoord0.st;
		        gl_Position = ftransform();
	        }
            ";

        /// <summary>
        /// Contains an ready-to-use implementation of an image effect fragment shader.
        /// </summary>
        public const string FragmentShaderDefinition =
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
            ";

        #endregion
    }
}
