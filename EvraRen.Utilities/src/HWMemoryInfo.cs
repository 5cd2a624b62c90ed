/*
 * Serializable record of a memory module's serial number and capacity, shown by ToString as "-
 * Serial Number: S; Capacity: 8192MB"; the MB suffix is only appended text, not a conversion.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;


namespace EvraRen.Utilities
{
    [DataContract]
    public class HWMemoryInfo : MemberwiseEqualityAndClonableObject
    {
        #region Fields

        [DataMember][ReadOnly(true)]
        public long Capacity { get; set; }
        [DataMember][ReadOnly(true)]
        public String SerialNumber { get; set; }

        #endregion

        public override String ToString()
        {
            return String.Format("- Serial Number: {0}; Capacity: {1}MB", SerialNumber, Capacity);
        }
    }
}
