/*
 * Turns the info text returned by the relay into a device name and input and output counts;
 * instances are created only through Create.
 */
using System;
using System.Text.RegularExpressions;
using EvraRen.Utilities;

namespace EvraRen.Domain.HwDevices.UsbRelay
{
    public class UsbRelayDeviceInfo
    {
        /// <summary>
        /// Example: "AB CD 2/4;" gives name "AB CD", inCount "2" and outCount "4"; the name allows
        /// at most two word runs.
        /// </summary>
        private const string RegexPattern = @"(?<name>\w*\s*\w*)\s(?<inCount>[^/]*)/(?<outCount>[^;]*)";

        private UsbRelayDeviceInfo()
        {
        }

        public int NumberOfOutputs { get; private set; }
        public int NumberOfInputs { get; private set; }
        public string DeviceName { get; private set; }

        internal static UsbRelayDeviceInfo Create(string deviceInfo)
        {
            var match = Regex.Match(deviceInfo, RegexPattern);

            if (match.Success)
            {
                var result = new UsbRelayDeviceInfo()
                {
                    DeviceName = match.Groups["name"].Value,
                    NumberOfInputs = StringConversions.ConvertTo<int>(match.Groups["inCount"].Value),
                    NumberOfOutputs = StringConversions.ConvertTo<int>(match.Groups["outCount"].Value)
                };

                return result;
            }

            // OpenDevice wraps this exception as an InvalidOperationException.
            throw new ArgumentException("Device info string has wrong format.");
        }
    }
}
