using System;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.LicenseManager
{
    /// <summary>
    /// What a customer sends to the vendor to be issued a license: the designation asked for, the
    /// customer, this computer's hardware (a computer-bound license is bound to it), the program
    /// version and, for the designations "for project", the project id. The request dialog
    /// serializes it to the clipboard or a file.
    /// </summary>
    [DataContract]
    public class LicenseRequest
    {
        public LicenseRequest(LicenseDesignation licenseDesignation, CustomerInfo customerInfo, ComputerHardwareInfo hardwareInfo,
            Version appVersion, uint? projectId)
        {
            LicenseDesignation = licenseDesignation;
            CustomerInfo = customerInfo;
            HardwareInfo = hardwareInfo;
            AppVersion = appVersion;
            ProjectId = projectId;
        }

        [DataMember]
        public LicenseDesignation LicenseDesignation { get; private set; }

        [DataMember]
        public CustomerInfo CustomerInfo { get; private set; }

        [DataMember]
        public ComputerHardwareInfo HardwareInfo { get; private set; }

        [DataMember]
        public Version AppVersion { get; private set; }

        [DataMember]
        public uint? ProjectId { get; private set; }
    }
}
