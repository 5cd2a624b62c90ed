using EvraRen.Presenter.Base;

namespace EvraRen.Presenter.Dialogs.Views
{
    /// <summary>
    /// View of the dialog that changes the password of the protected settings; its modal data is
    /// the new password, hashed.
    /// </summary>
    public interface IChangePasswordView : IModalDialog<string>
    {
    }
}
