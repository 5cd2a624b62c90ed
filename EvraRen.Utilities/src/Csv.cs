using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace EvraRen.Utilities
{
    public enum CsvFieldSeparator
    {
        [Description(";")] Semicolon = 0,
        [Description(",")] Comma,
        [Description("Tab")] Tab,
        [Description("Space")] Space
    }

    public enum DecimalSeparator
    {
        [Description(".")] Point = 0,
        [Description(",")] Comma
    }

    /// <summary>
    /// Formats and parses CSV lines. Fields holding the separator, a quote or a line break are
    /// quoted, with inner quotes doubled.
    /// </summary>
    public class CsvFormatter
    {
        private CultureInfo _savedCulture;

        public CsvFieldSeparator FieldSeparator { get; set; }

        public DecimalSeparator DecimalSeparator { get; set; }

        internal char FieldSeparatorChar
        {
            get
            {
                switch (FieldSeparator)
                {
                    case CsvFieldSeparator.Comma: return ',';
                    case CsvFieldSeparator.Tab: return '\t';
                    case CsvFieldSeparator.Space: return ' ';
                    default: return ';';
                }
            }
        }

        /// <summary>
        /// Makes numbers written on this thread use <see cref="DecimalSeparator"/>, until
        /// <see cref="RestoreDecimalSeparator"/>.
        /// </summary>
        public void ApplyDecimalSeparator()
        {
            _savedCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = DecimalSeparator == DecimalSeparator.Comma ? StringConversions.CommaInfo : StringConversions.PointInfo;
        }

        public void RestoreDecimalSeparator()
        {
            if (_savedCulture == null) return;
            Thread.CurrentThread.CurrentCulture = _savedCulture;
            _savedCulture = null;
        }

        internal string FormatFields(IEnumerable<string> fields)
        {
            var separator = FieldSeparatorChar;
            return string.Join(separator.ToString(), fields.Select(field => Quote(field ?? string.Empty, separator)));
        }

        /// <summary>
        /// Splits a line into fields; a quoted field keeps its separators.
        /// </summary>
        internal string[] ParseFields(string line)
        {
            var separator = FieldSeparatorChar;
            var fields = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                var c = line[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < line.Length && line[i + 1] == '"') field.Append(line[++i]);
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == separator)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else field.Append(c);
            }
            fields.Add(field.ToString());
            return fields.ToArray();
        }

        private static string Quote(string field, char separator)
        {
            if (field.IndexOf(separator) < 0 && field.IndexOfAny(new[] { '"', '\r', '\n' }) < 0)
                return field;
            return "\"" + field.Replace("\"", "\"\"") + "\"";
        }
    }

    /// <summary>
    /// Writes CSV rows to a file.
    /// </summary>
    public sealed class CsvStreamExporter : IDisposable
    {
        private readonly StreamWriter _writer;
        private readonly CsvFormatter _formatter;
        private bool _atLineStart = true;

        public CsvStreamExporter(string filePath, CsvFormatter formatter)
        {
            if (formatter == null) throw new ArgumentNullException("formatter");
            _formatter = formatter;
            _writer = new StreamWriter(filePath, false, Encoding.UTF8);
        }

        /// <summary>
        /// Writes the fields; with <paramref name="endLine"/> false the row goes on with the next
        /// export.
        /// </summary>
        public void Export(IEnumerable<string> fields, bool endLine = true)
        {
            if (!_atLineStart) _writer.Write(_formatter.FieldSeparatorChar);
            _writer.Write(_formatter.FormatFields(fields));
            if (endLine) _writer.WriteLine();
            _atLineStart = endLine;
        }

        /// <summary>
        /// Writes numbers in the current culture; a null is an empty field.
        /// </summary>
        public void Export(IEnumerable<double?> values, bool endLine = true)
        {
            Export(values.Select(value => value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty), endLine);
        }

        public void Dispose()
        {
            _writer.Dispose();
        }
    }

    /// <summary>
    /// Reads CSV rows from a file.
    /// </summary>
    public sealed class CsvStreamStringImporter : IDisposable
    {
        private readonly StreamReader _reader;
        private readonly CsvFormatter _formatter;

        public CsvStreamStringImporter(string filePath, CsvFormatter formatter)
        {
            if (formatter == null) throw new ArgumentNullException("formatter");
            _formatter = formatter;
            _reader = new StreamReader(filePath, Encoding.UTF8, true);
        }

        /// <summary>
        /// The fields of the next line, trimmed; null at the end of the file.
        /// </summary>
        public string[] ParseLineTrimmed()
        {
            var line = _reader.ReadLine();
            return line == null ? null : _formatter.ParseFields(line).Select(field => field.Trim()).ToArray();
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
