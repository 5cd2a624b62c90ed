using EvraRen.Utilities;
using System.ComponentModel;

namespace EvraRen.UI.Windows
{
    /// <summary>
    /// The types of Measured Data import a user can use.
    /// </summary>
    [TypeConverter(typeof(DescriptionEnumConverter))]
    public enum MeasuredDataImportType
    {
        /// <summary>
        /// DescriptionEnumConverter lets the wizard list these by their localized descriptions
        /// instead of member names.
        /// </summary>
        [LocalizedDescription("mdStartAndEnd")]
        StartAndEnd,
        [LocalizedDescription("mdStartAndFrequency")]
        StartAndFrequency,
        [LocalizedDescription("mdEndAndFrequency")]
        EndAndFrequency
    }
}
