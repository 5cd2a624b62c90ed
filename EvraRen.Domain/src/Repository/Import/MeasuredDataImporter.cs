/*
 * Loads one column of numbers from a CSV file and writes them, stretched or squeezed to fit, into
 * one measured quantity across a range of frames in a frame storage. LoadCsvFile must run first,
 * because it fills YValues. ImportData checks YValues and then samples it with a linear index
 * mapping that rounds to the nearest imported row. Frames outside the chosen range have the
 * quantity cleared to null, and imported NaN values are stored as null too. Bad arguments are
 * reported through MeasuredDataImporterException with localized messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.Properties;
using EvraRen.Utilities;

namespace EvraRen.Domain.Repository.Import
{
    public class MeasuredDataImporterException : Exception
    {
        public MeasuredDataImporterException(string message) : base(message)
        {
        }
    }

    public class MeasuredDataImporter
    {
        private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IFrameStorage _frameStorage;
        private readonly MeasuredQuantityType _measuredDataType;

        public MeasuredDataImporter(IFrameStorage frameStorage, MeasuredQuantityType measuredDataType)
        {
            _frameStorage = frameStorage;
            _measuredDataType = measuredDataType;
        }

        public double[] XValues
        {
            get
            {
                // X values are just the row positions of the loaded values. For example, three Y
                // values give 0.0, 1.0 and 2.0. The property is null until a file is loaded.
                return YValues == null ? null : Enumerable.Range(0, YValues.Length).Select(item => 1.0 * item).ToArray();   
            }
        }

        public double[] YValues { get; private set; }

        public void LoadCsvFile(string inputCsvFile, int valueColumnIndex, CsvFormatter csvFormatter)
        {
            var rawValues = new List<double>();
            var hadMissingValues = false;
            var missingColumn = false;
            using (var importer = new CsvStreamStringImporter(inputCsvFile, csvFormatter))
            {
                int lineIndex = 0;
                string[] parsedLine;
                // Reading ends at the first null result from the parser.
                while ((parsedLine = importer.ParseLineTrimmed()) != null)
                {
                    if (parsedLine.Length > valueColumnIndex)
                    {
                        bool validInput;
                        // ConvertToDefault reports success through validInput, and the returned
                        // value is used only when that is true.
                        var value = parsedLine[valueColumnIndex].ConvertToDefault<double>(out validInput);
                        if (validInput)
                        {
                            rawValues.Add(value);
                        }
                        else if (lineIndex > 0)
                        {
                            rawValues.Add(Double.NaN);
                            hadMissingValues = true;
                        }
                    }
                    else
                    {
                        // Lines too short for the column become NaN after the first line, to keep
                        // the row positions.
                        if (lineIndex > 0)
                        {
                            rawValues.Add(Double.NaN);
                        }
                        // This flag is also set for the first line, so a short first line still
                        // logs a warning even though it adds no value.
                        missingColumn = true;
                    }
                    lineIndex++;
                }
            }
            if (hadMissingValues)
            {
                _log.Warn("One of the imported lines is empty or has incorrect format!");
            }
            if (missingColumn)
            {
                _log.Warn("Specified column index is out of range in one of the imported lines!");
            }
            // Replaces any earlier load. The array is empty if no line gave a value.
            YValues = rawValues.ToArray();
        }


        public void ImportData(MeasuredDataImportParams importParams)
        {
            // Null means no file was loaded, and an empty array means the file gave no values.
            if (YValues == null)
            {
                throw new MeasuredDataImporterException(Common.noDataToImport);
            }
            if (YValues.Length == 0)
            {
                throw new MeasuredDataImporterException(Common.noDataToImport);
            }
            if (_frameStorage.Count == 0)
            {
                throw new MeasuredDataImporterException(Common.noDataInStorages);
            }
            // Each range needs at least two points, which also keeps measRange above zero for the
            // division below.
            if (importParams.MeasuredDataStartIndex >= importParams.MeasuredDataEndIndex)
            {
                throw new MeasuredDataImporterException(Common.wrongMeasuredStartAndEnd);
            }
            if (importParams.ImportedDataStartIndex >= importParams.ImportedDataEndIndex)
            {
                throw new MeasuredDataImporterException(Common.wrongImportStartAndEnd);
            }
                        
            int measRange = importParams.MeasuredDataEndIndex - importParams.MeasuredDataStartIndex;
            int impRange = importParams.ImportedDataEndIndex - importParams.ImportedDataStartIndex;

            // mark items with null before and after replaced measurements
            PadByNulls(0, importParams.MeasuredDataStartIndex);
            // This clears frames from MeasuredDataEndIndex onward, but the loop below then
            // overwrites that frame, so only the later frames stay null.
            PadByNulls(importParams.MeasuredDataEndIndex, _frameStorage.Count);

            // Both ends are inclusive, so the first and last measured frames map to the first and
            // last imported rows.
            for (int measIndex = importParams.MeasuredDataStartIndex; measIndex <= importParams.MeasuredDataEndIndex; measIndex++)
            {
                double relPos = 1.0 * (measIndex - importParams.MeasuredDataStartIndex) / measRange;
                // Adding 0.5 before truncating rounds to the nearest row. For example, measured 10
                // to 20 with imported 0 to 5 gives measRange 10 and impRange 5. Frame 12 then has
                // relPos 0.2, and 0.2 * 5 + 0.5 = 1.5 gives row 1, while frame 20 gives row 5.
                var impIndex = importParams.ImportedDataStartIndex + (int) (relPos*impRange + 0.5);
                // Clamping makes an index past the loaded values read the last value, or the first
                // one for negative indexes, instead of throwing. For example, with 4 values, index
                // 6 reads index 3.
                var impValue = YValues[FitYValueIndex(impIndex)];
                // NaN entries from blank or unparsable lines become null, the same marker used for
                // frames outside the range.
                _frameStorage.GetMeasuredData(measIndex).ChangeQuantityValue(_measuredDataType, Double.IsNaN(impValue) ? (double?)null : impValue);
            }
        }

        private void PadByNulls(int fromInclusive, int toExclusive)
        {
            for (int iframe = fromInclusive; iframe < toExclusive; iframe++)
            {
                _frameStorage.GetMeasuredData(iframe).ChangeQuantityValue(_measuredDataType, null);
            }
        }

        private int FitYValueIndex(int testedIndex)
        {
            return Math.Max(0, Math.Min(testedIndex, YValues.Length - 1));
        }
    }
}
