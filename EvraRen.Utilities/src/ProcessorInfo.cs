/*
 * Serializable record of a processor's name and identifier; ToString puts the identifier first, as
 * "- Id: X; Name: Y", and shows a null value as empty text.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;


namespace EvraRen.Utilities
{
    [DataContract]
    public class ProcessorInfo : MemberwiseEqualityAndClonableObject
    {
        #region Fields

        [DataMember][ReadOnly(true)]
        public String Name { get; set; }
        [DataMember][ReadOnly(true)]
        public String Id { get; set; }

        #endregion

        public override String ToString()
        {
            return "- Id: " + Id + "; Name: " + Name;
        }
    }
}
