using EvraRen.Presenter.Base;

namespace EvraRen.Presenter.Windows.Views
{
    /// <summary>
    /// View of the docked window showing the merged canvas of a stitched scene.
    /// </summary>
    public interface IMergedStitchingSceneView : IDockableWindowView, IHideableWindowView
    {
    }
}
