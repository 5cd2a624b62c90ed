using System.ComponentModel;

namespace EvraRen.UI.Base {
    /// <summary>
    /// Description attribute whose text is looked up in the UI resources by key.
    /// </summary>
    internal class LocalizedDescriptionAttribute : DescriptionAttribute {
        /// <summary>
        /// The description is resolved once, when the attribute is constructed, using the UI
        /// culture in effect at that moment.
        /// </summary>
        public LocalizedDescriptionAttribute(string key)
            : base(Properties.UIBaseResources.ResourceManager.GetString(key)) {
        }
    }
}
