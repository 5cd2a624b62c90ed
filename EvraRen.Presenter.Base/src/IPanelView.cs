namespace EvraRen.Presenter.Base
{
    /// <summary>
    /// A view shown as a panel inside a window; panels need only what every <see cref="IView" /> offers.
    /// </summary>
    public interface IPanelView : IView
    {
    }
}
