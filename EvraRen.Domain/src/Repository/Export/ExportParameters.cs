using EvraRen.Utilities;
using System.ComponentModel;
using EvraRen.Domain.Properties;

namespace EvraRen.Domain.Repository.Export
{
    /// <summary>
    /// Base class for any kind of CSV export parameters.
    /// </summary>
    public abstract class CsvExportParametersBase
    {
        /// <summary>
        /// Gets or sets the field separator.
        /// </summary>
        [LocalizedDisplayName("fieldSeparator")]
        [LocalizedDescription("fieldSeparatorDesc")]
        public CsvFieldSeparator FieldSeparator { get; set; }

        /// <summary>
        /// Gets or sets the decimal separator.
        /// </summary>
        [LocalizedDisplayName("decimalSeparator")]
        [LocalizedDescription("decimalSeparatorDesc")]
        public DecimalSeparator DecimalSeparator { get; set; }
    }

    /// <summary>
    /// Parameters for the CSV export of graph data.
    /// </summary>
    public class GraphDataCsvExportParameters : CsvExportParametersBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GraphDataCsvExportParameters"/> class.
        /// </summary>
        public GraphDataCsvExportParameters()
        {
            // Exports default to the active comparison range only.
            this.SelectedRangeOnly = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to export only the active comparison range.
        /// </summary>
        [LocalizedDisplayName("selectedRangeOnly")]
        [LocalizedDescription("selectedRangeOnlyDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool SelectedRangeOnly { get; set; }
    }
}
