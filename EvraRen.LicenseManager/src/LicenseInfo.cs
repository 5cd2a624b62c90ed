using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.LicenseManager
{
    /// <summary>
    /// A license issued by the vendor: what it enables (license type, modules, designation), for
    /// which program version, until when, and to which hardware it is bound. It is read from an
    /// encrypted license file (Load) or from the binary data of a Sentinel HASP key
    /// (ImportFromBinaryData); it is never made here.
    /// </summary>
    [DataContract]
    public class LicenseInfo
    {
        /// <summary>
        /// Only tests build a license in memory; the program reads one.
        /// </summary>
        internal LicenseInfo()
        {
        }

        [DataMember]
        public AppLicenseType AppLicenseType { get; set; }

        [DataMember]
        public ModuleLicenseType ModuleLicenseTypes { get; set; }

        [DataMember]
        public LicenseDesignation LicenseDesignation { get; internal set; }

        [DataMember]
        public LicenseBoundHardwareType BoundHWType { get; internal set; }

        /// <summary>
        /// The program version the license is for; only its major and minor numbers count.
        /// </summary>
        [DataMember]
        public Version AppVersion { get; internal set; }

        /// <summary>
        /// DateTime.MaxValue means a permanent license.
        /// </summary>
        [DataMember]
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// The last time the license was opened; a clock earlier than this has been set back.
        /// </summary>
        [DataMember]
        public DateTime LastOpenDateTime { get; set; }

        [DataMember]
        public CustomerInfo CustomerInfo { get; internal set; }

        [DataMember]
        public uint SerialNumber { get; internal set; }

        [DataMember]
        public uint? ProjectId { get; internal set; }

        /// <summary>
        /// The computer a computer-bound license is bound to, as the license request gave it.
        /// </summary>
        [DataMember]
        internal ComputerHardwareInfo HardwareInfo { get; set; }

        /// <summary>
        /// The Sentinel HASP key a HASP-bound license is bound to.
        /// </summary>
        [DataMember]
        internal string HaspId { get; set; }

        /// <summary>
        /// The serial number of the OEM USB key a USB-key-bound license is bound to.
        /// </summary>
        [DataMember]
        internal string UsbKeyId { get; set; }

        /// <summary>
        /// The clock of the HASP key when the license came from one; not stored.
        /// </summary>
        private ITamperproofTimeProvider _tamperproofTimeProvider;

        /// <summary>
        /// Whole days until the license expires, counted up; 0 when it has expired or the time
        /// can't be read, int.MaxValue for a permanent license.
        /// </summary>
        public int RemainingDays
        {
            get
            {
                if (ExpirationDate == DateTime.MaxValue)
                {
                    return int.MaxValue;
                }

                var now = GetCurrentTime();
                if (now == null || now.Value >= ExpirationDate)
                {
                    return 0;
                }

                return (int)Math.Ceiling((ExpirationDate - now.Value).TotalDays);
            }
        }

        /// <summary>
        /// Valid when the license is for this program's major and minor version (the given version,
        /// else the version of the program that runs), the time can be read and has not been set
        /// back before the last opening, and the license has not expired.
        /// </summary>
        public bool IsLicenseValid(Version implicitVersionOrNull)
        {
            var entryAssembly = Assembly.GetEntryAssembly();
            var version = implicitVersionOrNull ?? (entryAssembly != null ? entryAssembly.GetName().Version : null);
            if (version == null || AppVersion == null || AppVersion.Major != version.Major || AppVersion.Minor != version.Minor)
            {
                return false;
            }

            var now = GetCurrentTime();
            if (now == null || now.Value < LastOpenDateTime)
            {
                return false;
            }

            return ExpirationDate == DateTime.MaxValue || now.Value < ExpirationDate;
        }

        /// <summary>
        /// Whether the hardware the license is bound to is the one given. Only the argument of the
        /// license's binding counts (the computer's hardware, the HASP id or the USB key id); when
        /// it is null or differs, the hardware is not valid.
        /// </summary>
        public bool IsHardwareValid(ComputerHardwareInfo hwInfo, string haspId, string usbKeyId)
        {
            switch (BoundHWType)
            {
                case LicenseBoundHardwareType.ComputerHWBound:
                    // All of the hardware must be the same: disks, processors, memory, network
                    // cards, graphics, operating system and board.
                    return HardwareInfo != null && HardwareInfo.Equals(hwInfo);

                case LicenseBoundHardwareType.SentinelHaspBound:
                    return !string.IsNullOrEmpty(HaspId) && string.Equals(HaspId, haspId, StringComparison.Ordinal);

                case LicenseBoundHardwareType.UsbKeyBound:
                    return !string.IsNullOrEmpty(UsbKeyId) && string.Equals(UsbKeyId, usbKeyId, StringComparison.Ordinal);

                default:
                    return false;
            }
        }

        /// <summary>
        /// From then on the license reads the time from this clock instead of the computer's; null
        /// returns to the computer's clock.
        /// </summary>
        internal void SetTamperproofTimeProvider(ITamperproofTimeProvider provider)
        {
            _tamperproofTimeProvider = provider;
        }

        public void UpdateLastOpenDateTime()
        {
            var now = GetCurrentTime();
            if (now != null)
            {
                LastOpenDateTime = now.Value;
            }
        }

        /// <summary>
        /// The time of the tamperproof clock if the license has one (null when it can't be read),
        /// else the computer's time. Universal time, so that a change of time zone or daylight
        /// saving time does not look like a clock set back.
        /// </summary>
        private DateTime? GetCurrentTime()
        {
            return _tamperproofTimeProvider != null ? _tamperproofTimeProvider.GetTamperproofTime() : DateTime.UtcNow;
        }

        #region License file and binary data

        /// <summary>
        /// Writes the license to an encrypted license file.
        /// </summary>
        public void Save(string path)
        {
            using (var crypted = new CryptedBinaryStream(path, true))
            {
                new DataContractSerializer(typeof(LicenseInfo)).WriteObject(crypted.CryptedStream, this);
            }
        }

        /// <summary>
        /// Reads a license file. Throws InvalidDataException, with the reason for the user, when the
        /// file is not a license file; a missing or unreadable file throws as the file system does.
        /// </summary>
        public static LicenseInfo Load(string path)
        {
            try
            {
                using (var crypted = new CryptedBinaryStream(path, false))
                {
                    return ReadLicense(crypted.CryptedStream);
                }
            }
            catch (IOException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new InvalidDataException("The file \"" + Path.GetFileName(path) + "\" is not a valid license file.", ex);
            }
        }

        /// <summary>
        /// Reads the license from the binary data of a Sentinel HASP key: one byte of
        /// BinaryDataFormatType, for SentinelHaspTimePreInit two bytes of days to expire counted from
        /// first use, then the encrypted license. daysToExpire has a value only for
        /// SentinelHaspTimePreInit. Returns null when the data is not a license.
        /// </summary>
        public static LicenseInfo ImportFromBinaryData(byte[] binaryData, out int? daysToExpire)
        {
            daysToExpire = null;
            if (binaryData == null || binaryData.Length < 1)
            {
                return null;
            }

            int offset;
            switch ((BinaryDataFormatType)binaryData[0])
            {
                case BinaryDataFormatType.SentinelHaspV1:
                case BinaryDataFormatType.SentinelHaspTimePostInit:
                    offset = 1;
                    break;

                case BinaryDataFormatType.SentinelHaspTimePreInit:
                    if (binaryData.Length < 3)
                    {
                        return null;
                    }
                    daysToExpire = BitConverter.ToUInt16(binaryData, 1);
                    offset = 3;
                    break;

                default:
                    return null;
            }

            // CryptedBinaryStream reads files, so the encrypted part passes through a temporary one.
            var encryptedFile = Path.GetTempFileName();
            try
            {
                using (var file = new FileStream(encryptedFile, FileMode.Create, FileAccess.Write))
                {
                    file.Write(binaryData, offset, binaryData.Length - offset);
                }

                using (var crypted = new CryptedBinaryStream(encryptedFile, false))
                {
                    return ReadLicense(crypted.CryptedStream);
                }
            }
            catch (Exception)
            {
                daysToExpire = null;
                return null;
            }
            finally
            {
                File.Delete(encryptedFile);
            }
        }

        /// <summary>
        /// The binary data ImportFromBinaryData reads: with days to expire as
        /// SentinelHaspTimePreInit, without (null) as SentinelHaspV1 holding the expiration date.
        /// </summary>
        public byte[] ExportToBinaryData(int? daysToExpire)
        {
            using (var binaryData = new MemoryStream())
            {
                if (daysToExpire.HasValue)
                {
                    binaryData.WriteByte((byte)BinaryDataFormatType.SentinelHaspTimePreInit);
                    binaryData.Write(BitConverter.GetBytes(checked((ushort)daysToExpire.Value)), 0, 2);
                }
                else
                {
                    binaryData.WriteByte((byte)BinaryDataFormatType.SentinelHaspV1);
                }

                // CryptedBinaryStream writes files, so the encrypted part passes through a temporary one.
                var encryptedFile = Path.GetTempFileName();
                try
                {
                    Save(encryptedFile);
                    var encrypted = File.ReadAllBytes(encryptedFile);
                    binaryData.Write(encrypted, 0, encrypted.Length);
                }
                finally
                {
                    File.Delete(encryptedFile);
                }

                return binaryData.ToArray();
            }
        }

        private static LicenseInfo ReadLicense(Stream decrypted)
        {
            var license = (LicenseInfo)new DataContractSerializer(typeof(LicenseInfo)).ReadObject(decrypted);
            if (license == null || license.AppVersion == null)
            {
                throw new InvalidDataException("The license holds no program version.");
            }

            return license;
        }

        #endregion
    }
}
