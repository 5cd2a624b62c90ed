/*
 * Turns the shared scene form into the stitched mono-camera variant. The constructor drops the
 * stereo setup controls. Reinitialize attaches a stitched mono scene presenter and, if none exists
 * yet, a matching AOI presenter. SetCamerasCalibrated shows calibration state with text and
 * colour. The explicit interface members forward view calls to the inherited Form methods.
 */
using System.Drawing;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Windows.Views;

namespace EvraRen.UI.Windows
{
    public class StitchedMonoSceneForm : SceneForm, IStitchedMonoSceneView
    {
        public StitchedMonoSceneForm()
        {
            // The status box is disabled because it is display only; its text and colour change
            // only through SetCamerasCalibrated.
            _cameraCalibrationStatus.Enabled = false;
            // Disposing the stereo setup group leaves only the controls that apply to stitched
            // mono scenes.
            _stereoSceneSetupGroup.Dispose();
        }

        public override void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<StitchedMonoScenePresenter, MainScenePresenter>();

            // An AOI presenter that is already registered is reused, so calling Reinitialize again
            // does not create a duplicate.
            if (factory.GetPresenter<SceneAoiPresenter>() == null)
            {
                factory.CreatePresenter<StitchedMonoSceneAoiPresenter, SceneAoiPresenter>();
            }
        }

        public void SetCamerasCalibrated(bool calibrated)
        {
            // Inside Link.RunBlocking, true sets DarkSeaGreen with camerasCalibratedStr and false
            // sets LightCoral with camerasNotCalibratedStr, so the text and the colour always
            // match.
            Link.RunBlocking(() =>
                {
                    if (calibrated)
                    {
                        _cameraCalibrationStatus.Text = Properties.UiStrings.camerasCalibratedStr;
                        _cameraCalibrationStatus.BackColor = Color.DarkSeaGreen;
                    }
                    else
                    {
                        _cameraCalibrationStatus.Text = Properties.UiStrings.camerasNotCalibratedStr;
                        _cameraCalibrationStatus.BackColor = Color.LightCoral;
                    }
                });
        }

        /// <summary>
        /// These explicit interface members forward to the Form members of the same name, which
        /// lets presenters show, close, hide, activate and enable the window.
        /// </summary>
        void IMainSceneView.Show()
        {
            Show();
        }

        void IWindowView.Close()
        {
            Close();
        }

        void IWindowView.Hide()
        {
            Hide();
        }

        void IWindowView.Activate()
        {
            Activate();
        }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }
    }
}
