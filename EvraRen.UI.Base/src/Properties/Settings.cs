using System.Configuration;
using System.Diagnostics;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base.Services.IO;

namespace EvraRen.UI.Base.Properties {
    /// <summary>
    /// The user settings of the program: system, default presentation and computation
    /// parameters, the IO services and the last project folder, kept in the user's user.config.
    /// </summary>
    public sealed partial class Settings : ApplicationSettingsBase {
        /// <summary>
        /// The shared instance is wrapped by Synchronized so it can be used from several threads.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        public SystemSettings SystemParameters {
            // Each index key must equal its property's name, since the settings base stores values
            // under the property name.
            get { return (SystemSettings)this["SystemParameters"]; }
            set { this["SystemParameters"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        public PresentationSettings DefaultPresentationParameters {
            get { return (PresentationSettings)this["DefaultPresentationParameters"]; }
            set { this["DefaultPresentationParameters"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        public ComputationSettings DefaultComputationParameters {
            get { return (ComputationSettings)this["DefaultComputationParameters"]; }
            set { this["DefaultComputationParameters"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        public IOServiceParameters IOServiceParameters {
            get { return (IOServiceParameters)this["IOServiceParameters"]; }
            set { this["IOServiceParameters"] = value; }
        }

        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("")]
        public string LastProjectDirectory {
            get { return (string)this["LastProjectDirectory"]; }
            set { this["LastProjectDirectory"] = value; }
        }
    }
}
