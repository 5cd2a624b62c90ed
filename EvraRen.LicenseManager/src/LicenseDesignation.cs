/*
 * Lists the license designations as a byte-backed enum with explicit values 0 to 8. EnumMember
 * gives each serialized name, and Description gives the display text.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.LicenseManager
{
   /// <summary>
   /// DataContract serialization writes each member's EnumMember string rather than its number.
   /// </summary>
   [DataContract]
   [TypeConverter(typeof(DescriptionEnumConverter))]
   public enum LicenseDesignation : byte
   {
      [Description("Trial")]
      [EnumMember(Value = "Trial")]
      Trial = 0,
      /// <summary>
      /// The serialized name "NotForResale" differs from the display text "Not for Resale", so
      /// changing the text does not affect stored data.
      /// </summary>
      [EnumMember(Value = "NotForResale")]
      [Description("Not for Resale")]
      NotForResale = 1,
      [EnumMember(Value = "Commercial")]
      [Description("Commercial")]
      Commercial = 2,
      [EnumMember(Value = "Educational")]
      [Description("Educational")]
      Educational = 3,
      [EnumMember(Value = "TestingOnly")]
      [Description("Testing Only")]
      TestingOnly = 4,
      [EnumMember(Value = "Student")]
      [Description("Student")]
      Student = 5,
      [EnumMember(Value = "Viewer")]
      [Description("Viewer")]
      Viewer = 6,
      [EnumMember(Value = "Eval_for_project")]
      [Description("Evaluation for Project")]
      Eval_for_project = 7,
      [EnumMember(Value = "Complete_for_project")]
      [Description("Complete for Project")]
      Complete_for_project = 8
   }
}
