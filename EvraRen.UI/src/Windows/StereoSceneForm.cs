/*
 * Turns the shared scene form into the stereo-camera variant. The constructor drops the mono setup
 * controls. Reinitialize attaches a stereo scene presenter and, if needed, a stereo AOI presenter.
 * The presenter reports calibration through SetStereoCameraCalibrated, which recolours a status
 * box. The explicit interface members pass view calls through to the inherited Form methods.
 */
using System.Drawing;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Windows.Views;

namespace EvraRen.UI.Windows
{
    public class StereoSceneForm : SceneForm, IStereoSceneView
    {
        public StereoSceneForm()
        {
            // The status box is disabled because it only shows the state set through
            // SetStereoCameraCalibrated; the user does not change it.
            _cameraCalibrationStatus.Enabled = false;
            // This form is stereo only, so the mono setup group is disposed here; the stitched
            // mono form disposes the stereo group instead.
            _monoSceneSetupGroup.Dispose();
        }

        public override void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<StereoScenePresenter, MainScenePresenter>();

            // This check means a repeated Reinitialize keeps an existing AOI presenter instead of
            // creating a second one.
            if (factory.GetPresenter<SceneAoiPresenter>() == null)
            {
                factory.CreatePresenter<StereoSceneAoiPresenter, SceneAoiPresenter>();
            }
        }

        public void SetStereoCameraCalibrated(bool calibrated)
        {
            // The text and the colour change together inside one Link.RunBlocking call: green with
            // the calibrated string for true, coral with the not-calibrated string for false.
            Link.RunBlocking(() =>
                {
                    if (calibrated)
                    {
                        _cameraCalibrationStatus.Text = Properties.UiStrings.stereoCameraCalibratedStr;
                        _cameraCalibrationStatus.BackColor = Color.DarkSeaGreen;
                    }
                    else
                    {
                        _cameraCalibrationStatus.Text = Properties.UiStrings.stereoCameraNotCalibratedStr;
                        _cameraCalibrationStatus.BackColor = Color.LightCoral;
                    }
                });
        }

        /// <summary>
        /// Each explicit interface member forwards to the Form method or property of the same name,
        /// so presenters can drive the window through its view interfaces.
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
