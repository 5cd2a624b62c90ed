/*
 * Throttles a heartbeat provider according to the UI state: while a test or recompute is starting
 * or running it uses only every Nth beat, and otherwise every beat. It re-evaluates on each UI
 * state change. It also sets the beat timer interval at construction and whenever the application
 * parameters change. Dispose detaches both event handlers.
 */
using System;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Presenter.Base.Services.UiStates;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Base.Services
{
    internal sealed class HeartBeatRateChanger : IDisposable
    {
        private readonly IHeartBeatProvider _provider;
        private readonly SystemSettings _systemSettings;
        private readonly UiStateManager _uiStateManager;

        // ---

        public HeartBeatRateChanger(IHeartBeatProvider provider, UiStateManager uiStateManager, SystemSettings systemSettings)
        {
            if (provider == null) { throw new ArgumentNullException("provider"); }
            if (uiStateManager == null) { throw new ArgumentNullException("uiStateManager"); }
            if (systemSettings == null) { throw new ArgumentNullException("systemSettings"); }

            _provider = provider;
            _uiStateManager = uiStateManager;
            _systemSettings = systemSettings;

            _systemSettings.PropertyChanged += SystemSettings_PropertyChanged;
            _uiStateManager.UiStateChanged += UiStateManager_UiStateChanged;

            // Applies the current state and interval straight away, so the provider is configured
            // before any event arrives.
            RefreshTimer(true);
        }

        public void Dispose()
        {
            _systemSettings.PropertyChanged -= SystemSettings_PropertyChanged;
            _uiStateManager.UiStateChanged -= UiStateManager_UiStateChanged;
        }

        // ---

        private void SystemSettings_PropertyChanged(object sender, SystemSettingPropertyName args)
        {
            if (args == SystemSettingPropertyName.ApplicationParameters)
            {
                RefreshTimer(true);
            }
        }

        private void UiStateManager_UiStateChanged(object sender, EventArgs e)
        {
            // A UI state change only switches the beat divisor and leaves the timer interval
            // unchanged.
            RefreshTimer(false);
        }

        // ---

        private void RefreshTimer(bool alsoChangeTickSpeedWhenOnUiThread)
        {
            var state = _uiStateManager.CurrentState;
            var whenTestStarting = state is TestStartingOrRunningState 
                || state is RecomputeStartingOrRunningState;

            var ap = _systemSettings.ApplicationParameters;
            // Example: with UiRefreshNthWhenRunning at 5, a running test uses one beat in five;
            // every other state passes 1 and uses each beat.
            _provider.UseEveryNthBeat(whenTestStarting ? ap.UiRefreshNthWhenRunning : 1);

            if (alsoChangeTickSpeedWhenOnUiThread)
            {
                // The interval always comes from UiRefreshPeriodMsWhenIdle, whatever the current
                // state.
                _provider.SetBeatTimerInterval(ap.UiRefreshPeriodMsWhenIdle);
            }
        }
    }
}
