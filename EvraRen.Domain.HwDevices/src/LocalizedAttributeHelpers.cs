/*
 * Let description and display-name attributes take a resource key, looking up its text in the
 * SyncBoxStrings resource manager when each attribute is built.
 */
using System.ComponentModel;
using EvraRen.Domain.HwDevices.Properties;

namespace EvraRen.Domain.HwDevices
{
    internal class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string key)
            : base(SyncBoxStrings.ResourceManager.GetString(key))
        {
        }
    }

    internal class LocalizedDisplayName : DisplayNameAttribute
    {
        public LocalizedDisplayName(string key) : base(SyncBoxStrings.ResourceManager.GetString(key))
        {
        }
    }
}
