/*
 * Holds the user-editable settings for exporting area data to CSV. It adds a choice of data source
 * and a one-file-per-slice switch to the shared CSV parameters, with localized labels and a yes/no
 * converter for editing.
 */
using System.ComponentModel;
using EvraRen.Utilities;

namespace EvraRen.Domain.Repository.Export
{
    public class AreaDataCsvExportParameters : CsvExportParametersBase
    {
        public AreaDataCsvExportParameters()
        {
            // New instances export the selected range by default. OneFilePerSlice keeps the bool
            // default of false.
            SourceType = AreaExportSourceType.SelectedRange;
        }

        [LocalizedDisplayName("sourceType")]
        [LocalizedDescription("sourceTypeDesc")]
        public AreaExportSourceType SourceType  { get; set; }
        
        [LocalizedDisplayName("oneFilePerSlice")]
        [LocalizedDescription("oneFilePerSliceDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool OneFilePerSlice { get; set; }
    }
}
