namespace SpinnakerNET.GUI.WPFControls
{
    /// <summary>
    /// How polarized images are displayed; the heatmap entries differ in whether a DoLP cutoff or
    /// the full color range is used.
    /// </summary>
    enum PolarizationMethod
    {
        /// <summary>
        /// Polarization display only applies to Mono-8, Mono-12p, Mono-16 and Raw images in this
        /// mode.
        /// </summary>
        DEFAULT_POLAR,                      ///> Makes it so that polarization is available ONLY for Mono-8, Mono-12p, Mono-16 and Raw images.
        POLAR_OFF,                          ///> Turns off the Polarization display.
        /// <summary>
        /// Shows the four polarization images extracted from a Raw frame, without Stokes parameters
        /// or QLUTs.
        /// </summary>
        POLAR_QUAD,                         ///> Allow the display of the 4DPolarization images extracted from a Raw Image. Not covering the Stokes Vector Parameters and QLUTs.
        POLAR_HEATMAP_DOLP,                 ///> Allows the displaying of the Degree of Linear Polarization (DoLP) as a Heatmap with a cutoff value defined by CutoffDOLP.
        POLAR_HEATMAP_AOP,                  ///> Allows the displaying of the Angle of Polarization (AoP) as a Heatmap.
        POLAR_HEATMAP_DOLP_FULL,            ///> Allows the displaying of the (DoLP) as a Heatmap with a full range color map.
        POLAR_HEATMAP_AOP_FULL,             ///> Allows the displaying of the (AoP) as a Heatmap full range color map.
        /// <summary>
        /// Both Stokes modes show the intensity image, one as grayscale and one as a heatmap.
        /// </summary>
        POLAR_STOKES_GRAYSCALE,             ///> Display the intensity image as a grayscale image.
        POLAR_STOKES_HEATMAP,               ///> Display the intensity image as a heatmap.

    }
}
