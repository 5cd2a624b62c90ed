using System.Collections.Generic;
using System.IO;

namespace EvraRen.Utilities
{
    /// <summary>
    /// Data saved to and loaded from a binary stream in a fixed layout.
    /// </summary>
    public interface IBinaryExportable
    {
        void SaveData(BinaryWriter writer);

        void LoadData(BinaryReader reader, bool useLegacyFormat);
    }

    /// <summary>
    /// Data written as CSV columns; headers and values come in the same order.
    /// </summary>
    public interface ICsvExportable
    {
        IEnumerable<string> ExtractCsvHeaders();

        IEnumerable<string> ExtractCsvValues();
    }
}
