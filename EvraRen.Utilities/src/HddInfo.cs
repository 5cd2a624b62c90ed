/*
 * Serializable record of a disk's name and serial number. Both are data members marked ReadOnly
 * for property editors but still publicly settable, and ToString joins them into one line.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;


namespace EvraRen.Utilities
{
    [DataContract]
    public class HddInfo : MemberwiseEqualityAndClonableObject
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
