namespace EvraRen.Utilities
{
    /// <summary>
    /// How long the remaining disk space lasts, see <see cref="DiskSpaceInfo.Status"/>.
    /// </summary>
    public enum DiskSpaceInfoStatus
    {
        NotAvailable = 0,
        Safe,
        Warning,
        Fail,
        Unknown = NotAvailable,
        Failed = Fail
    }

    /// <summary>
    /// The Win32_VolumeChangeEvent.EventType a <see cref="DriveVolumeChangeNotifier"/> waits for.
    /// </summary>
    public enum DriveVolumeChangeNotifierEventType
    {
        /// <summary>
        /// The volume is being removed (Win32_VolumeChangeEvent "Device Removal", 3).
        /// </summary>
        QueryRemove = 3
    }
}
