#region Usings

using System.ComponentModel;
using EvraRen.Presenter.Properties;

#endregion Usings

namespace EvraRen.Presenter
{
    /// <summary>
    /// To provide Localized Data Annotation Display Name Attribute strings for the view model to bind to.
    /// </summary>
    class LocalizedDisplayName : DisplayNameAttribute
    {
        /// <summary>
        /// The lookup uses the UI culture current at construction. A key missing from
        /// PresenterStrings gives a null display name.
        /// </summary>
        public LocalizedDisplayName(string key)
            : base(PresenterStrings.ResourceManager.GetString(key))
        {
        }
    }
}
