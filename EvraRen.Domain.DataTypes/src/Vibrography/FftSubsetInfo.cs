namespace EvraRen.Domain.DataTypes.Vibrography
{
    using EvraRen.Utilities;
    using System.Collections.Generic;

    /// <summary>
    /// Represents information about specific subset of <see cref="SignalParams"/>.
    /// </summary>
    public class FftSubsetInfo : ICsvExportable
    {
        /**************************************************************************/
        /// <summary>
        /// Initializes a new instance of the <see cref="FftSubsetInfo"/> class.
        /// </summary>
        /// <param name="excitationFreqStart">Computed excitationFrequency at the beginning of the subset.</param>
        /// <param name="excitationFreqEnd">Computed excitationFrequency at the ending of the subset.</param>
        /// <param name="timestampStart">Timestamp at the beginning of the subset.</param>
        /// <param name="timestampEnd">Timestamp at the ending of the subset.</param>
        public FftSubsetInfo(double? excitationFreqStart, double? excitationFreqEnd, double timestampStart, double timestampEnd)
        {
            // Excitation frequencies are optional; timestamps are always present and serve as the
            // fallback for GetAverageInfoValue.
            ExcitationFreqStart = excitationFreqStart;
            ExcitationFreqEnd = excitationFreqEnd;
            TimestampSecStart = timestampStart;
            TimestampSecEnd = timestampEnd;
        }

        /**************************************************************************/
        /// <summary>
        /// Gets the computed excitationFrequency at the beginning of the subset.
        /// </summary>
        public double? ExcitationFreqStart { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets the computed excitationFrequency at the ending of the subset.
        /// </summary>
        public double? ExcitationFreqEnd { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Gets the timestamp at the beginning of the subset.
        /// </summary>
        public double TimestampSecStart { get; private set; }
        /**************************************************************************/
        /// <summary>
        /// Gets the timestamp at the ending of the subset.
        /// </summary>
        public double TimestampSecEnd { get; private set; }

        /**************************************************************************/
        /// <summary>
        /// Extracts the CSV headers of object.
        /// </summary>
        /// <returns>IEnumerable of strings with CSV headers.</returns>
        public IEnumerable<string> ExtractCsvHeaders()
        {
            // The instance headers delegate to the static list so both column lists stay
            // identical.
            return ExtractCsvHeadersStatic();
        }

        /**************************************************************************/
        /// <summary>
        /// Extracts the CSV values of object.
        /// </summary>
        /// <returns>IEnumerable of strings with CSV values.</returns>
        public IEnumerable<string> ExtractCsvValues()
        {
            // Column order must match ExtractCsvHeadersStatic; a missing excitation frequency is
            // written as an empty cell so the row keeps four columns.
            return new[] 
                       {
                           this.TimestampSecStart.ToStringWithPoint(),
                           this.TimestampSecEnd.ToStringWithPoint(),
                           this.ExcitationFreqStart.HasValue ? this.ExcitationFreqStart.Value.ToStringWithPoint() : string.Empty,
                           this.ExcitationFreqEnd.HasValue ? this.ExcitationFreqEnd.Value.ToStringWithPoint() : string.Empty
                       };
        }

        /**************************************************************************/
        /// <summary>
        /// Extracts the CSV headers.
        /// </summary>
        /// <returns>IEnumerable of strings with headers.</returns>
        public static IEnumerable<string> ExtractCsvHeadersStatic()
        {
            return new[] 
                       {
                          "Time at start [s]",
                          "Time at end [s]",
                          "Excitation frequency at start [Hz]",
                          "Excitation frequency at end [Hz]"
                       };
        }

        /**************************************************************************/
        /// <summary>
        /// Gets the average subset value according to present information.
        /// </summary>
        public double GetAverageInfoValue()
        {
            // Both ends must be present to use frequency; if either is missing the timestamp
            // midpoint is used, so the result's unit (Hz or seconds) depends on the data.
            if(this.ExcitationFreqStart.HasValue && this.ExcitationFreqEnd.HasValue)
            {
                // Midpoint of the excitation frequency range, e.g. 10 and 20 Hz give 15.
                return (this.ExcitationFreqEnd.Value + this.ExcitationFreqStart.Value) / 2;
            }
            else
            {
                return (this.TimestampSecEnd + this.TimestampSecStart) / 2;
            }
        }
    }
}
