using System;


namespace OpenGLCanvas2DProps.Components
{
    /// <summary>
    /// Describes the results returned by a successful MouseHitTest.
    /// </summary>
    [Flags]
    public enum HitResult
    {
        /// <summary>
        /// Describes that the test position is not in the vincinity of an edge nor part of the HUD component itself.
        /// </summary>
        Outside = 0x0,
        /// <summary>
        /// Describes that the test position is above the HUD component.
        /// </summary>
        EdgeTop = 0x1,
        /// <summary>
        /// Describes that the test position is below the HUD component.
        /// </summary>
        EdgeBottom = 0x2,
        /// <summary>
        /// Describes that the test position is left to the HUD component.
        /// </summary>
        EdgeLeft = 0x4,
        /// <summary>
        /// Describes that the test position is right to the HUD component.
        /// </summary>
        EdgeRight = 0x8,
        /// <summary>
        /// Describes that the test position is part of the HUD component itself.
        /// </summary>
        Inside = 0x10
    }
}
