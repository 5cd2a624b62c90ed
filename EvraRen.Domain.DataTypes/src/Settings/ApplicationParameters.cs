/*
 * Holds general application settings: the UI language and its culture, whether a password is asked
 * for and its stored hash, two time thresholds for low free disk space, and the UI refresh rates.
 * The two thresholds are stored as tick counts in hidden long properties, and the TimeSpan views
 * are marked XmlIgnore, so XML serialization keeps only the ticks. The refresh setters reject
 * out-of-range values by throwing ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Settings
{
    public class ApplicationParameters : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Shared by every instance; English maps to the culture with an empty name, which is the
        /// invariant culture.
        /// </summary>
        private static readonly Dictionary<SupportedLanguage, CultureInfo> _languageToCultureInfoMap = new Dictionary<SupportedLanguage, CultureInfo>
        {
            {SupportedLanguage.English, new CultureInfo("") },
            {SupportedLanguage.Czech, new CultureInfo("cs-CZ") },
            {SupportedLanguage.Russian, new CultureInfo("ru") },
            {SupportedLanguage.Polish, new CultureInfo("pl") },
            {SupportedLanguage.German, new CultureInfo("de") },
            {SupportedLanguage.Chinese, new CultureInfo("zh") }
        };

        public ApplicationParameters()
        {
            Language = SupportedLanguage.English;
            // The stored hash is never null on a new instance; it starts as the hash
            // PasswordHash.CreateHash returns for an empty string.
            HashedPassword = PasswordHash.CreateHash(string.Empty);
            // Assigned through the TimeSpan setters, so the values are written into the tick
            // properties: 2 minutes for the warning and 10 seconds for the fail threshold.
            FreeDiskSpaceTimeThresholdForWarning = new TimeSpan(0, 2, 0);
            FreeDiskSpaceTimeThresholdForFail = new TimeSpan(0, 0, 10);
        }

        [LocalizedDisplayName(ResourceType.Settings, "language")]
        [LocalizedDescription(ResourceType.Settings, "languageDesc")]
        [TypeConverter(typeof(DescriptionEnumConverter))]
        public SupportedLanguage Language { get; set; }

        /// <summary>
        /// Throws KeyNotFoundException if Language holds a value that has no entry in the map.
        /// </summary>
        [Browsable(false)]
        public CultureInfo CultureInfo => _languageToCultureInfoMap[Language];

        [LocalizedDisplayName(ResourceType.Settings, "requestPassword")]
        [LocalizedDescription(ResourceType.Settings, "requestPasswordDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool RequestPassword { get; set; }

        [Browsable(false)]
        public string HashedPassword { get; set; }

        [Browsable(false)]
        public long FreeDiskSpaceTimeThresholdForWarningAsTicks { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "freeDiskSpaceTimeThresholdForWarning")]
        [LocalizedDescription(ResourceType.Settings, "freeDiskSpaceTimeThresholdForWarningDesc")]
        [XmlIgnore]
        public TimeSpan FreeDiskSpaceTimeThresholdForWarning
        {
            // One tick is 100 ns, so the 2-minute default is stored as 120 × 10,000,000 =
            // 1,200,000,000 ticks and read back unchanged.
            get { return TimeSpan.FromTicks(FreeDiskSpaceTimeThresholdForWarningAsTicks); }
            set { FreeDiskSpaceTimeThresholdForWarningAsTicks = value.Ticks; }
        }

        [Browsable(false)]
        public long FreeDiskSpaceTimeThresholdForFailAsTicks { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "freeDiskSpaceTimeThresholdForFail")]
        [LocalizedDescription(ResourceType.Settings, "freeDiskSpaceTimeThresholdForFailDesc")]
        [XmlIgnore]
        public TimeSpan FreeDiskSpaceTimeThresholdForFail
        {
            get { return TimeSpan.FromTicks(FreeDiskSpaceTimeThresholdForFailAsTicks); }
            set { FreeDiskSpaceTimeThresholdForFailAsTicks = value.Ticks; }
        }

        [LocalizedDisplayName(ResourceType.Settings, "uiRefreshRateHzWhenIdle")]
        [LocalizedDescription(ResourceType.Settings, "uiRefreshRateHzWhenIdleDesc")]
        public int UiRefreshRateHzWhenIdle
        {
            get { return _uiRefreshRateHzWhenIdle; }
            set
            {
                // Both ends are allowed: 1 and 15 are accepted, while 0 or 16 throws.
                if (value < 1 || value > 15)
                {
                    throw new ArgumentOutOfRangeException("value", "Value must be in the <1; 15> range.");
                }

                _uiRefreshRateHzWhenIdle = value;
            }
        }

        [Browsable(false)]
        public int UiRefreshPeriodMsWhenIdle
        {
            // Integer division truncates: 15 Hz gives 1000 / 15 = 66 ms and 1 Hz gives 1000 ms;
            // the zero branch only guards the division, because the setter never stores a value
            // below 1.
            get { return UiRefreshRateHzWhenIdle <= 0 ? 0 : 1000 / UiRefreshRateHzWhenIdle; }
        }

        [LocalizedDisplayName(ResourceType.Settings, "uiRefreshNthWhenRunning")]
        [LocalizedDescription(ResourceType.Settings, "uiRefreshNthWhenRunningDesc")]
        public int UiRefreshNthWhenRunning
        {
            get { return _uiRefreshNthWhenRunning; }
            set
            {
                // Both ends are allowed, so 0 and 50 are accepted and 51 throws.
                if (value < 0 || value > 50)
                {
                    throw new ArgumentOutOfRangeException("value", "Value must be in the <0; 50> range.");
                }

                _uiRefreshNthWhenRunning = value;
            }
        }

        /// <summary>
        /// These initializers run before the constructor and do not go through the setters, so they
        /// must already lie within the ranges the setters enforce.
        /// </summary>
        private int _uiRefreshNthWhenRunning = 2;
        // default value is 5 => 1000/5 = 200ms wait.
        private int _uiRefreshRateHzWhenIdle = 5;
    }
}
