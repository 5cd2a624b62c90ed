/*
 * Serializable record of an operating system's caption, version and architecture. ToString lists
 * them as caption, architecture, then version, which is not the declaration order, and shows null
 * values as empty text.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;


namespace EvraRen.Utilities
{
    [DataContract]
    public class OperatingSystemInfo : MemberwiseEqualityAndClonableObject
    {
        #region Fields

        [DataMember][ReadOnly(true)]
        public String Caption { get; set; }
        [DataMember][ReadOnly(true)]
        public String Version { get; set; }
        [DataMember][ReadOnly(true)]
        public String Architecture { get; set; }

        #endregion

        public override String ToString()
        {
            return "- Caption: " + Caption + "; Architecture: " + Architecture + "; Version: " + Version;
        }
    }
}
