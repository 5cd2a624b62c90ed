namespace OpenGLCanvas3DLib
{
    /// <summary>
    /// The GLSL program of GLRenderingService3D and the names of its uniforms and attributes.
    /// Without any mapping a vertex takes the current colour. MapTexture samples the image
    /// (unit 0) at the vertex texture coordinates; MapColor looks the vertex value up in the 1D
    /// colour scale (unit 1), whose two outer texels stand outside the range, and lays it over the
    /// image by its alpha when both are on. ForceOpacity makes the mapped colour opaque,
    /// InvertColor inverts the result. Geometry is moved to PositionOffset and scaled by
    /// ModelScale; with InvariantScale one model unit is one pixel at the depth of Origin, so
    /// markers keep their size on screen.
    /// </summary>
    internal static class GLShaderDefs
    {
        public const string ImageUniform = "image";
        public const string ColorScaleUniform = "colorScale";
        public const string NumColorsUniform = "numColors";
        public const string MinValueUniform = "minValue";
        public const string MaxValueUniform = "maxValue";
        public const string IsOrthoUniform = "isOrtho";
        public const string OriginUniform = "origin";
        public const string WindowHeightUniform = "windowHeight";
        public const string PositionOffsetUniform = "positionOffset";
        public const string ModelScaleUniform = "modelScale";
        public const string InvariantScaleUniform = "invariantScale";
        public const string MapColorUniform = "mapColor";
        public const string ForceOpacityUniform = "forceOpacity";
        public const string MapTextureUniform = "mapTexture";
        public const string InvertColorUniform = "invertColor";
        public const string ValueAttribute = "value";

        public const string VertexShader = @"#version 120
attribute float value;
uniform bool isOrtho;
uniform vec3 origin;
uniform int windowHeight;
uniform vec3 positionOffset;
uniform float modelScale;
uniform bool invariantScale;
varying vec2 texCoord;
varying float valueVar;
void main()
{
    vec4 eye;
    if (invariantScale)
    {
        // Eye-space length of one pixel at the depth of the origin.
        vec4 eyeOrigin = gl_ModelViewMatrix * vec4(origin, 1.0);
        float pixel = 2.0 / (gl_ProjectionMatrix[1][1] * float(windowHeight));
        if (!isOrtho)
        {
            pixel = pixel * -eyeOrigin.z;
        }
        // The model-view matrix carries the scene scale; only its rotation turns the shape.
        mat3 rotation = mat3(gl_ModelViewMatrix) / length(gl_ModelViewMatrix[0].xyz);
        vec4 eyeCenter = gl_ModelViewMatrix * vec4(positionOffset, 1.0);
        eye = vec4(eyeCenter.xyz + rotation * gl_Vertex.xyz * modelScale * pixel, 1.0);
    }
    else
    {
        eye = gl_ModelViewMatrix * vec4(positionOffset + gl_Vertex.xyz * modelScale, 1.0);
    }
    gl_Position = gl_ProjectionMatrix * eye;
    gl_FrontColor = gl_Color;
    gl_BackColor = gl_Color;
    texCoord = gl_MultiTexCoord0.st;
    valueVar = value;
}
";

        public const string FragmentShader = @"#version 120
uniform sampler2D image;
uniform sampler1D colorScale;
uniform int numColors;
uniform float minValue;
uniform float maxValue;
uniform bool mapColor;
uniform bool mapTexture;
uniform bool forceOpacity;
uniform bool invertColor;
varying vec2 texCoord;
varying float valueVar;
void main()
{
    vec4 color = gl_Color;
    if (mapTexture)
    {
        color = texture2D(image, texCoord);
    }
    if (mapColor)
    {
        float v = (valueVar - minValue) / (maxValue - minValue);
        if (numColors > 0)
        {
            v = v * float(numColors - 2) / float(numColors) + 1.0 / float(numColors);
        }
        vec4 mapped = texture1D(colorScale, v);
        if (forceOpacity)
        {
            mapped.a = 1.0;
        }
        color = mapTexture ? vec4(mix(color.rgb, mapped.rgb, mapped.a), color.a) : mapped;
    }
    if (invertColor)
    {
        color.rgb = vec3(1.0) - color.rgb;
    }
    gl_FragColor = color;
}
";
    }
}
