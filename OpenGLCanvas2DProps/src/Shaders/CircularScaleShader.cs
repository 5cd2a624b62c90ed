using System.Linq;
using OpenGLCanvasBase;
using OpenTK;


namespace OpenGLCanvas2DProps.Shaders
{
    /// <summary>
    /// Generates a circular color scale based on the 1d color scale.
    /// </summary>
    internal struct CircularScaleShader
    {
        #region Constants

        /// <summary>
        /// Contains the name of the color scale sampler uniform.
        /// </summary>
        public const string ColorScaleUniform = "colorScale";

        /// <summary>
        /// Contains the name of the color count uniform.
        /// </summary>
        public const string NumColorsUniform = "numColors";

        /// <summary>
        /// Contains the name of the relative background size uniform.
        /// </summary>
        public const string RelativeBgrSizeUniform = "relativeBgrSize";

        /// <summary>
        /// Contains the name of the transparency uniform.
        /// </summary>
        public const string TransparencyUniform = "transparency";

        /// <summary>
        /// Contains an ready-to-use implementation of a circular color scale vertex shader.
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
        /// Contains an ready-to-use implementation of a circular color scale fragment shader.
        /// </summary>
        public const string FragmentShaderDefinition =
            @"#version 110
            #define M_PI 3.1415926535897932384626433832795
            // varying variables
            varying vec2 texcoord;
            // uniform variables
            uniform sampler1D colorScale;
            uniform int numColors;
            uniform float relativeBgrSize;
            uniform float transparency;
            // main function
            void main()
            {
                // compute distance of the pixel from center of scale and its associated direction vector
                vec2 directionVec = texcoord - 0.5;
                float distanceFromCenter = length(directionVec);
                // determine color of the pixel according to these values
                vec4 color;
                if (distanceFromCenter < (0.5 - relativeBgrSize) / 2.0)
                { // pixel is part of the color scale - underflow color
                    color = texture1D(colorScale, 0.0);
                    color.a = 1.0;
                }
                else if (distanceFromCenter < (0.5 - relativeBgrSize))
                { // pixel is part of the color scale - normal color
                    // convert direction vector to a normalized float value
                    float value = clamp(((atan(-directionVec.y, directionVec.x) / M_PI + 1.0) / 2.0), 0.0001, 0.9999);
                    if (numColors > 0)
                    { // apply value offset and scale to fit the value onto a 1D color scale
                        float offset = 1.0 / float(numColors);
                        float scale = float(numColors - 2) / float(numColors);
                        value = (value * scale) + offset;
                    }
                    // retrieve color from 1D texture and force its opacity
                    color = texture1D(colorScale, value);
                    color.a = 1.0;
                }
                else if (distanceFromCenter < 0.5)
                { // pixel is part of the background
                    color = vec4(0.0, 0.0, 0.0, 0.5);
                }
                else
                { // pixel is not a part of the color scale
                    discard;
                }
                // apply transparency and write resulting color
                color.a = color.a * (1.0 - transparency);
                gl_FragColor = color;
            }
            ";

        #endregion
    }
}
