using System;

namespace SpinnakerNET.GUI
{
    static class UtilityClass
    {
        /// <summary>
        /// This function converts a long value
        /// into a string IP
        /// </summary>
        /// <param name="longIP">Long value to be converted</param>
        /// <returns>string of IP</returns>
        public static string LongToIP(Int64 longIP)
        {
            string ip = string.Empty;
            for (int i = 0; i < 4; i++)
            {
                // Octets are extracted from most significant to least. For example, 3232235777
                // becomes 192, 168, 1, 1. Values of 2^32 or more give a first part above 255.
                int num = (int)(longIP / Math.Pow(256, (3 - i)));
                longIP = longIP - (Int64)(num * Math.Pow(256, (3 - i)));
                if (i == 0)
                    ip = num.ToString();
                else
                    ip = ip + "." + num.ToString();
            }

            return ip;
        }

        /// <summary>
        /// This function goes through a string IP and converts it
        /// into long format
        /// </summary>
        /// <param name="ip">IP Address to be converted</param>
        /// <returns>long value of IP</returns>
        public static Int64 IP2Long(string ip)
        {
            string[] ipBytes;
            double num = 0;
            if (!string.IsNullOrEmpty(ip))
            {
                ipBytes = ip.Split(new char[] { '.' });
                for (int i = ipBytes.Length - 1; i >= 0; i--)
                {
                    num += ((int.Parse(ipBytes[i]) % 256) * Math.Pow(256, (3 - i)));
                }
            }

            return (Int64)num;
        }


        /// <summary>
        /// Convert long MAC address to device mac address string
        /// </summary>
        public static string LongToMacAddressString(Int64 MacHex, bool IsMacAddressLittleEndian = false)
        {
            // Example: 0x0011223344AA on a little-endian machine with the flag false is reversed
            // to "00::00::00::11::22::33::44::AA". Trimming then gives "00::11::22::33::44::AA".
            // Bytes are joined with "::", not ":".
            var bytes = BitConverter.GetBytes(MacHex);
            string ret;
            // keep the byte order when both endiannesses match
            bool bAsIs = (IsMacAddressLittleEndian == BitConverter.IsLittleEndian);
            if (bAsIs)
            {
                ret = BitConverter.ToString(bytes).Replace("-", "::");
                // In this order the two unused high bytes come last. "::00::00" is 8 characters.
                if (ret.EndsWith("::00::00")) // ::0000 at the end; strip it
                {
                    ret = ret.Substring(0, ret.Length - 8);
                }
            }
            else
            {
                Array.Reverse(bytes);
                ret = BitConverter.ToString(bytes).Replace("-", "::");
                if (ret.StartsWith("00::00::")) // trim leading zeros
                {
                    ret = ret.Substring(8);
                }
            }
            return ret;
        }

        // remove : character from a mac address string
        public static string MacAddressToLongString(string macaddress)
        {
            // Removes every colon, so "AA::BB" becomes "AABB".
            var retStr = macaddress.Replace(":", "");
            return retStr;
        }

        public static string IntegerToBinaryString(Int64 input)
        {
            return Convert.ToString(input, 2);
        }

        public static string BinaryToIntegerString(string input)
        {
            // Parses at most 32 binary digits. A 32-digit string starting with 1 gives a negative
            // number, for example 32 ones gives -1.
            return Convert.ToInt32(input, 2).ToString();
        }

        public static string LongToIPV4String(Int64 longIP)
        {
            string ip = string.Empty;
            for (int i = 0; i < 4; i++)
            {
                int num = (int)(longIP / Math.Pow(256, (3 - i)));
                longIP = longIP - (Int64)(num * Math.Pow(256, (3 - i)));
                if (i == 0)
                    ip = num.ToString();
                else
                    ip = ip + "." + num.ToString();
            }

            return ip;
        }

        public static string IPV4ToLongString(string ip)
        {
            string[] ipBytes;
            double num = 0;
            if (!string.IsNullOrEmpty(ip))
            {
                ipBytes = ip.Split(new char[] { '.' });
                for (int i = ipBytes.Length - 1; i >= 0; i--)
                {
                    num += ((int.Parse(ipBytes[i]) % 256) * Math.Pow(256, (3 - i)));
                }
            }

            // Same weighting as IP2Long, returned as decimal text.
            Int64 result = Convert.ToInt64(num);
            return result.ToString();
        }
    }
}
