/*
 * Integer enumerations under NetCfg with explicit hexadecimal values, so each member keeps a fixed
 * number no matter where it sits in the declaration order.
 */
namespace NetCfg
{
    using System.Windows;

    internal enum NCRP_FLAGS
    {
        NCRP_QUERY_PROPERTY_UI = 0x00000001,
        NCRP_SHOW_PROPERTY_UI = 0x00000002
    }

    internal enum SUPPORTS_BINDING_INTERFACE_FLAGS
    {
        NCF_LOWER = 0x00000001,
        NCF_UPPER = 0x00000002
    }

    internal enum OBO_TOKEN_TYPE
    {
        OBO_USER = 0x00000001,
        OBO_COMPONENT = 0x00000002,
        OBO_SOFTWARE = 0x00000003
    }

    internal enum NETWORK_INSTALL_TIME
    {
        NSF_PRIMARYINSTALL = 0x0001,
        NSF_POSTSYSINSTALL = 0x0002
    }
}
