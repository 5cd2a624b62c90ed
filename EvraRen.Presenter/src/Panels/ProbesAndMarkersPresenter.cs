/*
 * Keeps the probes-and-markers view in step with the camera's reference tracked data. On window
 * open it takes that data from camera storage, subscribes to its change event and shows the
 * current primitive type and hole-entry flag. The view writes the user's choice back through
 * SetActivePrimitiveType, and the change handler reflects it in the UI. Closing unsubscribes and
 * drops the held reference.
 */
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels.Views;

namespace EvraRen.Presenter.Panels
{
    public class ProbesAndMarkersPresenter : CameraSingleViewSceneProjectPresenter<IProbesAndMarkersView>
    {
        private ReferenceTrackedData _refDataPx;

        protected ProbesAndMarkersPresenter(ApplicationUiServices appServices,
            IProbesAndMarkersView view)
            : base(appServices, view)
        {
        }

        protected override void OnWindowOpen()
        {
            base.OnWindowOpen();

            _refDataPx = _cameraStorage.ReferenceData;
            _refDataPx.PropertyChanged += RefDataPx_PropertyChanged;

            View.SetActivePrimitiveTypeInUI(_refDataPx.ActivePrimitiveType, _refDataPx.IsHoleEntryActive);
        }

        protected override void OnWindowClose()
        {
            _refDataPx.PropertyChanged -= RefDataPx_PropertyChanged;
            _refDataPx = null;

            base.OnWindowClose();
        }

        public void SetActivePrimitiveType(PrimitiveType activeType, bool isHoleEntryActive)
        {
            _refDataPx.IsHoleEntryActive = isHoleEntryActive;
            // The hole-entry flag is assigned first, so any ActivePrimitiveType notification
            // raised by this second assignment already reads the new flag in the handler.
            _refDataPx.ActivePrimitiveType = activeType;
        }

        private void RefDataPx_PropertyChanged(object sender, ReferenceTrackedDataPropertyName name)
        {
            // Only ActivePrimitiveType notifications refresh the view; a change to
            // IsHoleEntryActive alone does not.
            if (name == ReferenceTrackedDataPropertyName.ActivePrimitiveType)
                View.SetActivePrimitiveTypeInUI(_refDataPx.ActivePrimitiveType, _refDataPx.IsHoleEntryActive);
        }
    }
}
