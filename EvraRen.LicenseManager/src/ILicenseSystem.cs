/*
 * Declares the keys for licensed capabilities: one enum for on/off features and one for
 * integer-valued features such as maximum probe counts. Neither enum sets explicit values, so
 * inserting or reordering members renumbers every later member.
 */
namespace EvraRen.LicenseManager
{
   /// <summary>
   /// Members take 0, 1, 2 and so on in declaration order; for example, System_LiveCameras is 0 and
   /// MainForm_NewProject is 4.
   /// </summary>
   public enum LicensedBoolFeature {
      System_LiveCameras,
      System_MultipleLiveCameras,
      System_StitchedCameras,
      System_HighspeedCameras,

      MainForm_NewProject,
      MainForm_SaveProject,
      MainForm_ImportData,
      MainForm_Vibrography,
      MainForm_RunTest,
      MainForm_RecomputeTest,
      MainForm_ProjectMgmtFunctions,
      MainForm_IOPanel,
      MainForm_TestRigFunctions,
      MainForm_ExpressionEditor,
      MainForm_CadFea,
      MainForm_RunFlcTool,
      MainForm_SetMark,
      MainForm_ExportStl,
      MainForm_AreaCrossSections,
      MainForm_ExtensometerCalibration,

      SceneForm_CoordSystemAndProbesPanel,
      SceneForm_ParametersPanel,
      SceneForm_ReferenceLock,
      SceneForm_CoordSystemFreeEdit,
      SceneForm_CameraCalibrationForm,
      SceneForm_AreaSelection,
      SceneForm_PivSelection,
      SceneForm_WidthDetection,
      SceneForm_NeckGaugeLength,

      CoordForm_LoadSave,
      CoordForm_PointEdit,
      CoordForm_PlaneOffset,

      SaveComputedData,
      BetaFeature,

      FullFieldIppEnable,
      IxEnablePointDisplacements,
      VideoStabilization
   }

   /// <summary>
   /// Numbering restarts at 0 here, so SceneForm_PointProbeMaxCount and System_LiveCameras share
   /// the value 0. Only the enum type tells them apart.
   /// </summary>
   public enum LicensedIntFeature {
      SceneForm_PointProbeMaxCount,
      SceneForm_RigidPlaneProbeMaxCount,
      SceneForm_LineProbeMaxCount,
      SceneForm_ChainProbeMaxCount,
      SceneForm_PolylineProbeMaxCount,
      SceneForm_ForceGaugeMaxCount,
      SceneForm_StrainGaugeMaxCount,
      SceneForm_PointGroupMaxCount,
      SceneForm_NeckGaugeMaxCount,
      SceneForm_CrackProbeMaxCount,
      PairedProbeMaxNum,
      AveragingProbeMaxNum,
      MotionRemoval
   }
}
