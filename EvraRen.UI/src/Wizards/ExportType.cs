namespace EvraRen.UI.Wizards
{
    /// <summary>
    /// Lists the different data export types supported by GeneralPage
    /// </summary>
    public enum ExportType
    {
        /// <summary>
        /// Members take implicit values 0 to 4, so reordering changes stored numbers.
        /// </summary>
        GraphData,
        AreaData,
        STLData,
        VTKData,
        ProjectData
    }
}
