/*
 * Builds WCF endpoint addresses for named-pipe services on the local machine. Each property
 * appends a service name to the shared base and formats a new string on every read. The
 * confirmation token is a separate plain constant.
 */
namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// Collection of all WCF service address strings.
    /// </summary>
    public static class ServiceAddresses
    {
        /// <summary>
        /// Every address below is built from this base, so changing it moves all of the endpoints
        /// together.
        /// </summary>
        public const string ServiceAdressBase = @"net.pipe://localhost";
        public const string ServiceInitializationConfirmationToken = "init";

        public static string TestRigFactoryServiceAddress
        {
            // The result is the base, then a slash, then the service name. The remaining
            // properties follow the same pattern with other names.
            get { return string.Format(@"{0}/TestRigFactoryService", ServiceAdressBase); }
        }

        public static string DoliEdcServiceAddress
        {
            get { return string.Format(@"{0}/DoliEdcService", ServiceAdressBase); }
        }

        public static string TalraraECUServiceAddress
        {
            get { return string.Format(@"{0}/TalraraECUService", ServiceAdressBase); }
        }

        public static string DigitalInputServiceAddress
        {
            get { return string.Format(@"{0}/DigitalInputService", ServiceAdressBase); }
        }

        public static string MccAnalogInputServiceAddress
        {
            get { return string.Format(@"{0}/MccAnalogInputService", ServiceAdressBase); }
        }

        public static string AdvantechAnalogInputServiceAddress
        {
            get { return string.Format(@"{0}/AdvantechAnalogInputService", ServiceAdressBase); }
        }

        public static string TensoampAnalogInputServiceAddress
        {
            get { return string.Format(@"{0}/TensoampAnalogInputService", ServiceAdressBase); }
        }

        public static string TensoampAnalogBridgeInputServiceAddress
        {
            get { return string.Format(@"{0}/TensoampAnalogBridgeInputService", ServiceAdressBase); }
        }
    }
}
