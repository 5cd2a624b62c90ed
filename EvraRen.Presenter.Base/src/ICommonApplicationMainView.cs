namespace EvraRen.Presenter.Base
{
    /// <summary>
    /// The application's main window, as the presenter base knows it.
    /// </summary>
    public interface ICommonApplicationMainView : IWindowView
    {
    }
}
