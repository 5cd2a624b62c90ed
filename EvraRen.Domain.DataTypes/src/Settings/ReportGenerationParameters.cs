/*
 * Holds report settings: a header logo path and whether project notes are included. It has no data
 * contract attributes. The constructor starts with an empty path and notes included.
 */
using System.ComponentModel;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.DataTypes.Settings
{
    public class ReportGenerationParameters : MemberwiseEqualityAndClonableObject
    {
        public ReportGenerationParameters()
        {
            // Empty rather than null, so readers of HeaderLogoPath get a string by default.
            HeaderLogoPath = string.Empty;
            IncludeProjectNotes = true;
        }

        [LocalizedDisplayName(ResourceType.Settings, "headerLogoPath")]
        [LocalizedDescription(ResourceType.Settings, "headerLogoPathDesc")]
        public string HeaderLogoPath { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "includeProjectNotes")]
        [LocalizedDescription(ResourceType.Settings, "includeProjectNotesDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool IncludeProjectNotes { get; set; }
    }
}
