/*
 * Holds two display-localized string settings, an examples URL and a local examples path, which
 * the constructor sets to empty strings so neither is null until a caller assigns one.
 */
using System;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Settings
{
    public class ExamplesSettings : MemberwiseEqualityAndClonableObject
    {
        public ExamplesSettings()
        {
            Url = string.Empty;
            ExamplesLocalPath = string.Empty;
        }

        [LocalizedDisplayName(ResourceType.Settings, "ExampleUrl")]
        [LocalizedDescription(ResourceType.Settings, "ExampleUrlDesc")]
        public String Url { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "ExamplesLocalPath")]
        [LocalizedDescription(ResourceType.Settings, "ExamplesLocalPathDesc")]
        public String ExamplesLocalPath { get; set; }
    }
}
