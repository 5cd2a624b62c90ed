/*
 * Collects a snapshot of the machine's hardware through WMI queries and the .NET network and
 * environment APIs, and makes it comparable and serializable as a data contract. The constructor
 * runs every query once, in a fixed order, and keeps the results in private lists that callers see
 * only as read-only views. Deserialization does not run the constructor, so OnValuesDeserialized
 * fills any absent member with an empty value. Each WMI query catches and logs its own failure and
 * returns whatever it had gathered, so one failing query leaves the others intact. Equals and
 * GetHashCode cover every collected item, while GetHwHashCode depends only on the motherboard and
 * the processors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.Serialization;
using log4net;

namespace EvraRen.Utilities
{
    [DataContract]
    public class ComputerHardwareInfo
    {
        /// <summary>
        /// Logger named after this class; its only use here is to record WMI query failures at Info
        /// level.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The private lists themselves are the data members, so serialization bypasses the
        /// read-only properties; each Name fixes the serialized key regardless of the field's own
        /// name.
        /// </summary>
        [DataMember(Name = "GPUInfoList")] private List<GPUInfo> _gpuInfoList;

        [DataMember(Name = "HddInfoList")] private List<HddInfo> _hddInfoList;

        [DataMember(Name = "MemoryInfoList")] private List<HWMemoryInfo> _memoryInfoList;

        [DataMember(Name = "NetworkInterfaces")] private List<NetworkInterfaceInfo> _networkInterfaces;

        [DataMember(Name = "ProcessorInfoList")] private List<ProcessorInfo> _processorInfoList;

        /// <summary>
        /// Every construction queries the hardware again. The network lookup has no exception
        /// handling of its own, so a failure there leaves the constructor with an exception instead
        /// of a partial snapshot.
        /// </summary>
        public ComputerHardwareInfo()
        {
            _hddInfoList = GetHardDisksInfo();
            _processorInfoList = GetProcessorInfo();
            _memoryInfoList = GetMemoryInfo();
            _networkInterfaces = GetNetworkInterfaces();
            _gpuInfoList = GetGPUInfoList();
            OperatingSystemInfo = GetOperatingSystemInfo();
            MotherboardInfo = GetBoardInfo();
        }

        /// <summary>
        /// Each access wraps the live list in a new ReadOnlyCollection, so callers cannot add or
        /// remove items but do see later changes to the list.
        /// </summary>
        public ReadOnlyCollection<HddInfo> HddInfoList
        {
            get { return _hddInfoList.AsReadOnly(); }
        }

        public ReadOnlyCollection<ProcessorInfo> ProcessorInfoList
        {
            get { return _processorInfoList.AsReadOnly(); }
        }

        public ReadOnlyCollection<HWMemoryInfo> MemoryInfoList
        {
            get { return _memoryInfoList.AsReadOnly(); }
        }

        public ReadOnlyCollection<NetworkInterfaceInfo> NetworkInterfaces
        {
            get { return _networkInterfaces.AsReadOnly(); }
        }

        public ReadOnlyCollection<GPUInfo> GPUInfoList
        {
            get { return _gpuInfoList.AsReadOnly(); }
        }

        /// <summary>
        /// ExpandableObjectConverter lets a property grid expand the nested object's properties;
        /// the private setter is still reachable by the data-contract deserializer.
        /// </summary>
        [DataMember]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public MotherboardInfo MotherboardInfo { get; private set; }

        [DataMember]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public OperatingSystemInfo OperatingSystemInfo { get; private set; }

        /// <summary>
        /// Runs after data-contract deserialization, which does not call the constructor, so
        /// members missing from the serialized data would otherwise stay null and break the
        /// properties, Equals and GetHashCode.
        /// </summary>
        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            if (_hddInfoList == null)
                _hddInfoList = new List<HddInfo>();

            if (_processorInfoList == null)
                _processorInfoList = new List<ProcessorInfo>();

            if (_memoryInfoList == null)
                _memoryInfoList = new List<HWMemoryInfo>();

            if (_networkInterfaces == null)
                _networkInterfaces = new List<NetworkInterfaceInfo>();

            if (_gpuInfoList == null)
                _gpuInfoList = new List<GPUInfo>();

            if (OperatingSystemInfo == null)
                OperatingSystemInfo = new OperatingSystemInfo();

            if (MotherboardInfo == null)
                MotherboardInfo = new MotherboardInfo();
        }

        /// <summary>
        /// A serial number containing at least one digit is treated as usable, and the motherboard
        /// hash alone is returned. Otherwise, for example when the query stored "Unknown", the
        /// processors are mixed in: a motherboard hash of 10 and a processor-list hash of 22 give
        /// 3*10 + 5*22 = 140. Disks, memory, network, GPU and OS never affect this value.
        /// </summary>
        public int GetHwHashCode()
        {
            var isLegalSerialNumber = MotherboardInfo.SerialNumber.Any(char.IsDigit);
            return isLegalSerialNumber ? MotherboardInfo.GetHashCode() : 3*MotherboardInfo.GetHashCode() + 5*GetListHashCode(_processorInfoList);
            //대부분의 경우 Motherboard 아이템만 사용.
        }

        public override bool Equals(object obj)
        {
            var other = obj as ComputerHardwareInfo;

            if (other == null)
                return false;

            // SequenceEqual is order-sensitive, so two snapshots with the same devices listed in a
            // different order compare unequal; element equality comes from each info type's own
            // Equals.
            return HddInfoList.SequenceEqual(other.HddInfoList) &&
                   ProcessorInfoList.SequenceEqual(other.ProcessorInfoList) &&
                   MemoryInfoList.SequenceEqual(other.MemoryInfoList) &&
                   NetworkInterfaces.SequenceEqual(other.NetworkInterfaces) &&
                   GPUInfoList.SequenceEqual(other.GPUInfoList) &&
                   OperatingSystemInfo.Equals(other.OperatingSystemInfo) &&
                   MotherboardInfo.Equals(other.MotherboardInfo);
        }

        public override int GetHashCode()
        {
            // Sums the hashes of the same members that Equals compares, so equal snapshots built
            // from the same element types yield the same value.
            return GetListHashCode(HddInfoList) + GetListHashCode(ProcessorInfoList) + GetListHashCode(MemoryInfoList) +
                   GetListHashCode(NetworkInterfaces) + GetListHashCode(GPUInfoList) +
                   OperatingSystemInfo.GetHashCode() + MotherboardInfo.GetHashCode();
        }

        private int GetListHashCode<T>(IReadOnlyCollection<T> values) where T : class
        {
            // The seed of 3 is what an empty collection returns. Each element multiplies the
            // running value by 5 before being added, so order matters: element hashes 7 then 11
            // give (3*5+7)*5+11 = 121.
            var hashCode = 3;

            foreach (T value in values)
            {
                hashCode = hashCode*5 + value.GetHashCode();
            }

            return hashCode;
        }

        /// <summary>
        /// Formats each byte as two uppercase hex digits joined by dashes. For example, bytes 0x00,
        /// 0x1A, 0x2B become "00-1A-2B", and an empty address gives "".
        /// </summary>
        public static string ConvertPhysicalAddressToString(PhysicalAddress address)
        {
            var macAddress = "";
            var addressBytes = address.GetAddressBytes();
            for (var i = 0; i < addressBytes.Length; i++)
            {
                macAddress += addressBytes[i].ToString("X2");
                if (i != addressBytes.Length - 1)
                    macAddress += "-";
            }
            return macAddress;
        }

        private List<HddInfo> GetHardDisksInfo()
        {
            List<HddInfo> hardDisks = new List<HddInfo>();

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_DiskDrive"))
                {
                    foreach (ManagementObject wmi_HD in searcher.Get())
                    {
                        var name = wmi_HD.GetPropertyValue("Model");
                        var serialNumber = wmi_HD.GetPropertyValue("SerialNumber");
                        var interfaceType = wmi_HD.GetPropertyValue("InterfaceType");

                        // Drives with a missing InterfaceType or with type USB, in any letter
                        // case, are skipped. Only fixed, non-USB disks therefore enter the
                        // snapshot and its hashes.
                        if (interfaceType != null && !interfaceType.ToString().Equals("USB", StringComparison.InvariantCultureIgnoreCase))
                        {
                            HddInfo hardDisk = new HddInfo
                            {
                                Name = name != null ? name.ToString().RemoveInvalidXmlChars() : "Unknown",
                                SerialNumber = serialNumber != null ? serialNumber.ToString().RemoveInvalidXmlChars() : "Unknown"
                            };
                            hardDisks.Add(hardDisk);
                        }
                        // Each WMI object is disposed as the loop goes, releasing its resources
                        // early; the searcher is released by the using block.
                        wmi_HD.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is logged. Disks added before the failure stay in the returned
                // list.
                _log.Info("An error occurred while querying for WMI data: " + e.Message);
            }

            return hardDisks;
        }

        private List<ProcessorInfo> GetProcessorInfo()
        {
            var processorList = new List<ProcessorInfo>();

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_Processor"))
                {
                    foreach (ManagementObject wmi_HD in searcher.Get())
                    {
                        var name = wmi_HD.GetPropertyValue("Name");
                        var processId = wmi_HD.GetPropertyValue("ProcessorId");
                        // A missing Name or ProcessorId becomes "Unknown", and text values pass
                        // through RemoveInvalidXmlChars so they can be written into the data
                        // contract.
                        ProcessorInfo processor = new ProcessorInfo
                        {
                            Name = name != null ? name.ToString().RemoveInvalidXmlChars() : "Unknown",
                            Id = processId != null ? processId.ToString().RemoveInvalidXmlChars() : "Unknown"
                        };
                        processorList.Add(processor);
                        wmi_HD.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                _log.Info("An error occurred while querying for WMI data: " + e.Message);
            }

            return processorList;
        }

        private MotherboardInfo GetBoardInfo()
        {
            // If the query returns no rows or fails, this instance is returned with the values its
            // constructor gave it.
            var motherboard = new MotherboardInfo();
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_BaseBoard"))
                {
                    foreach (ManagementObject wmi_HD in searcher.Get())
                    {
                        var serialNumber = wmi_HD.GetPropertyValue("SerialNumber");
                        var product = wmi_HD.GetPropertyValue("Product");
                        motherboard.SerialNumber = serialNumber != null ? serialNumber.ToString().RemoveInvalidXmlChars() : "Unknown";
                        motherboard.Name = product != null ? product.ToString().RemoveInvalidXmlChars() : "Unknown";
                        wmi_HD.Dispose();
                        // Only the first baseboard row is read; any further rows are ignored.
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                _log.Info("An error occurred while querying for WMI data: " + e.Message);
            }

            return motherboard;
        }

        private List<HWMemoryInfo> GetMemoryInfo()
        {
            List<HWMemoryInfo> memoryList = new List<HWMemoryInfo>();
            
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_PhysicalMemory"))
                {
                    foreach (ManagementObject wmi_HD in searcher.Get())
                    {
                        var serialNumber = wmi_HD.GetPropertyValue("SerialNumber");
                        var capacity = wmi_HD.GetPropertyValue("Capacity");
                        // A missing Capacity is stored as 0; otherwise its text form is converted
                        // through ConvertTo<long>.
                        HWMemoryInfo memory = new HWMemoryInfo
                        {
                            SerialNumber = serialNumber != null ? serialNumber.ToString().RemoveInvalidXmlChars() : "Unknown",
                            Capacity = capacity != null ? capacity.ToString().ConvertTo<long>() : 0
                        };
                        memoryList.Add(memory);
                        wmi_HD.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                _log.Info("An error occurred while querying for WMI data: " + e.Message);
            }

            return memoryList;
        }

        private List<NetworkInterfaceInfo> GetNetworkInterfaces()
        {
            var networkInterfaces = new List<NetworkInterfaceInfo>();

            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Only interfaces reported as Ethernet are kept, and only their MAC address is
                // recorded.
                if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    NetworkInterfaceInfo netInterface = new NetworkInterfaceInfo
                    {
                        MacAddr = ConvertPhysicalAddressToString(networkInterface.GetPhysicalAddress())
                    };

                    networkInterfaces.Add(netInterface);
                }
            }
            return networkInterfaces;
        }

        private List<GPUInfo> GetGPUInfoList()
        {
            var gpuInfos = new List<GPUInfo>();

            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_VideoController"))
                {
                    foreach (ManagementObject wmi_HD in searcher.Get())
                    {
                        var name = wmi_HD.GetPropertyValue("Name");
                        var capacity = wmi_HD.GetPropertyValue("AdapterRAM");
                        // Capacity is taken from AdapterRAM, defaulting to 0 when the property is
                        // missing.
                        GPUInfo gpu = new GPUInfo
                        {
                            Name = name != null ? name.ToString().RemoveInvalidXmlChars() : "Unknown",
                            Capacity = capacity != null ? capacity.ToString().ConvertTo<long>() : 0,
                        };
                        gpuInfos.Add(gpu);
                        wmi_HD.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                _log.Info("An error occurred while querying for WMI data: " + e.Message);
            }

            return gpuInfos;
        }

        private OperatingSystemInfo GetOperatingSystemInfo()
        {
            var operatingSystem = new OperatingSystemInfo();
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2",
                    "SELECT * FROM Win32_OperatingSystem"))
                {
                    // Only the Caption of the first result is used. With no results FirstOrDefault
                    // yields null, which becomes "Unknown".
                    var caption = searcher.Get().OfType<ManagementObject>().Select(item => item.GetPropertyValue("Caption")).FirstOrDefault();
                    operatingSystem.Caption = caption != null ? caption.ToString().RemoveInvalidXmlChars() : "Unknown";
                }
            }
            catch (Exception e)
            {
                _log.Info("An error occurred while querying for WMI data: " + e.Message);
            }
            // Outside the try block, so Version and Architecture are filled from Environment even
            // when the WMI query failed; Is64BitOperatingSystem reflects the operating system, not
            // the current process.
            operatingSystem.Version = Environment.OSVersion.Version.ToString();
            operatingSystem.Architecture = Environment.Is64BitOperatingSystem ? "x64" : "x86";

            return operatingSystem;
        }
    }
}
