/*
 * Serializable record of a graphics adapter's name and capacity. ToString renders one line such as
 * "- Name: X; Capacity: 4096MB", where the MB is appended text, not a conversion.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;


namespace EvraRen.Utilities
{
    [DataContract]
    public class GPUInfo : MemberwiseEqualityAndClonableObject
    {
        #region Fields

        [DataMember][ReadOnly(true)]
        public long Capacity { get; set; }
        [DataMember][ReadOnly(true)]
        public String Name { get; set; }

        #endregion

        public override String ToString()
        {
            return String.Format("- Name: {0}; Capacity: {1}MB", Name, Capacity);
        }
    }
}
