using EvraRen.Presenter.Base;

namespace EvraRen.Presenter.Windows.Views
{
    /// <summary>
    /// View of the docked window showing one camera's canvas of a scene.
    /// </summary>
    public interface ISceneCanvasView : IDockableWindowView
    {
    }
}
