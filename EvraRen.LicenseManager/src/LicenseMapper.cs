using System;
using System.Linq;
using EvraRen.LicenseManager.Utils;

namespace EvraRen.LicenseManager
{
    /// <summary>
    /// Base of the product's license mapper (the ILicenseMapper exported from Licensing.*.dll). It
    /// answers which features the license passed to Initialize enables. Before Initialize is called
    /// every feature is denied (false, limit 0), and RegistrationManager only calls it for a loaded
    /// license.
    /// </summary>
    public abstract class LicenseMapper
    {
        /// <summary>
        /// The video extensometer license types.
        /// </summary>
        const AppLicenseType Mercury = AppLicenseType.MercuryL | AppLicenseType.MercuryLt | AppLicenseType.MercuryT
                                       | AppLicenseType.MercuryLChain | AppLicenseType.MercuryLStitching;

        /// <summary>
        /// License types that measure with live cameras.
        /// </summary>
        const AppLicenseType Live = AppLicenseType.RT | AppLicenseType.Fensafen | Mercury;

        /// <summary>
        /// License types that create, measure and save projects: Enter works on imported or saved
        /// images, the live types also record.
        /// </summary>
        const AppLicenseType Projects = AppLicenseType.Enter | Live;

        /// <summary>
        /// License types that evaluate an opened project; Viewer only opens and evaluates.
        /// </summary>
        const AppLicenseType Evaluate = Projects | AppLicenseType.Viewer;

        /// <summary>
        /// Limit of a count feature that has no limit: the callers compare counts against the limit
        /// (count &gt;= limit refuses one more, limit &gt; 0 shows the tool).
        /// </summary>
        const int Unlimited = int.MaxValue;

        /// <summary>
        /// The one table of licensed features. A feature is enabled by a row when the license type
        /// has one of the row's license type bits and the modules hold the row's module (None: no
        /// module needed); a count feature then has the row's limit. A feature is enabled by any of
        /// its rows; a feature without a row is never enabled.
        /// </summary>
        static readonly Row[] Table =
        {
            new Row(LicensedBoolFeature.System_LiveCameras, Live),
            new Row(LicensedBoolFeature.System_MultipleLiveCameras, Projects, ModuleLicenseType.Plus),
            new Row(LicensedBoolFeature.System_MultipleLiveCameras, Projects, ModuleLicenseType.ThreeDVideo),
            new Row(LicensedBoolFeature.System_MultipleLiveCameras, AppLicenseType.MercuryLStitching),
            new Row(LicensedBoolFeature.System_StitchedCameras, Projects, ModuleLicenseType.Plus),
            new Row(LicensedBoolFeature.System_StitchedCameras, AppLicenseType.MercuryLStitching),
            new Row(LicensedBoolFeature.System_HighspeedCameras, Live, ModuleLicenseType.Plus),
            new Row(LicensedBoolFeature.System_HighspeedCameras, Live, ModuleLicenseType.Vibrography),

            new Row(LicensedBoolFeature.MainForm_NewProject, Projects),
            new Row(LicensedBoolFeature.MainForm_SaveProject, Projects),
            new Row(LicensedBoolFeature.MainForm_ImportData, AppLicenseType.Enter),
            new Row(LicensedBoolFeature.MainForm_Vibrography, Projects, ModuleLicenseType.Vibrography),
            new Row(LicensedBoolFeature.MainForm_RunTest, Live),
            new Row(LicensedBoolFeature.MainForm_RecomputeTest, AppLicenseType.Enter),
            new Row(LicensedBoolFeature.MainForm_ProjectMgmtFunctions, Projects),
            new Row(LicensedBoolFeature.MainForm_IOPanel, Live),
            new Row(LicensedBoolFeature.MainForm_TestRigFunctions, Live, ModuleLicenseType.TestRig),
            new Row(LicensedBoolFeature.MainForm_ExpressionEditor, Evaluate),
            new Row(LicensedBoolFeature.MainForm_CadFea, Projects, ModuleLicenseType.FullField),
            new Row(LicensedBoolFeature.MainForm_RunFlcTool, Projects, ModuleLicenseType.FullField),
            new Row(LicensedBoolFeature.MainForm_SetMark, Evaluate),
            new Row(LicensedBoolFeature.MainForm_ExportStl, Evaluate, ModuleLicenseType.FullField),
            new Row(LicensedBoolFeature.MainForm_AreaCrossSections, Evaluate, ModuleLicenseType.FullField),
            new Row(LicensedBoolFeature.MainForm_ExtensometerCalibration, Projects),

            new Row(LicensedBoolFeature.SceneForm_CoordSystemAndProbesPanel, Evaluate),
            new Row(LicensedBoolFeature.SceneForm_ParametersPanel, Evaluate, ModuleLicenseType.ThreeDVideo),
            new Row(LicensedBoolFeature.SceneForm_ReferenceLock, Evaluate),
            new Row(LicensedBoolFeature.SceneForm_CoordSystemFreeEdit, Evaluate),
            new Row(LicensedBoolFeature.SceneForm_CameraCalibrationForm, Projects),
            new Row(LicensedBoolFeature.SceneForm_AreaSelection, Evaluate, ModuleLicenseType.FullField),
            new Row(LicensedBoolFeature.SceneForm_PivSelection, Evaluate, ModuleLicenseType.FullField),
            new Row(LicensedBoolFeature.SceneForm_WidthDetection, Evaluate),
            new Row(LicensedBoolFeature.SceneForm_NeckGaugeLength, Evaluate),

            new Row(LicensedBoolFeature.CoordForm_LoadSave, Evaluate),
            new Row(LicensedBoolFeature.CoordForm_PointEdit, Evaluate),
            new Row(LicensedBoolFeature.CoordForm_PlaneOffset, Evaluate),

            new Row(LicensedBoolFeature.SaveComputedData, Projects),
            new Row(LicensedBoolFeature.FullFieldIppEnable, Evaluate, ModuleLicenseType.FullField),
            new Row(LicensedBoolFeature.IxEnablePointDisplacements, Evaluate, ModuleLicenseType.FullField),
            new Row(LicensedBoolFeature.VideoStabilization, Evaluate),

            new Row(LicensedIntFeature.SceneForm_PointProbeMaxCount, Evaluate, ModuleLicenseType.None, Unlimited),
            new Row(LicensedIntFeature.SceneForm_RigidPlaneProbeMaxCount, Evaluate, ModuleLicenseType.ThreeDVideo, Unlimited),
            new Row(LicensedIntFeature.SceneForm_LineProbeMaxCount, Evaluate, ModuleLicenseType.None, Unlimited),
            new Row(LicensedIntFeature.SceneForm_ChainProbeMaxCount, Evaluate, ModuleLicenseType.Plus, Unlimited),
            new Row(LicensedIntFeature.SceneForm_ChainProbeMaxCount, AppLicenseType.MercuryLChain, ModuleLicenseType.None, Unlimited),
            new Row(LicensedIntFeature.SceneForm_PolylineProbeMaxCount, Evaluate, ModuleLicenseType.None, Unlimited),
            new Row(LicensedIntFeature.SceneForm_ForceGaugeMaxCount, Evaluate, ModuleLicenseType.None, Unlimited),
            new Row(LicensedIntFeature.SceneForm_StrainGaugeMaxCount, Evaluate, ModuleLicenseType.None, Unlimited),
            new Row(LicensedIntFeature.SceneForm_PointGroupMaxCount, Evaluate, ModuleLicenseType.None, Unlimited),
            new Row(LicensedIntFeature.SceneForm_NeckGaugeMaxCount, Evaluate, ModuleLicenseType.None, Unlimited),
            new Row(LicensedIntFeature.SceneForm_CrackProbeMaxCount, Evaluate, ModuleLicenseType.FullField, Unlimited),
            new Row(LicensedIntFeature.PairedProbeMaxNum, Evaluate, ModuleLicenseType.None, Unlimited),
            new Row(LicensedIntFeature.AveragingProbeMaxNum, Evaluate, ModuleLicenseType.None, Unlimited),
            new Row(LicensedIntFeature.MotionRemoval, Evaluate, ModuleLicenseType.ThreeDVideo, Unlimited),
        };

        private AppLicenseType _license = AppLicenseType.None;
        private ModuleLicenseType _modules = ModuleLicenseType.None;

        /// <summary>
        /// Called from RegistrationManager with the types of the loaded license.
        /// </summary>
        public void Initialize(AppLicenseType license, ModuleLicenseType modules)
        {
            // A license type that takes no modules (Viewer) ignores any it is given.
            if (Enum.IsDefined(typeof(AppLicenseType), license) && !license.AllowLicModuleCombination())
            {
                modules = ModuleLicenseType.None;
            }

            // The Enter module adds the Enter license's functions to another license type.
            if ((modules & ModuleLicenseType.Enter) != 0)
            {
                license |= AppLicenseType.Enter;
            }

            _license = license;
            _modules = modules;
        }

        public bool GetFeatureBool(LicensedBoolFeature licensedBoolFeature)
        {
            return Table.Any(row => row.Feature.Equals(licensedBoolFeature) && row.IsEnabledBy(_license, _modules));
        }

        /// <summary>
        /// The limit of an enabled count feature (int.MaxValue for no limit); 0 when it is not enabled.
        /// </summary>
        public int GetFeatureInt(LicensedIntFeature licensedIntFeature)
        {
            var limits = Table.Where(row => row.Feature.Equals(licensedIntFeature) && row.IsEnabledBy(_license, _modules))
                              .Select(row => row.Limit).ToList();
            if (limits.Count == 0)
            {
                return 0;
            }

            return limits.Max();
        }

        private struct Row
        {
            public readonly Enum Feature;
            private readonly AppLicenseType _licenseTypes;
            private readonly ModuleLicenseType _module;
            public readonly int Limit;

            public Row(LicensedBoolFeature feature, AppLicenseType licenseTypes, ModuleLicenseType module = ModuleLicenseType.None)
                : this(feature, licenseTypes, module, 1)
            {
            }

            public Row(LicensedIntFeature feature, AppLicenseType licenseTypes, ModuleLicenseType module, int limit)
                : this((Enum)feature, licenseTypes, module, limit)
            {
            }

            private Row(Enum feature, AppLicenseType licenseTypes, ModuleLicenseType module, int limit)
            {
                Feature = feature;
                _licenseTypes = licenseTypes;
                _module = module;
                Limit = limit;
            }

            public bool IsEnabledBy(AppLicenseType license, ModuleLicenseType modules)
            {
                return (license & _licenseTypes) != 0 && (modules & _module) == _module;
            }
        }
    }
}
