using System;
using System.IO;
using System.Management;

namespace EvraRen.Utilities
{
    /// <summary>
    /// A utility class to determine a usb drive's serial number.
    /// This class contains a complex of static methods which work together to 
    ///	determine a USB drive's serial number through a bit of WMI logic.
    /// </summary>
    /// <remarks>
    /// Configure the wmi service configuration on dev machine:
    /// In the Windows Management Services Settings in the Administrative Tools control panel:
    /// Add root\cimv2  Set to be a primary name space
    /// 
    /// Test the service by entering the line below in a cmd window.
    /// WMIC path win32_diskdrive
    /// </remarks>
    public static class USBDriveSerialNumber
    {
        #region Simple inner class

        /// <summary>
        /// Utility wrapper class for holding the search results.
        /// </summary>
        public sealed class SearchResults
        {
            /// <summary>
            /// Constructor
            /// </summary>
            public SearchResults(string volumeName, string logicalDiskId, int diskDriveId, string usbId)
            {
                // Every field must be valid, so a SearchResults always describes a complete match.
                if (string.IsNullOrWhiteSpace(volumeName))
                    throw new ArgumentException("Valid logical disk volume name id must be specified.", "volumeName");

                if (string.IsNullOrWhiteSpace(logicalDiskId))
                    throw new ArgumentException("Valid logical disk id must be specified.", "logicalDiskId");

                if (diskDriveId < 0)
                    throw new ArgumentException("Valid disk drive id must be specified.", "diskDriveId");

                if (string.IsNullOrWhiteSpace(usbId))
                    throw new ArgumentException("Valid usb id must be specified.", "usbId");

                VolumeName = volumeName;
                LogicalDiskId = logicalDiskId;
                DiskDriveId = diskDriveId;
                UsbId = usbId;
            }

            /// <summary>
            /// Defines the volume name which was specified for the search.
            /// </summary>
            public string VolumeName { get; private set; }
            
            /// <summary>
            /// Defines id of the logical disk associated with the removable drive.
            /// </summary>
            public string LogicalDiskId { get; private set; }

            /// <summary>
            /// Defines the disk drive id associated with the logical disk.
            /// </summary>
            public int DiskDriveId { get; private set; }

            /// <summary>
            /// Defines the USB id associated with the disk drive.
            /// </summary>
            public string UsbId { get; private set; }
        }

        #endregion

        public static SearchResults Search(string volumeName)
        {
            SearchResults results = null;

            // Any failure, including WMI errors or parse failures, returns null, just like "not
            // found".
            try
            {
                // find logical disk id
                var logicalDiskId = GetFirstRemovableLogicalDiskId(volumeName);
                if (logicalDiskId == null)
                    return null;

                // find disk drive id
                var diskDriveId = MapLogicalDiskIdToDiskDriveId(logicalDiskId);
                if (diskDriveId < 0)
                    return null;

                // find USB id
                string usbId = GetUsbDiskSerialNumber(diskDriveId);
                if (usbId == null)
                    return null;

                results = new SearchResults(volumeName, logicalDiskId, diskDriveId, usbId);
            }
            catch (Exception)
            {
                // assume search failed
            }

            return results;
        }

        private static string GetFirstRemovableLogicalDiskId(string volumeName)
        {
            if (String.IsNullOrWhiteSpace(volumeName))
                throw new ArgumentException("Valid logical disk volume name id must be specified.", "volumeName");

            foreach (var drive in DriveInfo.GetDrives())
            {
                // The first ready removable drive whose label matches case-insensitively, ignoring
                // surrounding spaces, wins.
                if (drive.IsReady && drive.DriveType == DriveType.Removable &&
                    (drive.VolumeLabel.Trim().Equals(volumeName.Trim(), StringComparison.InvariantCultureIgnoreCase)))
                {
                    // The drive letter plus a colon, for example "E:", is the form compared with
                    // the WMI Dependent value.
                    return drive.Name[0] + ":";
                }
            }

            return null;
        }

        private static int MapLogicalDiskIdToDiskDriveId(string logicalDiskId)
        {
            if (String.IsNullOrWhiteSpace(logicalDiskId))
                throw new ArgumentException("Valid logical disk id must be specified.", "logicalDiskId");

            using (var managementObjectSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_LogicalDiskToPartition"))
            {
                foreach (ManagementObject obj in managementObjectSearcher.Get())
                {
                    // Dependent holds a quoted DeviceID; the text between its first two quote
                    // marks is compared.
                    if (GetValueInQuotes(obj["Dependent"].ToString()).Trim().Equals(logicalDiskId.Trim(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        var antecedent = GetValueInQuotes(obj["Antecedent"].ToString());
                        // Takes the part before the first comma and drops its first six
                        // characters, leaving the number that int.Parse reads.
                        var driveId = antecedent.Split(',')[0].Remove(0, 6).Trim();
                        var id = int.Parse(driveId);
                        return id;
                    }
                }
            }

            // -1 means no partition was found for this logical disk.
            return -1;
        }

        private static string GetUsbDiskSerialNumber(int diskDriveId)
        {
            if (diskDriveId < 0)
                throw new ArgumentException("Valid disk drive id must be specified.", "diskDriveId");

            using (var managementObjectSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_DiskDrive"))
            {
                // The drive number is matched against DeviceIDs of the form \\.\PHYSICALDRIVE<n>.
                var deviceId = @"\\.\PHYSICALDRIVE" + diskDriveId;

                foreach (ManagementObject obj in managementObjectSearcher.Get())
                {
                    if (obj["DeviceID"].ToString().Trim().Equals(deviceId, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Non-USB drives are ignored even when the device ID matches.
                        if (obj["InterfaceType"].ToString().Trim().Equals("USB", StringComparison.InvariantCultureIgnoreCase))
                        {
                            var usbId = ParseSerialFromDeviceId(obj["PNPDeviceID"].ToString());
                            if (!string.IsNullOrWhiteSpace(usbId))
                                return usbId.Trim();
                        }
                    }
                }
            }

            return null;
        }

        private static string GetValueInQuotes(string inValue)
        {
            var indx1 = inValue.IndexOf("\"", StringComparison.Ordinal);
            var indx2 = inValue.IndexOf("\"", indx1 + 1, StringComparison.Ordinal);
            // When no quote marks are found, Substring throws; Search catches that.
            return inValue.Substring(indx1 + 1, indx2 - indx1 - 1);
        }

        static string ParseSerialFromDeviceId(string deviceId)
        {
            var splits = deviceId.Split('\\'); 
            // The serial is the last backslash-separated segment of the device ID, cut at the
            // first '&'.
            return splits[splits.Length - 1].Split('&')[0];
        }
    }
}
