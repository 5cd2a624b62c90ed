namespace EvraRen.Utilities
{
    /// <summary>
    /// Description looked up in the Utilities resources when the attribute is constructed.
    /// </summary>
    internal class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string key)
            : base(Properties.Utilities.ResourceManager.GetString(key))
        { }
    }

    internal class LocalizedDisplayName : System.ComponentModel.DisplayNameAttribute
    {
        public LocalizedDisplayName(string key)
            : base(Properties.Utilities.ResourceManager.GetString(key))
        { }
    }
}
