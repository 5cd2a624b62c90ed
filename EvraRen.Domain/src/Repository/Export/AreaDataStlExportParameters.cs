/*
 * Carries the single STL export choice, whether to write binary output, shown with localized text
 * and a yes/no converter.
 */
using System.ComponentModel;
using EvraRen.Utilities;

namespace EvraRen.Domain.Repository.Export
{
    public class AreaDataStlExportParameters
    {
        [LocalizedDisplayName("binary")]
        [LocalizedDescription("binaryDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool Binary { get; set; }
    }
}
