namespace SpinnakerNET.GUI.Properties
{
    /// <summary>
    /// The library's resources: the default GUI layout (used when neither the camera nor the
    /// working directory gives one) and the logo the image view shows before a camera streams.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("SpinnakerNET.GUI.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>Looks up the default GUI layout XML.</summary>
        internal static string DefaultInput
        {
            get { return ResourceManager.GetString("DefaultInput", Culture); }
        }

        internal static global::System.Drawing.Bitmap logo
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("logo", Culture); }
        }
    }
}
