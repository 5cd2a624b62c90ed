using EvraRen.Presenter.Base;

namespace EvraRen.Presenter.Windows.Views
{
    /// <summary>
    /// View of the docked window showing the 3D graph of a stereo scene.
    /// </summary>
    public interface IStereo3dGraphView : IDockableWindowView
    {
    }
}
