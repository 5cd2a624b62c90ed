/*
 * Declares the flags enum of application license types, whose Description texts are shown through
 * DescriptionEnumConverter.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using EvraRen.LicenseManager.Utils;
using EvraRen.Utilities;

namespace EvraRen.LicenseManager
{
	/// <summary>
	/// Flags values overlap: Full is Enter | RT (0x03), and FensafenPostProcess is Fensafen | Enter
	/// (0x09). EnumMember values are the names DataContract serialization writes, so changing one
	/// stops old data from being read.
	/// </summary>
	[DataContract]
    [TypeConverter(typeof(DescriptionEnumConverter))]
	[Flags]
	public enum AppLicenseType
	{
        /// <summary>
        /// Browsable(false) hides None from property grids and other component browsers.
        /// </summary>
        [Browsable(false)]
        None = 0,

        [EnumMember(Value = "Enter")]
        [Description("Enter")]
        Enter = 0x01,

        [EnumMember(Value = "RT")]
        [Description("RT")]
        RT = 0x02,

        /// <summary>
        /// Enter | RT yields 0x03, which formats as "Full" because it matches a named member, so
        /// AllowLicModuleCombination can look it up.
        /// </summary>
        [EnumMember(Value = "Full")]
        [Description("Enter + RT")]
        Full = 0x03,

        /// <summary>
        /// AllowLicModuleCombination returns false only for members carrying this attribute with
        /// false; members without it fall back to true.
        /// </summary>
        [EnumMember(Value = "Viewer")]
        [Description("Viewer")]
        [AllowModuleCombination(false)]
        Viewer = 0x04,

        [EnumMember(Value = "Fensafen")]
        [Description("FENSAFEN")]
        Fensafen = 0x08,

        /// <summary>
        /// FensafenPostProcess contains the Enter bit, so HasFlag(AppLicenseType.Enter) is true for
        /// it.
        /// </summary>
        [EnumMember(Value = "FensafenPostProcess")]
        [Description("FENSAFEN Post - Process")]
        FensafenPostProcess = 0x09,

        /// <summary>
        /// The hidden members from here on each use a single bit, 0x10 through 0x100.
        /// </summary>
        [EnumMember(Value = "MercuryL")]
        [Description("EvraRen L")]
        [Browsable(false)]
        MercuryL = 0x10,

        [EnumMember(Value = "MercuryLt")]
        [Description("EvraRen LT")]
        [Browsable(false)]
        MercuryLt = 0x20,

        [EnumMember(Value = "MercuryT")]
        [Description("EvraRen T")]
        [Browsable(false)]
        MercuryT = 0x40,

        [EnumMember(Value = "MercuryLChain")]
        [Description("EvraRen L+Chain")]
        [Browsable(false)]
        MercuryLChain = 0x80,

        [EnumMember(Value = "MercuryLStitching")]
        [Description("EvraRen L+Stitching")]
        [Browsable(false)]
        MercuryLStitching = 0x100,

	}
}
