/*
 * Serializable record of a motherboard's name and serial number, joined by ToString into "- Name:
 * N; Serial Number: S"; string concatenation shows null values as empty text.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;


namespace EvraRen.Utilities
{
    [DataContract]
    public class MotherboardInfo : MemberwiseEqualityAndClonableObject
    {
        #region Fields

        [DataMember][ReadOnly(true)]
        public String Name { get; set; }
        [DataMember][ReadOnly(true)]
        public String SerialNumber { get; set; }

        #endregion

        public override String ToString()
        {
            return "- Name: " + Name + "; Serial Number: " + SerialNumber;
        }
    }
}
