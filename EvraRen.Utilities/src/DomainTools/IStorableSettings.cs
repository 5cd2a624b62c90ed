namespace EvraRen.Utilities.DomainTools
{
    /// <summary>
    /// Settings kept by <see cref="SettingsLocator"/>: it keeps a clone as the baseline and, on
    /// commit, lets the settings compare themselves with it and notify what changed.
    /// </summary>
    public interface IStorableSettings
    {
        IStorableSettings Clone();

        void CompareAndNotifyChanges(object other);
    }
}
