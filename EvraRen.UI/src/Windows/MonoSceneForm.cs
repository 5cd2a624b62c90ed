/*
 * Window that shows one scene view, with no stereo setup. Reinitialize fills its presenters from a
 * factory: it creates a MonoScenePresenter paired with MainScenePresenter, adds an
 * area-of-interest presenter only when the factory has none yet, and hides the dock tabs when only
 * one is open. SetCameraCalibrationStatus colours and labels a status control from two flags. The
 * explicit interface members pass their calls on to the form's own methods.
 */
using System;
using System.Drawing;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Windows.Views;
using EvraRen.UI.Controls;
using EvraRen.UI.Controls.OpenGLCanvas;
using EvraRen.UI.Interfaces;
using EvraRen.UI.Properties;
using WeifenLuo.WinFormsUI.Docking;
using EvraRen.Utilities;


namespace EvraRen.UI.Windows
{
    public class MonoSceneForm : SceneForm, IMonoSceneView, IMainSceneView, IWindowView, IView
    {
        #region Construction

        /// <summary>
        /// Builds the Mono Scene form and configures it to the required settings.
        /// </summary>
        public MonoSceneForm()
        {
            ((System.ComponentModel.Component)this._stereoSceneSetupGroup).Dispose();
        }

        #endregion

        #region SceneView implementation

        public override void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<MonoScenePresenter, MainScenePresenter>();
            // Checking first keeps a second area-of-interest presenter from being created when
            // Reinitialize runs again.
            if (factory.GetPresenter<SceneAoiPresenter>() == null)
            {
                factory.CreatePresenter<MonoSceneAoiPresenter, SceneAoiPresenter>();
            }
            _dockContainer.AlwaysShowTabs = false;
        }

        #endregion

        #region IMonoSceneView implementation

        public void SetCameraCalibrationStatus(bool calibrated, bool active)
        {
            // The whole control update runs as one action passed to Link.RunBlocking.
            Link.RunBlocking(new Action(() =>
            {
                _cameraCalibrationStatus.Enabled = calibrated;
                // Example: calibrated=true, active=false turns the control coral with the inactive
                // text. calibrated=false also turns it coral, shows the not-calibrated text and
                // disables the control.
                if (calibrated && active)
                {
                    _cameraCalibrationStatus.BackColor = Color.DarkSeaGreen;
                    _cameraCalibrationStatus.Text = UiStrings.cameraCalibratedStr;
                }
                else
                {
                    _cameraCalibrationStatus.BackColor = Color.LightCoral;
                    if (!calibrated)
                    {
                        _cameraCalibrationStatus.Text = UiStrings.cameraNotCalibratedStr;
                    }
                    else
                    {
                        _cameraCalibrationStatus.Text = UiStrings.cameraCalibrationInactiveStr;
                    }
                }
            }
            ));
        }

        #endregion

        #region IMainSceneView

        void IMainSceneView.Show()
        {
            base.Show();
        }

        #endregion

        #region IWindowView implementation

        void IWindowView.Close()
        {
            // Within the class, an unqualified Close binds to the form's method, not this explicit
            // member, so it does not call itself.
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

        #endregion

        #region IView implementation

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }
        #endregion

    }
}
