/*
 * Lists two linear regression modes, serialized through DataContract and EnumMember and shown in
 * the UI through DescriptionEnumConverter with localized description keys.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Services
{
    [TypeConverter(typeof(DescriptionEnumConverter))]
    [DataContract]
    public enum LinearRegerssionComputationalMode
    {
        [LocalizedDescription("dataRangeLinRegresMode")]
        [EnumMember]
        DataRange,

        [LocalizedDescription("automaticLinRegresMode")]
        [EnumMember]
        AutomaticWithStartOffset,
    }
}
