using OpenGLCanvasBase;
using OpenTK;
using OpenTK.Graphics.OpenGL;


namespace OpenGLCanvas2DProps.Shaders
{
    /// <summary>
    /// Implements a basic shader that renders a given mask as colors.
    /// </summary>
    internal struct PixelMaskShader
    {
        #region Constants

        /// <summary>
        /// Contains the name of the mask sampler uniform.
        /// </summary>
        public const string MaskUniform = "mask";

        /// <summary>
        /// Contains the name of the color uniform.
        /// </summary>
        public const string ColorUniform = "color";

        /// <summary>
        /// Contains the name of the transparency uniform.
        /// </summary>
        public const string TransparencyUniform = "transparency";

        /// <summary>
        /// Contains an ready-to-use implementation of a unicolor overlay vertex shader.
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
        /// Contains an ready-to-use implementation of a unicolor overlay fragment shader.
        /// </summary>
        public const string FragmentShaderDefinition =
            @"#version 110
            // varying variables
            varying vec2 texcoord;
            // uniform variables
            uniform sampler2D mask;
            uniform vec4 color;
            uniform float transparency;
            // main function
            void main()
            {
                float flag = texture2D(mask, texcoord).r;
                // filter out unaffected pixels
                if (flag == 0.0)
                {
                    discard;
                }
                // write resulting color and apply transparency
                gl_FragColor = color;
                gl_FragColor.a = gl_FragColor.a * (1.0 - transparency);
            }
            ";

        #endregion
    }
}
