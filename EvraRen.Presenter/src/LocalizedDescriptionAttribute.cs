#region Usings

using System.ComponentModel;
using EvraRen.Presenter.Properties;

#endregion Usings

namespace EvraRen.Presenter
{
    /// <summary>
    /// To provide Localized Data Annotation Description Attribute strings for the view model to bind to.
    /// </summary>
    class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// The text is looked up under the current UI culture when the attribute is created. An
        /// unknown key returns null, so the description is null.
        /// </summary>
        public LocalizedDescriptionAttribute(string key)
            : base(PresenterStrings.ResourceManager.GetString(key))
        {
        }
    }
}
