/*
 * Property-grid attributes whose text is looked up by resource key in TesterTypes.ResourceManager
 * once, when each attribute is constructed.
 */
using System.ComponentModel;
using EvraRen.Domain.Testers.Properties;

namespace EvraRen.Domain.Testers
{
    internal class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string key)
            : base(TesterTypes.ResourceManager.GetString(key))
        {
        }
    }

    internal class LocalizedDisplayName : DisplayNameAttribute
    {
        public LocalizedDisplayName(string key)
            : base(TesterTypes.ResourceManager.GetString(key))
        {
        }
    }
}
