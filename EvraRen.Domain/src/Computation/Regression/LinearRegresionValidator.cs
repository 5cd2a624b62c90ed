/*
 * Checks LinearRegressionComputer against stored expectations, with one test case per "*_data.csv"
 * file in a fixed folder. The expected result is deserialized from the matching "*_result.xml"
 * file as a PartialLinearRegressionResult, and the actual result comes from ComputePartial on the
 * loaded points. Both sides are compared as their ToString text.
 */
using System.Linq;
using EvraRen.Domain.Computation.Regression.CodeValidation;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace EvraRen.Domain.Computation.Regression
{
    public class LinearRegresionValidator : CodeValidator
    {
        private const string _dataFolder = @"z:\EvraRen\Testovani\Domain\Computation\LinearRegression\";
        private readonly string[] _dataFiles;
        private readonly string[] _resultFiles;

        public LinearRegresionValidator()
        {
            // Both lists are sorted by name so that index i pairs the i-th data file with the i-th
            // result file. This requires exactly one result file per data file, with names that
            // sort in the same order.
            _dataFiles = Directory.GetFiles(_dataFolder, "*_data.csv").OrderBy(s => s).ToArray();
            _resultFiles = Directory.GetFiles(_dataFolder, "*_result.xml").OrderBy(s => s).ToArray();

        }
        /// <summary>
        /// The count comes from the data files alone, and the same index is then used for the
        /// result files.
        /// </summary>
        protected override int TestCases { get { return _dataFiles.Length; } }
        protected override string GetExpectedResultMessage(int testCaseId)
        {
            var x = new XmlSerializer(typeof(PartialLinearRegressionResult));
            PartialLinearRegressionResult res;
            using (var reader = System.Xml.XmlReader.Create(_resultFiles[testCaseId]))
                res = (PartialLinearRegressionResult)x.Deserialize(reader);
            return res.ToString();
        }
        protected override string CalculateActualResultMessage(int testCaseId)
        {
            var pts = LoadPointsFromCsv(_dataFiles[testCaseId]);
            var comp = new LinearRegressionComputer();
            comp.AddData(pts);

            return comp.ComputePartial().ToString();
        }

        private System.Collections.Generic.List<PointF> LoadPointsFromCsv(string path)
        {
            var ret = new System.Collections.Generic.List<PointF>();
            using (var stream = new StreamReader(path))
            {
                // The first line must be exactly "X;Y", with no spaces or other case.
                if (stream.ReadLine() != "X;Y")
                   throw new System.FormatException("First row must be X;Y");
                while (!stream.EndOfStream)
                {
                    var line = stream.ReadLine();
                    if (line != null)
                    {
                        // Each row is split on ';' and read with float.Parse under the current
                        // culture. Columns beyond the second are ignored, and a row with fewer
                        // than two values throws.
                        var convertedNumbers = line.Split(';').Select(float.Parse).ToArray();
                        var point = new PointF(convertedNumbers[0], convertedNumbers[1]);
                        ret.Add(point);
                    }
                }
            }

            return ret;

        }
    }
}
