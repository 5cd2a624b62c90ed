/*
 * Reads and writes a CSV file of named 3D points in millimetres, one row per point with columns
 * for the name, X, Y and Z. LoadCsvFile fills PointNames and PointCoordinatesMm as parallel
 * arrays, and SaveCsvFile writes them back with a header row and requires both arrays to be set
 * and of equal length.
 */
using System;
using System.Collections.Generic;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities;

namespace EvraRen.Domain.Repository
{
    public class CoordinatePointsLoader3D
    {
        public string[] PointNames { get; set; }

        public DoublePoint[] PointCoordinatesMm { get; set; }

        /// <summary>
        /// Both properties are replaced only after the whole file has been read, and both arrays
        /// have the same length.
        /// </summary>
        public void LoadCsvFile(string inputCsvFilename)
        {
            var names = new List<string>();
            var coords = new List<DoublePoint>();
            using (var reader = new CsvStreamStringImporter(inputCsvFilename, new CsvFormatter()))
            {
                int lineIndex = 0;
                string[] line;
                while ((line = reader.ParseLineTrimmed()) != null)
                {
                    // Counts every parsed line, including skipped ones, so only the first line is
                    // treated as the header.
                    lineIndex++;
                    // Rows with fewer than four fields are dropped silently, and fields after the
                    // fourth are ignored.
                    if ((lineIndex == 1) || (line.Length < 4))
                    {
                        continue;
                    }
                    var pt = new DoublePoint(line[1].ConvertToNullable<double>(), line[2].ConvertToNullable<double>(), line[3].ConvertToNullable<double>());
                    names.Add(line[0]);
                    coords.Add(pt);
                }
            }
            PointNames = names.ToArray();
            PointCoordinatesMm = coords.ToArray();
        }

        public void SaveCsvFile(string outputCsvFilename)
        {
            if (PointNames == null)
            {
                throw new InvalidOperationException("PointNames cannot be null!");
            }
            if (PointCoordinatesMm == null)
            {
                throw new InvalidOperationException("PointCoordinatesMm cannot be null!");
            }
            if (PointNames.Length != PointCoordinatesMm.Length)
            {
                throw new ArgumentException("The length of PointNames and PointCoordinatesMm must be the same.");
            }
            using (var exporter = new CsvStreamExporter(outputCsvFilename, new CsvFormatter()))
            {
                exporter.Export(new []{ "Name", "X [mm]", "Y [mm]", "Z [mm]" }, true);
                for (int i = 0; i < PointNames.Length; i++)
                {
                    string name = PointNames[i];
                    DoublePoint pt = PointCoordinatesMm[i];
                    // An invalid point is written with three empty coordinate fields but keeps its
                    // name.
                    string xStr = pt.IsValid ? pt.X.ToStringWithPoint() : string.Empty;
                    string yStr = pt.IsValid ? pt.Y.ToStringWithPoint() : string.Empty;
                    string zStr = pt.IsValid ? pt.Z.ToStringWithPoint() : string.Empty;
                    exporter.Export(new []{ name, xStr, yStr, zStr }, true);
                }
            }
        }
    }
}
