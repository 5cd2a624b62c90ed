using System;

using EvraRen.Domain.Testers;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>
    /// There is no DataContract here, so the serializer that uses this class decides which public
    /// members are saved.
    /// </summary>
    public class HiddenSystemInfo : MemberwiseEqualityAndClonableObject
    {
        //no need to be localized
        /// <summary>
        /// Gets or sets a value indicating whether SyncBox is connected
        /// </summary>
        public bool SyncBoxConnected { get; set; }

        //no need to be localized
        /// <summary>
        /// Gets or sets a value indicating whether test rig is connected
        /// </summary>
        public bool TestRigConnected { get; set; }

        /// <summary>
        /// Gets or sets the name of last loaded test rig preset
        /// </summary>
        /// <value>The name of last loaded test rig preset.</value>
        public string LastPresetName { get; set; }

        /// <summary>
        /// Gets or sets Newest Major Version to check for
        /// </summary>
        public int NewestMajorVersion { get; set; }

        /// <summary>
        /// Gets or sets Newest Minor Version to check for
        /// </summary>
        public int NewestMinorVersion { get; set; }

        /// <summary>
        /// Gets or sets the actual major version of the application
        /// </summary>
        public int ActualMajorVersion { get; set; }

        /// <summary>
        /// Gets or sets the actual minor version of the application
        /// </summary>
        public int ActualMinorVersion { get; set; }

        /// <summary>
        /// Gets or sets Newest Build Revision to check for
        /// </summary>
        public int NewestBuild { get; set; }

        /// <summary>
        /// Gets or sets Newest Revision number to check for
        /// </summary>
        public int NewestRevision { get; set; }

        /// <summary>
        /// Gets or sets tensoamp channel config.
        /// </summary>
        /// <value>The channel config.</value>
        public TensoampChannelConfigs TensoampChannelConfigs { get; set; }

        /// <summary>
        /// Gets or sets the settings of the high-speed capture tool.
        /// </summary>
        public HighSpeedCaptureToolPreferences HsCaptureToolPreferences { get; set; }

        /// <summary>
        /// Gets the collection of id counters for language processor unique id generator.
        /// </summary>
        public SerializableDictionary UniqueIdCounters { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HiddenSystemInfo"/> class.
        /// </summary>
        public HiddenSystemInfo()
        {
            // A fresh instance names the default preset, so the last preset name is not null
            // before a preset is loaded.
            LastPresetName = TestRigPreset.DefaultName;
            // The collections and nested preferences are created up front so callers can use them
            // without null checks on a new instance.
            UniqueIdCounters = new SerializableDictionary();
            TensoampChannelConfigs = new TensoampChannelConfigs();
            HsCaptureToolPreferences = new HighSpeedCaptureToolPreferences();
        }
    }
}
