/*
 * Attribute subclasses that look up a key in the Common resources and hand the resulting string to
 * the standard description and display-name attributes.
 */
using System.ComponentModel;
using EvraRen.Domain.Properties;

namespace EvraRen.Domain
{
    internal class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string key)
            : base(Common.ResourceManager.GetString(key))
        {
        }
    }

    internal class LocalizedDisplayName : DisplayNameAttribute
    {
        public LocalizedDisplayName(string key)
            : base(Common.ResourceManager.GetString(key))
        {
        }
    }
}
