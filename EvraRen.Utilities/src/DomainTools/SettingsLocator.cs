using System;
using System.Collections.Generic;

namespace EvraRen.Utilities.DomainTools
{
    /// <summary>
    ///     Dictionary like Singleton class to provide already loaded settings.
    /// </summary>
    public sealed class SettingsLocator
    {
        /// <summary>
        ///     The concrete instance.
        /// </summary>
        private static SettingsLocator _instance;

        /// <summary>
        ///     The current settings - stored per type.
        /// </summary>
        private readonly IDictionary<Type, IStorableSettings> _current = new Dictionary<Type, IStorableSettings>();

        /// <summary>
        ///     The saved settings history debugging purposes.
        /// </summary>
        private readonly IDictionary<Type, IStorableSettings> _history = new Dictionary<Type, IStorableSettings>();

        /// <summary>
        ///     Prevents a default instance of the <see cref="SettingsLocator" /> class from being created.
        /// </summary>
        private SettingsLocator()
        {
        }

        /// <summary>
        ///     Gets the instance of singleton.
        /// </summary>
        /// <value>The instance.</value>
        public static SettingsLocator Instance
        {
            // Created on first access.
            get { return _instance ?? (_instance = new SettingsLocator()); }
        }

        /// <summary>
        ///     Gets the current settings of specified type.
        /// </summary>
        /// <typeparam name="T">Type of saved settings.</typeparam>
        /// <returns>The settings.</returns>
        public T GetSettings<T>() where T : IStorableSettings
        {
            try
            {
                // Keyed by the exact type T. Settings registered under a base or derived type are
                // not found under another type.
                return (T) _current[typeof (T)];
            }
            catch (KeyNotFoundException)
            {
                // A missing registration is reported as ApplicationException instead of
                // KeyNotFoundException.
                throw new ApplicationException("The requested settings are not registered.");
            }
        }

        /// <summary>
        ///     Registers the settings - replaces old ones if any.
        /// </summary>
        /// <typeparam name="T">Type of saved settings.</typeparam>
        /// <param name="settings">The settings.</param>
        /// <exception cref="System.ArgumentNullException">settings</exception>
        public void RegisterSettings<T>(T settings) where T : IStorableSettings
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            // The same object is stored, not a copy. Changes made to it through any reference are
            // what CommitChangesInSettings later compares.
            _current[typeof (T)] = (IStorableSettings) settings;
            // A clone serves as the baseline for change detection. Registering again replaces both
            // entries, so changes since the last commit are never notified.
            _history[typeof (T)] = settings.Clone();
        }

        /// <summary>
        ///     Commits changes to listening components.
        /// </summary>
        /// <typeparam name="T">Type of saved settings.</typeparam>
        public void CommitChangesInSettings<T>() where T : IStorableSettings
        {
            // Throws KeyNotFoundException, not ApplicationException, if T was never registered.
            var curSttings = _current[typeof (T)];
            // compare against history
            curSttings.CompareAndNotifyChanges(_history[typeof (T)]);
            // The baseline is advanced after notifying, so each change is reported only once.
            _history[typeof (T)] = curSttings.Clone();
        }
    }
}
