/*
 * Declares small shared data types: a serializable name and optional value pair, flags for
 * measured quantities, the resource selector passed by the localized descriptions in the graph
 * enums, scene group layouts and key codes.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;


namespace EvraRen.Domain.DataTypes
{
    [DataContract]
    public struct ValueNamePair
    {
        /// <summary>
        /// A default ValueNamePair has Name and Value both null, and Value can also be null on its
        /// own while Name is set.
        /// </summary>
        [DataMember]
        public string Name;

        [DataMember]
        public double? Value;
    }
    
    /// <summary>
    /// Has no access modifier, so this enum is internal to its assembly.
    /// </summary>
    enum MeasuredDataSourceType
    {
        Camera,
        TestRig,
        SyncBox
    }

    [TypeConverter(typeof(DescriptionEnumConverter))]
    [Flags]
    [DataContract]
    public enum MeasuredQuantityType
    {
        /// <summary>
        /// Each quantity takes its own bit, 1 &lt;&lt; 0 up to 1 &lt;&lt; 12, so a set of
        /// quantities fits in one value.
        /// </summary>
        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "frameRelativeTimeSeconds")]
        FrameRelativeTimeSeconds = 1 << 0,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "testRigLoadN")]
        TestRigLoadN = 1 << 1,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "testRigPositionMm")]
        TestRigPositionMm = 1 << 2,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "testRigExtensionMm")]
        TestRigExtensionMm = 1 << 3,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "testRigExtensionPercentage")]
        TestRigExtensionPercentage = 1 << 4,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "testRigStressMPa")]
        TestRigStressMPa = 1 << 5,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "testRigSensor3")]
        TestRigSensor3 = 1 << 6,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "testRigSensor4")]
        TestRigSensor4 = 1 << 7,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "testRigSensor5")]
        TestRigSensor5 = 1 << 8,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "testRigSensor6")]
        TestRigSensor6 = 1 << 9,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "testRigSensor7")]
        TestRigSensor7 = 1 << 10,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "synchronizedTimestampSeconds")]
        SynchronizedTimestampSeconds = 1 << 11,

        [EnumMember]
        [LocalizedDescription(ResourceType.DataTypes, "excitationFrequencyHz")]
        ExcitationFrequencyHz = 1 << 12,
    }

    /// <summary>
    /// DataTypes is 0 and Settings is implicitly 1; the LocalizedDescription attributes in the
    /// graph enums pass DataTypes.
    /// </summary>
    public enum ResourceType
    {
        DataTypes = 0,
        Settings,
    }

    public enum SceneGroupConfigType
    {
        /// <summary>
        /// Null is 0, so it is the value of an unset field of this type.
        /// </summary>
        Null,
        Mono,
        Stereo,
        StitchedMono
    }


    public enum PresenterKeyCode
    {
        /// <summary>
        /// Values are explicit and not contiguous, so casting an int that matches none of them
        /// still compiles and gives an unnamed value.
        /// </summary>
        Back = 8,

        Tab = 9,

        
        Enter = 13,

        Pause = 19,

        Escape = 27,

        Space = 32,

        PageUp = 33,

        PageDown = 34,

        End = 35,

        Home = 36,


        /// <summary>
        /// Left, Up, Right and Down run from 37 to 40 in that order.
        /// </summary>
        Left = 37,

        Up = 38,

        Right = 39,

        Down = 40,


        PrintScreen = 44,

        Insert = 45,

        Delete = 46,

        /// <summary>
        /// F1 to F24 run contiguously from 112 to 135, so key Fn has the value 111 + n, e.g. F5 =
        /// 116.
        /// </summary>
        F1 = 112,

        F2 = 113,

        F3 = 114,

        F4 = 115,

        F5 = 116,

        F6 = 117,

        F7 = 118,

        F8 = 119,

        F9 = 120,

        F10 = 121,

        F11 = 122,

        F12 = 123,

        F13 = 124,

        F14 = 125,

        F15 = 126,

        F16 = 127,

        F17 = 128,

        F18 = 129,

        F19 = 130,

        F20 = 131,

        F21 = 132,

        F22 = 133,

        F23 = 134,

        F24 = 135,
    }

}
