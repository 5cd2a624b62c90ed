namespace EvraRen.Utilities
{
    /// <summary>
    /// How a <see cref="ThreadAccessChecker"/> treats access from other threads. The callers use
    /// several names; each is mapped onto one of the two modes the checker handles.
    /// </summary>
    public enum ThreadAccessCheckerMode
    {
        /// <summary>
        /// Access from any thread is allowed.
        /// </summary>
        IgnoreAccess = 0,

        /// <summary>
        /// Access is checked against the creating thread.
        /// </summary>
        RequireMainUiThread = 1,

        None = IgnoreAccess,
        Enabled = RequireMainUiThread,
        Strict = RequireMainUiThread,
        SingleThread = RequireMainUiThread,
        CheckLockedThread = RequireMainUiThread,
        ThrowIfAccessFromOtherThanLastCreator = RequireMainUiThread
    }
}
