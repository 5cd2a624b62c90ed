/*
 * Serializable record holding only a MAC address string, shown by ToString as one line; a null
 * address renders as empty because concatenation treats null as empty.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;


namespace EvraRen.Utilities
{
    [DataContract]
    public class NetworkInterfaceInfo : MemberwiseEqualityAndClonableObject
    {
        #region Fields

        [DataMember][ReadOnly(true)]
        public String MacAddr { get; set; }

        #endregion

        public override String ToString()
        {
            return "- MAC address: " + MacAddr;
        }
    }
}
