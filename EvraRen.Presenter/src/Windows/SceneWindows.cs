using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Windows.Views;

namespace EvraRen.Presenter.Windows
{
    /// <summary>
    /// The windows of an open project's scenes: one window group per scene, holding the scene
    /// window, a canvas window for each of its cameras docked in it, and for a stereo scene its 3D
    /// graph, for a stitched one its merged canvas.
    /// </summary>
    internal static class SceneWindows
    {
        /// <summary>
        /// The group id of each scene's windows is the scene's index in the project.
        /// </summary>
        public static void Open(IViewFactory viewFactory, ProjectStorage project)
        {
            for (int scene = 0; scene < project.SceneStorages.Count; scene++)
            {
                ISceneStorage storage = project.SceneStorages[scene];
                int cameras = storage.CameraStorages.Count;
                SceneGroupConfigType type = storage is StereoSceneStorage ? SceneGroupConfigType.Stereo
                    : storage is StitchedMonoSceneStorage ? SceneGroupConfigType.StitchedMono : SceneGroupConfigType.Mono;
                System.Type sceneView = type == SceneGroupConfigType.Stereo ? typeof(IStereoSceneView)
                    : type == SceneGroupConfigType.StitchedMono ? typeof(IStitchedMonoSceneView) : typeof(IMonoSceneView);

                // One canvas per camera, its index being the camera's; two cameras give canvases 0
                // and 1.
                var ids = Enumerable.Range(0, cameras).Select(camera => new WindowId(typeof(ISceneCanvasView), camera, cameras, type, scene)).ToList();
                // The scene window goes first, ahead of the canvases, at index 0.
                ids.Insert(0, new WindowId(sceneView, 0, cameras, type, scene));
                if (type == SceneGroupConfigType.Stereo)
                    ids.Add(new WindowId(typeof(IStereo3dGraphView), 0, cameras, type, scene));
                if (type == SceneGroupConfigType.StitchedMono)
                    ids.Add(new WindowId(typeof(IMergedStitchingSceneView), 0, cameras, type, scene));
                viewFactory.CreateGrouppedWindows(ids.ToArray());

                IWindowView[] windows = viewFactory.GetWindowsByGroupId(scene);
                // Each docked window is shown docked only after its scene window is shown.
                foreach (IMainSceneView sceneWindow in windows.OfType<IMainSceneView>())
                {
                    sceneWindow.Show();
                    foreach (IDockableWindowView docked in windows.OfType<IDockableWindowView>())
                        docked.ShowDocked(sceneWindow);
                }
            }
        }

        /// <summary>
        /// Needs the project that was opened, so the scene indices match the group ids used by
        /// Open.
        /// </summary>
        public static void Close(IViewFactory viewFactory, ProjectStorage project)
        {
            for (int scene = 0; scene < project.SceneStorages.Count; scene++)
            {
                // False sorts before true, so the docked windows close first and the main scene
                // window last.
                foreach (IWindowView window in viewFactory.GetWindowsByGroupId(scene).OrderBy(window => window is IMainSceneView))
                {
                    var hideable = window as IHideableWindowView;
                    if (hideable != null)
                        hideable.CloseNotHide = true;
                    window.Close();
                }
            }
        }
    }
}
