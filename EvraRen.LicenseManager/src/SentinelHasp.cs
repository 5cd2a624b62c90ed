using System;
using System.Linq;
using Aladdin.HASP;
using EvraRen.Utilities;

namespace EvraRen.LicenseManager
{
    /// <summary>
    /// Wraps one HASP session and also acts as the tamperproof clock. Read, Write and GetHaspId log
    /// in again if the session dropped.
    /// </summary>
    internal class SentinelHasp : ITamperproofTimeProvider
    {
        /// <summary>
        /// The string containing vendor's code, issued by Aladdin (Qualato vendor).
        /// Needed before any HASP license manager method can be called.
        /// </summary>
        const string QualatoVendorCode = "YOUR_HASP_VENDOR_CODE";

        /// <summary>
        /// Limits login to HASP HL keys on the local license manager, so keys on other machines are
        /// not used.
        /// </summary>
        const string LocalHwOnlyScope = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" +
                                        "<haspscope>" +
                                        "    <hasp type=\"HASP-HL\">" +
                                        "        <license_manager hostname=\"localhost\"/>" +
                                        "    </hasp>" +
                                        "</haspscope>";

        const string HaspIdStartNode = "<haspid>";
        const string HaspIdEndNode = "</haspid>";


        readonly Aladdin.HASP.Hasp _hasp;
        private Aladdin.HASP.HaspStatus _lastStatus;

        public SentinelHasp()
        {
            _hasp = new Aladdin.HASP.Hasp(HaspFeature.Default);
        }

        /// <summary>
        /// Whether the SentinelHasp instance is currently connected and ready to use.
        /// </summary>
        public bool IsConnected 
        { 
            get
            {
                return _hasp.IsLoggedIn();
            }
        }

        /// <summary>
        /// Enumeration string value with the last status code returned from any LicenseManager 
        /// API call performed by this SentinelHasp instance.
        /// </summary>
        public string LastStatusCode 
        { 
            get
            {
                // Holds the default HaspStatus until the first API call.
                return _lastStatus.ToString();
            }
        }

        /// <summary>
        /// Connects to a local Sentinel HASP. Needs to be first; successfully established connection
        /// must be terminated by Disconnect.
        /// </summary>
        public bool Connect()
        {
            // Every call stores its status, so a failed login replaces any earlier status.
            _lastStatus = _hasp.Login(QualatoVendorCode, LocalHwOnlyScope);

            return _lastStatus == HaspStatus.StatusOk;
        }

        /// <summary>
        /// Reads the system generated unique ID of the connected Sentinel HASP hardware.
        /// </summary>
        public string GetHaspId()
        {
            if (!IsConnected && !Connect())
            {
                return null;
            }

            string xmlString = null;
            _lastStatus = _hasp.GetSessionInfo(Aladdin.HASP.Hasp.KeyInfo, ref xmlString);
            if (_lastStatus != HaspStatus.StatusOk)
            {
                return null;
            }

            // The exact XML key ID is e.g. <haspid>45608637</haspid>

            var indexOfBeginning = xmlString.IndexOf(HaspIdStartNode, StringComparison.Ordinal) + HaspIdStartNode.Length;
            var indexOfEnd = xmlString.IndexOf(HaspIdEndNode, StringComparison.Ordinal);

            if (indexOfBeginning < 0 || indexOfEnd < 0)
            {
                return null;
            }

            return xmlString.Substring(indexOfBeginning, indexOfEnd - indexOfBeginning);
        }

        public DateTime? GetTamperproofTime()
        {
            DateTime hardwareTime = DateTime.MinValue;
            // No reconnect here, unlike Read and Write.
            _lastStatus = _hasp.GetRtc(ref hardwareTime);
            return _lastStatus != HaspStatus.StatusOk ? (DateTime?)null : hardwareTime;
        }

        /// <summary>
        /// Reads the file stored inside the virtual file system of Sentinel HASP.
        /// </summary>
        public byte[] Read()
        {
            if (!IsConnected && !Connect())
            {
                return null;
            }

            // Write uses the same file ID, so an exported license reads back from this file.
            var hf = _hasp.GetFile(HaspFileId.ReadWrite);

            int fileSize = 0;
            _lastStatus = hf.FileSize(ref fileSize);
            if (_lastStatus != HaspStatus.StatusOk)
            {
                return null;
            }

            // The buffer is sized from the reported file size, so the whole file is read.
            byte[] data = new byte[fileSize];
            _lastStatus = hf.Read(data, 0, fileSize);
            if (_lastStatus != HaspStatus.StatusOk)
            {
                return null;
            }

            return data;
        }

        /// <summary>
        /// Writes the data into the Sentinel HASP virtual file system. For the writes to succeed, the
        /// vendor code needs to have write access to the file indicated by the ID (index) used
        /// inside this method.
        /// </summary>
        public bool Write(byte[] data)
        {
            if (!IsConnected && !Connect())
            {
                return false;
            }

            var hf = _hasp.GetFile(HaspFileId.ReadWrite);
            _lastStatus = hf.Write(data, 0, data.Length);

            return _lastStatus == HaspStatus.StatusOk;
        }

        /// <summary>
        /// Disconnects from Sentinel HASP. Any consecutive API calls that need access to HW will fail
        /// until Connect is performed again.
        /// </summary>
        public bool Disconnect()
        {
            // The status is recorded even when no session was open.
            _lastStatus = _hasp.Logout();
            return _lastStatus == HaspStatus.StatusOk;
        }
    }
}
