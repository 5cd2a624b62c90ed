using System.Collections.Generic;

namespace EvraRen.Domain.DataTypes.Primitives
{
    /// <summary>A reference area that gives the header row of its CSV export.</summary>
    public interface ICsvAreaHeaderExportable
    {
        IEnumerable<string> ExtractCsvHeaders();
    }

    /// <summary>A computed area that gives one CSV row per grid point.</summary>
    public interface ICsvAreaValueExportable
    {
        IEnumerable<IEnumerable<string>> ExtractCsvValues();
    }
}
