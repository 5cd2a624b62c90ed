/*
 * Holds the COM class and interface GUIDs of the Windows network configuration API, plus the
 * device setup class GUIDs for network adapters and services, for use with CoCreateInstance. The
 * class is abstract with a protected constructor, so only its static fields are used.
 */
using System;

namespace NetCfg
{
    internal abstract class INetCfg_Guid
    {
        protected INetCfg_Guid()
        { }

        public static Guid CLSID_CNetCfg = new Guid("5B035261-40F9-11D1-AAEC-00805FC1270E");
        public static Guid IID_INetCfg = new Guid("C0E8AE93-306E-11D1-AACF-00805FC1270E");
        public static Guid IID_INetCfgClass = new Guid("C0E8AE97-306E-11D1-AACF-00805FC1270E");
        public static Guid IID_INetCfgClassSetup = new Guid("C0E8AE9D-306E-11D1-AACF-00805FC1270E");
        public static Guid IID_INetCfgLock = new Guid("C0E8AE9F-306E-11D1-AACF-00805FC1270E");
        public static Guid IID_INetLanConnectionUiInfo = new Guid(0xC08956A6, 0x1CD3, 0x11D1, 0xB1, 0xC5, 0x00, 0x80, 0x5F, 0xC1, 0x27, 0x0E);
        public static Guid IID_DevClassNetService = new Guid(0x4D36E974, 0xE325, 0x11CE, 0xBF, 0xC1, 0x08, 0x00, 0x2B, 0xE1, 0x03, 0x18);
        public static Guid IID_DevClassNet = new Guid(0x4D36E972, 0xE325, 0x11CE, 0xBF, 0xC1, 0x08, 0x00, 0x2B, 0xE1, 0x03, 0x18);
    }
}
