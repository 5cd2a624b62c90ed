using OpenGLCanvasBase;
using OpenTK;


namespace OpenGLCanvas2DProps.Shaders
{
    /// <summary>
    /// Contains a sample definition of a line cutter shader composed of vertex, geometry and fragment shaders that generates outlines for cuts along enhanced or invalidated lines.
    /// </summary>
    internal struct LineCutterShader
    {
        #region Constants

        /// <summary>
        /// Contains the window width uniform name.
        /// </summary>
        public const string WindowWidthUniform = "windowWidth";

        /// <summary>
        /// Contains the window height uniform name.
        /// </summary>
        public const string WindowHeightUniform = "windowHeight";

        /// <summary>
        /// Contains an ready-to-use definition of a line cutter vertex shader.
        /// </summary>
        public const string VertexShaderDefinition =
            @"#version 130
            // output variables
            out vec4 vertColor;
            // uniform variables
            uniform float zIndex;
            // main function
            void main()
            {
                vertColor = gl_Color;
                gl_Position = ftransform();
            }
            ";

        /// <summary>
        /// Contains an ready-to-use definition of a line cutter fragment shader.
        /// </summary>
        public const string FragmentShaderDefinition =
            @"#version 130
            // input variables
            in vec4 fragColor;
            // main function
            void main()
            {
                gl_FragColor = fragColor;
            }
            ";

        /// <summary>
        /// Contains an ready-to-use definition of a line cutter geometry shader. It generates cuts of {#definition:NUM_CUTS} orthogonal to the principal line being enhanced or invalidated.
        /// </summary>
        public const string GeometryShaderDefinition =
            @"#version 150
            #define M_NUMCUTS 4
            // primitive type layout
            layout(lines) in;
            layout(line_strip, max_vertices = 10) out;
            // input/output variables
            in vec4 vertColor[];
            out vec4 fragColor;
            // uniform variables
            uniform int windowWidth;
            uniform int windowHeight;
            // main function
            void main()
            {
                vec4 color = vertColor[0];

                for (int i = 0; i < gl_in.length(); i++)
                { // forward the original line
                    gl_Position = gl_in[i].gl_Position;
                    fragColor = color;
                    EmitVertex();
                }

                // commit the original line
                EndPrimitive();

                vec4 startPosition = gl_in[0].gl_Position;
                vec4 startPosDivW = startPosition / startPosition.w;
                vec4 endPosition = gl_in[1].gl_Position;
                vec4 endPosDivW = endPosition / endPosition.w;
                vec4 lineVector = endPosDivW - startPosDivW;
                vec4 cutVector = vec4(-(lineVector.y * windowHeight / windowWidth) / float(M_NUMCUTS) / 2.0,
                    (lineVector.x * windowWidth / windowHeight) / float(M_NUMCUTS) / 2.0, 0.0, 0.0);
                float relativeStep = 1.0 / float(M_NUMCUTS + 1);
                
                for (int i = 1; i <= M_NUMCUTS; i++)
                { // generate cuts
                    vec4 cutPosition = mix(startPosDivW, endPosDivW, i * relativeStep);

                    gl_Position = cutPosition + cutVector;
                    fragColor = color;
                    EmitVertex();

                    gl_Position = cutPosition - cutVector;
                    fragColor = color;
                    EmitVertex();

                    // commit cut
                    EndPrimitive();
                }
            }
            ";

        #endregion
    }
}
