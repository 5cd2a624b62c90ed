/*
 * Supplies a display name looked up by key in the charts string resources.
 */
using System.ComponentModel;
using EvraRen.UI.Charts.Properties;

namespace EvraRen.UI.Charts
{
    internal class LocalizedDisplayName : DisplayNameAttribute
    {
        public LocalizedDisplayName(string key)
            : base(ChartsStrings.ResourceManager.GetString(key))
        {
        }
    }
}
