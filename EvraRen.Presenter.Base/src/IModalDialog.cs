namespace EvraRen.Presenter.Base
{
    /// <summary>
    /// Window shown as a modal dialog.
    /// </summary>
    public interface IModalDialog : IWindowView
    {
        /// <summary>
        /// Shows the dialog modally and returns the user's choice.
        /// </summary>
        EnhancedDialogResult ShowModal();
    }

    /// <summary>
    /// Modal dialog exchanging data of type <typeparamref name="ModalDataT" />.
    /// </summary>
    public interface IModalDialog<ModalDataT> : IModalDialog
    {
        /// <summary>
        /// Data passed into the dialog and read back after ShowModal.
        /// </summary>
        ModalDataT ModalData { get; set; }
    }
}
