using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Interface for the panel providing a seeking slider and playback controls.
    /// </summary>
    public interface ISeekPanelView : IPanelView, IDisposable
    {
        /// <summary>
        /// Gets the current value of the position slider.
        /// </summary>
        int CurrentValue { get; }

        /// <summary>
        /// Enables or disables range manipulation.
        /// </summary>
        void EnableRangeManipulation(bool enabledNotDisabled);

        /// <summary>
        /// Sets the reference index on the frame seeker.
        /// </summary>
        void SetReferenceIndex(int referenceFrameIndex);

        /// <summary>
        /// Sets the ending index on the frame seeker.
        /// </summary>
        void SetEndIndex(int endFrameIndex);

        /// <summary>
        /// Sets the end of a time slice.
        /// </summary>
        /// <param name="mark"><c>null</c> implies no time slice.</param>
        void SetTimeSliceMark(int? mark);

        /// <summary>
        /// Sets the range of the frame seeker.
        /// </summary>
        void SetFrameSeekerLength(int length);

        /// <summary>
        /// Sets the position of the frame seeker.
        /// </summary>
        void SetFrameSeekerPosition(int globalFrameIndex, bool isReference);

        /// <summary>
        /// Removes the checkboxes from Play and Step buttons, if those were checked.
        /// </summary>
        void UncheckPlayButtons();

        /// <summary>
        /// Sets the range the computation has completed for.
        /// </summary>
        void SetComputedRange(int start, int end, bool allDataComputed);
    }
}
