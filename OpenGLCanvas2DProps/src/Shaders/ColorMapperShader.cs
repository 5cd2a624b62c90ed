using System.Linq;
using OpenGLCanvasBase;
using OpenTK;
using OpenTK.Graphics.OpenGL;


namespace OpenGLCanvas2DProps.Shaders
{
    /// <summary>
    /// Holds the GLSL source and the uniform and attribute names for mapping per-vertex float
    /// values, or float-array texels, onto a 1D colour-scale texture. The names must match the
    /// identifiers used in the shader source.
    /// </summary>
    internal struct ColorMapperShader
    {
        #region Constants

        /// <summary>
        /// Contains the name of the value attribute location.
        /// </summary>
        public const string ValueAttribute = "valueAttrib";

        /// <summary>
        /// Contains the name of the color scale sampler uniform.
        /// </summary>
        public const string ColorScaleUniform = "colorScale";

        /// <summary>
        /// Contains the name of the float array sampler uniform.
        /// </summary>
        public const string FloatArrayUniform = "floatArray";

        /// <summary>
        /// Contains the name of the color count uniform.
        /// </summary>
        public const string NumColorsUniform = "numColors";

        /// <summary>
        /// Contains the name of the scale minimum uniform.
        /// </summary>
        public const string MinValueUniform = "minValue";

        /// <summary>
        /// Contains the name of the scale maximum uniform.
        /// </summary>
        public const string MaxValueUniform = "maxValue";

        /// <summary>
        /// Contains the name of the transparency uniform.
        /// </summary>
        public const string TransparencyUniform = "transparency";

        /// <summary>
        /// Contains the name of the forced opacity uniform.
        /// </summary>
        public const string ForceOpacityUniform = "forceOpacity";

        /// <summary>
        /// Contains the name of the float array lookup uniform.
        /// </summary>
        public const string ReadValuesFromFloatArrayUniform = "readValuesFromFloatArray";

        /// <summary>
        /// Contains the name of the circular mapping uniform.
        /// </summary>
        public const string CircularMappingUniform = "circularMapping";

        /// <summary>
        /// Contains an ready-to-use implementation of a value mapper vertex shader.
        /// </summary>
        public const string VertexShaderDefinition =
            @"#version 110
            #define M_PI 3.1415926535897932384626433832795
            // attribute variables
            attribute float valueAttrib;
            // varying variables
            varying float valueVar;
            varying vec2 valueVec;
            varying vec2 texcoord;
            // uniform variables
            uniform float minValue;
            uniform float maxValue;
            uniform bool circularMapping;
            // main function
            void main()
            {
                if (circularMapping)
                { // forward float values as vectors
                    float valueRadians = (((valueAttrib - minValue) / (maxValue - minValue)) * 2.0 - 1.0) * M_PI;
                    valueVec = vec2(cos(valueRadians), sin(valueRadians));
                }
                else
                { // forward float values as they are
                    valueVar = valueAttrib;
                }
                // forward texture coordinates and write vertex position
                texcoord = gl_MultiTexCoord0.st;
                gl_Position = ftransform();
            }
            ";

        /// <summary>
        /// Contains an ready-to-use implementation of a value mapper fragment shader.
        /// </summary>
        public const string FragmentShaderDefinition =
            @"#version 110
            #define M_PI 3.1415926535897932384626433832795
            // varying variables
            varying float valueVar;
            varying vec2 valueVec;
            varying vec2 texcoord;
            // uniform variables
            uniform sampler1D colorScale;
            uniform sampler2D floatArray;
            uniform int numColors;
            uniform float minValue;
            uniform float maxValue;
            uniform float transparency;
            uniform bool forceOpacity;
            uniform bool readValuesFromFloatArray;
            uniform bool circularMapping;
            // main function
            void main()
            {
                float value;
                if (circularMapping)
                { // restore float value from passed vector
                    if (length(valueVec) < 0.5)
                    { // vector too small - underflow
                        value = minValue;
                    }
                    else
                    {
                        value = clamp(((atan(valueVec.y, valueVec.x) / M_PI + 1.0) / 2.0), 0.0001, 0.9999) * (maxValue - minValue) + minValue;
                    }
                }
                else
                { // read float value from passed varying
                    value = valueVar;
                }
                if (readValuesFromFloatArray)
                { // read values from float array instead of using the ones passed as attributes
                    value = texture2D(floatArray, texcoord).r;
                }
                // normalize incoming value
                value = (value - minValue) / (maxValue - minValue);
                // compute and apply value offset and scale
                if (numColors > 0)
                { // possible division by zero ahead
                    float offset = 1.0 / float(numColors);
                    float scale = float(numColors - 2) / float(numColors);
                    value = (value * scale) + offset;
                }
                // map color to color scale
                vec4 mappedColor = texture1D(colorScale, value);
                if (forceOpacity)
                { // force opacity if needed
                    mappedColor.a = 1.0;
                }
                // apply transparency and write mapped color
                mappedColor.a = mappedColor.a * (1.0 - transparency);
                gl_FragColor = mappedColor;
            }
            ";

        #endregion
    }
}
