namespace EvraRen.Presenter.Base.Services
{
    /// <summary>
    /// Kind of change of the shown frames.
    /// </summary>
    public enum ShownFramesEventType
    {
        /// <summary>
        /// Default value; no change of shown frames.
        /// </summary>
        None = 0,
        /// <summary>
        /// The shown frame changed because of a seek, not because of live or computed data.
        /// </summary>
        SeekPerformed = 1,
        /// <summary>
        /// New frames came from running cameras.
        /// </summary>
        CameraFramesArrived = 2,
        /// <summary>
        /// Results were computed for frames already shown.
        /// </summary>
        FrameDataComputed = 3
    }
}
