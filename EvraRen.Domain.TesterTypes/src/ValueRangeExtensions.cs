/*
 * Translates the Automation.BDaq ValueRange enumeration into RangeInfo objects that carry a
 * readable label and numeric limits. Limits are stored in base units, so millivolt ranges are
 * volts divided by 1000, and milliamp ranges are amps held in the fields named Volts. Each call
 * returns a new instance. Unlisted enum values raise ArgumentException.
 */
using Automation.BDaq;
using System;

namespace EvraRen.Domain.Testers
{
    /// <summary>
    /// The ValueRange extension function collection
    /// </summary>
    public static class ValueRangeExtensions
    {
        /// <summary>
        /// Get detailed range information from a ValueRange
        /// </summary>
        /// <param name="valueRange">The ValueRange</param>
        /// <returns>Detailed range information</returns>
        public static RangeInfo GetRangeInfo(this ValueRange valueRange)
        {
            // Each case pairs the display text with its limits. RangeVolts then gives the span,
            // for example 30 for the ±15 V case.
            switch (valueRange)
            {
                // Voltages
                case ValueRange.V_Neg15To15:
                    return new RangeInfo("+/- 15 V", -15.0f, 15.0f);
                case ValueRange.V_Neg10To10:
                    return new RangeInfo("+/- 10 V", -10.0f, 10.0f);
                case ValueRange.V_Neg5To5:
                    return new RangeInfo("+/- 5 V", -5.0f, 5.0f);
                case ValueRange.V_Neg2pt5To2pt5:
                    return new RangeInfo("+/- 2.5 V", -2.5f, 2.5f);
                case ValueRange.V_Neg1pt25To1pt25:
                    return new RangeInfo("+/- 1.25 V", -1.25f, 1.25f);
                case ValueRange.V_Neg1To1:
                    return new RangeInfo("+/- 1 V", -1.0f, 1.0f);
                case ValueRange.V_0To15:
                    // Unipolar ranges start at zero, so for these the span equals the high limit.
                    return new RangeInfo("0~15 V", 0.0f, 15.0f);
                case ValueRange.V_0To10:
                    return new RangeInfo("0~10 V", 0.0f, 10.0f);
                case ValueRange.V_0To5:
                    return new RangeInfo("0~5 V", 0.0f, 5.0f);
                case ValueRange.V_0To2pt5:
                    return new RangeInfo("0~2.5 V", 0.0f, 2.5f);
                case ValueRange.V_0To1pt25:
                    return new RangeInfo("0~1.25 V", 0.0f, 1.25f);
                case ValueRange.V_0To1:
                    return new RangeInfo("0~1 V", 0.0f, 1.0f);

                // Millivolts
                case ValueRange.mV_Neg625To625:
                    // Millivolt labels stay in mV but the limits are in volts. For example, ±625
                    // mV becomes −0.625 to 0.625, a span of 1.25.
                    return new RangeInfo("+/- 625mV", -0.625f, 0.625f);
                case ValueRange.mV_Neg500To500:
                    return new RangeInfo("+/- 500 mV", -0.500f, 0.500f);
                case ValueRange.mV_Neg312pt5To312pt5:
                    return new RangeInfo("+/- 312.5 mV", -0.3125f, 0.3125f);
                case ValueRange.mV_Neg200To200:
                    return new RangeInfo("+/- 200 mV", -0.200f, 0.200f);
                case ValueRange.mV_Neg150To150:
                    return new RangeInfo("+/- 150 mV", -0.150f, 0.150f);
                case ValueRange.mV_Neg100To100:
                    return new RangeInfo("+/- 100 mV", -0.100f, 0.100f);
                case ValueRange.mV_Neg50To50:
                    return new RangeInfo("+/- 50 mV", -0.050f, 0.050f);
                case ValueRange.mV_Neg30To30:
                    return new RangeInfo("+/- 30 mV", -0.030f, 0.030f);
                case ValueRange.mV_Neg20To20:
                    return new RangeInfo("+/- 20 mV", -0.020f, 0.020f);
                case ValueRange.mV_Neg15To15:
                    return new RangeInfo("+/- 15 mV", -0.015f, 0.015f);
                case ValueRange.mV_Neg10To10:
                    return new RangeInfo("+/- 10 mV", -0.010f, 0.010f);
                case ValueRange.mV_Neg5To5:
                    return new RangeInfo("+/- 5 mV", -0.005f, 0.005f);
                case ValueRange.mV_0To625:
                    // For example, 0 ~ 625 mV is stored as 0 to 0.625, a span of 0.625.
                    return new RangeInfo("0 ~ 625 mV", 0.0f, 0.625f);
                case ValueRange.mV_0To500:
                    return new RangeInfo("0 ~ 500 mV", 0.0f, 0.5f);
                case ValueRange.mV_0To150:
                    return new RangeInfo("0 ~ 150 mV", 0.0f, 0.15f);
                case ValueRange.mV_0To100:
                    return new RangeInfo("0 ~ 100 mV", 0.0f, 0.1f);
                case ValueRange.mV_0To50:
                    return new RangeInfo("0 ~ 50 mV", 0.0f, 0.05f);
                case ValueRange.mV_0To20:
                    return new RangeInfo("0 ~ 20 mV", 0.0f, 0.02f);
                case ValueRange.mV_0To15:
                    return new RangeInfo("0 ~ 15 mV", 0.0f, 0.015f);
                case ValueRange.mV_0To10:
                    return new RangeInfo("0 ~ 10 mV", 0.0f, 0.01f);

                // Milliamps
                case ValueRange.mA_Neg20To20:
                    // Current ranges are stored in amps, so ±20 mA becomes −0.02 to 0.02.
                    return new RangeInfo("+/- 20mA", -0.020f, 0.020f);
                case ValueRange.mA_0To20:
                    return new RangeInfo("0 ~ 20 mA", 0.0f, 0.020f);
                case ValueRange.mA_4To20:
                    // This is the only range here with a non-zero positive low limit. It is stored
                    // as 0.004 to 0.020, which gives a RangeVolts span of 0.016.
                    return new RangeInfo("4 ~ 20 mA", 0.004f, 0.020f);
                case ValueRange.mA_0To24:
                    return new RangeInfo("0 ~ 24 mA", 0.0f, 0.024f);

                // These voltage ranges are matched as well, even though they sit outside the
                // grouped voltage cases above.
                case ValueRange.V_Neg2To2:
                    return new RangeInfo("+/- 2 V", -2.0f, 2.0f);

                case ValueRange.V_Neg4To4:
                    return new RangeInfo("+/- 4 V", -4.0f, 4.0f);

                case ValueRange.V_Neg20To20:
                    return new RangeInfo("+/- 20 V", -20.0f, 20.0f);

                // The message names the rejected enum value. Callers that present ranges should
                // only pass values listed here.
                default:
                    throw new ArgumentException(string.Format("{0} is not supported value range!", valueRange));
            }
        }
    }
}
