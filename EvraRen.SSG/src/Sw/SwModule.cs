/*
 * Flags enum of software modules in which each member is a single bit, grouped at bits 0–2, 10–12
 * and 20–23, so modules combine with |: Mevix | MevixPp is 3, MercuryL | MercuryT is 3072, and
 * None (0) means nothing is selected.
 */
using System;
using System.ComponentModel;
using JetBrains.Annotations;
using EvraRen.Utilities;

namespace EvraRen.SSG.Sw
{
    [TypeConverter(typeof(DescriptionEnumConverter))]
    [Description("SW Module")]
    [Flags]
    public enum SwModule
    {
        [Description("No Selected")]
        None = 0,
        [Description("Mevix")]
        Mevix = 1 << 0,
        [Description("PP")]
        MevixPp = 1 << 1,
        [Description("FF")]
        MevixFf = 1 << 2,
        [Description("Mercury L")]
        MercuryL = 1 << 10,
        [Description("Mercury T")]
        MercuryT = 1 << 11,
        [Description("Mercury LT")]
        MercuryLt = 1 << 12,
        [Description("EvraRen")]
        EvraRen = 1 << 20,
        [Description("Enter")]
        MercuryEnter = 1 << 21,
        [Description("Plus")]
        MercuryPlus = 1 << 22,
        [Description("FullField")]
        MercuryFullField = 1 << 23
    }
}
