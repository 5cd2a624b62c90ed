/*
 * Module licenses are flags, each a distinct power of two, so several combine in one value; for
 * example, Plus | FullField is 3.
 */
using EvraRen.Utilities;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace EvraRen.LicenseManager
{
   [DataContract]
   [TypeConverter(typeof(DescriptionEnumConverter))]
   [System.Flags]
   public enum ModuleLicenseType
   {
      /// <summary>
      /// Zero is the empty combination, and Browsable(false) hides it from property grids.
      /// </summary>
      [EnumMember(Value = "None")]
      [Browsable(false)]
      [Description("No Additional Module")]
      None = 0,

      [EnumMember(Value = "Plus")]
      [Description("Plus")]
      Plus = 1,

      [EnumMember(Value = "FullField")]
      [Description("FullField")]
      FullField = 2,

      /// <summary>
      /// The serialized name "ThreeDProbe" is independent of the member name ThreeDVideo.
      /// </summary>
      [EnumMember(Value = "ThreeDProbe")]
      [Description("3D Video")]
      ThreeDVideo = 4,

      [EnumMember(Value = "Vibrography")]
      [Description("Vibrography")]
      Vibrography = 8,

      /// <summary>
      /// Hex continues the doubling: 0x10 is 16, 0x20 is 32 and 0x40 is 64.
      /// </summary>
      [EnumMember(Value = "TestRig")]
      [Description("Test Rig")]
      TestRig = 0x00000010,

      [EnumMember(Value = "Fatigue")]
      [Description("Fatigue")]
      Fatigue = 0x00000020,

      [EnumMember(Value = "Enter")]
      [Description("Enter")]
      Enter = 0x00000040,
   }
}
