/*
 * Shows a vertical tool strip of check-on-click buttons for choosing which primitive type the user
 * draws in a scene, and passes that choice to a presenter. The constructor tags each button with
 * its PrimitiveType, groups the buttons, hides entries by license, then subscribes to changes in
 * the group. Reinitialize shows or hides entries for the scene type and creates the presenter; the
 * change handler reads Presenter.Value, which stays null until then. User clicks go out through
 * the group's CheckedChanged handler, and the presenter pushes its selection back through
 * SetActivePrimitiveTypeInUI.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;

namespace EvraRen.UI.Panels
{
    public partial class ProbesAndMarkers : UserControl, IProbesAndMarkersView
    {
        /// <summary>
        /// Holds the sixteen buttons passed in the constructor; the order of its Items decides
        /// which button SetActivePrimitiveTypeInUI checks when two buttons share a tag.
        /// </summary>
        private readonly MutualGroupProbeButtons _probeButtons;
        /// <summary>
        /// Assigned in Reinitialize; the presenter itself is built only when Value is first read.
        /// </summary>
        private Lazy<ProbesAndMarkersPresenter> Presenter;

        public ProbesAndMarkers()
        {
            InitializeComponent();

            // In the designer this returns early, so grouping, tags, licensing and events are
            // skipped and _probeButtons stays null.
            if (FormExtensions.IsInDesignMode()) return;

            // Each include button comes before its exclude partner here, which
            // SetActivePrimitiveTypeInUI relies on when it uses First and Last.
            _probeButtons = new MutualGroupProbeButtons(_pointProbe, _rigidPlaneProbe, _lineProbe, _chainProbe, _polylineProbe, _forceGauge, _pointGroup,
                                                        _strainGauge, _surface, _neckGauge, _includeArea, _excludeArea, _pivField, _crackProbe, _includeConstraint, _excludeConstraint);
            // Tags must be set before any click is handled, because the change handler casts Tag
            // to PrimitiveType.
            InitializeProbeButtons();

            // Sets only the license-gated entries shared by all scene types; entries that depend
            // on the scene type are set later in Reinitialize.
            SetGuiBasedOnLicense(RegistrationManager.Instance.CurrentMapper);

            RegisterUIEvents();
        }

        #region IProbesAndMarkersView

        public WindowId Id
        {
            get;
            set;
        }

        public IUserInterfaceLink Link
        {
            get;
            set;
        }

        public bool VetoWindowClose
        {
            get;
            set;
        }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<ProbesAndMarkersPresenter>();

            // For example, a Mono scene shows the 2D entries including rigid plane, PIV and neck
            // gauge when licensed; StitchedMono shows the 2D entries without them; any other scene
            // type throws.
            switch (Id.SceneType)
            {
                case SceneGroupConfigType.Mono:
                    Show2DProbesEntries(isMotionRemovalWidthAndPivSupported: true);
                    break;

                case SceneGroupConfigType.Stereo:
                    Show3DProbesEntries();
                    break;

                case SceneGroupConfigType.StitchedMono:
                    Show2DProbesEntries(isMotionRemovalWidthAndPivSupported: false);
                    break;

                default:
                    throw new NotImplementedException("Specified scene type is not supported by the ProbeAndMarkers.");
            }

            // Available reflects the item's own visibility setting even when its parent is hidden,
            // so the label appears only for stitched mono when area selection is licensed.
            _mainCameraOnlyLbl.Visible = Id.SceneType == SceneGroupConfigType.StitchedMono && _includeArea.Available;
        }

        public void ReleaseResources()
        {
        }

        public void SetActivePrimitiveTypeInUI(PrimitiveType activeType, bool holeEntryActive)
        {
            // Runs on the link so the buttons change on the UI thread while the caller waits.
            Link.RunBlocking(() =>
                             {
                                 if (activeType != PrimitiveType.None)
                                 {
                                     if (holeEntryActive)
                                     {
                                         // GridArea and CrackDetectionConstraint each tag two
                                         // buttons, with the include button earlier in the group,
                                         // so Last picks the exclude button. For example, GridArea
                                         // with holeEntryActive true checks _excludeArea. If no
                                         // button carries the type, First and Last throw
                                         // InvalidOperationException.
                                         _probeButtons.Items.Last(item => (PrimitiveType)item.Tag == activeType).Checked = true;
                                     }
                                     else
                                     {
                                         _probeButtons.Items.First(item => (PrimitiveType)item.Tag == activeType).Checked = true;
                                     }
                                 }
                                 else
                                 {
                                     _probeButtons.UncheckAll();
                                 }
                             });
        }

        #endregion IProbesAndMarkersView

        #region Init, GUI

        private void RegisterUIEvents()
        {
            // An unchecked or missing selection is reported as None. Hole entry is true when
            // either exclude button is checked, whatever type is selected.
            _probeButtons.CheckedChanged += (s, e) =>
            {
                Link.RunEventHandler(() =>
                {
                    var selectedButton = _probeButtons.SelectedItem;
                    if (selectedButton != null && selectedButton.Checked)
                    {
                        Presenter.Value.SetActivePrimitiveType(activeType: (PrimitiveType)selectedButton.Tag, isHoleEntryActive: _excludeArea.Checked || _excludeConstraint.Checked);
                    }
                    else
                    {
                        Presenter.Value.SetActivePrimitiveType(PrimitiveType.None, isHoleEntryActive: false);
                    }
                });
            };
        }

        private void SetGuiBasedOnLicense(ILicenseMapper mapper)
        {
            // A licensed maximum count of zero hides the button. The counts for rigid plane,
            // strain, neck and crack entries are read in Show2DProbesEntries instead.
            _pointProbe.Visible = mapper.GetFeatureInt(LicensedIntFeature.SceneForm_PointProbeMaxCount) > 0;
            _lineProbe.Visible = mapper.GetFeatureInt(LicensedIntFeature.SceneForm_LineProbeMaxCount) > 0;
            _chainProbe.Visible = mapper.GetFeatureInt(LicensedIntFeature.SceneForm_ChainProbeMaxCount) > 0;
            _polylineProbe.Visible = mapper.GetFeatureInt(LicensedIntFeature.SceneForm_PolylineProbeMaxCount) > 0;
            _forceGauge.Visible = mapper.GetFeatureInt(LicensedIntFeature.SceneForm_ForceGaugeMaxCount) > 0;
            _pointGroup.Visible = mapper.GetFeatureInt(LicensedIntFeature.SceneForm_PointGroupMaxCount) > 0;

            var areaSelectionVisible = mapper.GetFeatureBool(LicensedBoolFeature.SceneForm_AreaSelection);
            // The chained assignment gives the separator, label and both area buttons the same
            // visibility.
            _toolStripSeparator1.Visible =
            _areaSelectionLabel.Visible =
            _includeArea.Visible =
            _excludeArea.Visible = areaSelectionVisible;
        }

        private void InitializeProbeButtons()
        {
            _pointProbe.Tag = PrimitiveType.PointProbe;
            _rigidPlaneProbe.Tag = PrimitiveType.RigidPlaneProbe;
            _lineProbe.Tag = PrimitiveType.LineProbe;
            _chainProbe.Tag = PrimitiveType.ChainProbe;
            _polylineProbe.Tag = PrimitiveType.PolylineProbe;
            _forceGauge.Tag = PrimitiveType.ForceGauge;
            _pointGroup.Tag = PrimitiveType.PointGroup;
            _strainGauge.Tag = PrimitiveType.StrainGauge;
            _neckGauge.Tag = PrimitiveType.NeckGauge;
            _surface.Tag = PrimitiveType.Surface;
            // Include and exclude share one type; they differ only in the hole-entry flag the
            // change handler derives from the exclude buttons.
            _includeArea.Tag = PrimitiveType.GridArea;
            _excludeArea.Tag = PrimitiveType.GridArea;
            _pivField.Tag = PrimitiveType.PivField;
            _crackProbe.Tag = PrimitiveType.CrackProbe;
            _includeConstraint.Tag = PrimitiveType.CrackDetectionConstraint;
            _excludeConstraint.Tag = PrimitiveType.CrackDetectionConstraint;
        }

        private void Show2DProbesEntries(bool isMotionRemovalWidthAndPivSupported)
        {
            var mapper = RegistrationManager.Instance.CurrentMapper;
            // Stitched mono passes false, which hides rigid plane, PIV, neck gauge and the crack
            // group whatever the license says. The strain gauge still follows its license, and the
            // surface is always hidden in 2D.
            _rigidPlaneProbe.Visible = isMotionRemovalWidthAndPivSupported &&
                                       mapper.GetFeatureInt(LicensedIntFeature.SceneForm_RigidPlaneProbeMaxCount) > 0;
            _toolStripSeparator2.Visible = isMotionRemovalWidthAndPivSupported &&
                                           mapper.GetFeatureBool(LicensedBoolFeature.SceneForm_PivSelection);
            _pivField.Visible = isMotionRemovalWidthAndPivSupported && mapper.GetFeatureBool(LicensedBoolFeature.SceneForm_PivSelection);
            _strainGauge.Visible = mapper.GetFeatureInt(LicensedIntFeature.SceneForm_StrainGaugeMaxCount) > 0;
            _surface.Visible = false;
            _neckGauge.Visible = isMotionRemovalWidthAndPivSupported && mapper.GetFeatureInt(LicensedIntFeature.SceneForm_NeckGaugeMaxCount) > 0;

            // The crack probe, its separator, both labels and both constraint buttons appear or
            // hide together.
            var showCrackProbes = isMotionRemovalWidthAndPivSupported && mapper.GetFeatureInt(LicensedIntFeature.SceneForm_CrackProbeMaxCount) > 0;
            _crackProbe.Visible = showCrackProbes;
            _toolStripSeparator3.Visible = showCrackProbes;
            _crackDetectionLabel.Visible = showCrackProbes;
            _crackConstraintLabel.Visible = showCrackProbes;
            _includeConstraint.Visible = showCrackProbes;
            _excludeConstraint.Visible = showCrackProbes;
        }

        private void Show3DProbesEntries()
        {
            // Stereo scenes force only the surface button visible, without a license check.
            // Entries set in SetGuiBasedOnLicense keep their license-based visibility.
            _rigidPlaneProbe.Visible = false;
            _toolStripSeparator2.Visible = false;
            _pivField.Visible = false;
            _strainGauge.Visible = false;
            _surface.Visible = true;
            _neckGauge.Visible = false;
            _crackProbe.Visible = false;
            _toolStripSeparator3.Visible = false;
            _crackDetectionLabel.Visible = false;
            _crackConstraintLabel.Visible = false;
            _includeConstraint.Visible = false;
            _excludeConstraint.Visible = false;
        }

        #endregion Init, GUI
    }
}
