/*
 * Supplies a component description looked up by key in the charts string resources.
 */
using System.ComponentModel;
using EvraRen.UI.Charts.Properties;

namespace EvraRen.UI.Charts
{
    internal class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string key)
            : base(ChartsStrings.ResourceManager.GetString(key))
        {            
        }
    }
}
