using EvraRen.Presenter.Base.DataTypes;
using EvraRen.Domain.Workflow;

namespace EvraRen.Presenter.Base.Dialogs.Views
{
    /// <summary>
    /// View interface for <see cref="SaveVideoDialogPresenter"/> dialog.
    /// </summary>
    public interface ISaveVideoDialogView : IModalDialog<SaveVideoInfo> 
    {
        /// <summary>
        /// Sets displayed settings.
        /// </summary>
        void InitPlaybackParameters(double fps, bool computedFramesOnly, bool computedDataAvailable);

        /// <summary>
        /// Sets range bar to the shown frames range.
        /// </summary>
        void InitRangeSelection(int frameCount, int currentFrame, int rangeStart, int rangeEnd, bool rangeBackwards);

        /// <summary>
        /// If there is no measurement then suppress save function from the dialog UI.
        /// </summary>
        void SuppressSaveFunction();

        /// <summary>
        /// Sets displayed video length.
        /// </summary>
        void UpdateVideoLength();
    }
}
