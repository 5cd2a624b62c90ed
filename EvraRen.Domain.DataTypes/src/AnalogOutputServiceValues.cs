/*
 * Holds eight analog output channels, A to H, as AnalogOutputValue objects with channel numbers 0
 * to 7, and keeps all eight non-null after both construction and deserialization. Through the
 * ServiceValuesBase overrides, callers read the eight graph data series identifiers or replace
 * them in the fixed order A to H. Replacing them swaps only each channel's Value and keeps its
 * channel number and ranges.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.DataTypes
{
    [DataContract]
    public class AnalogOutputServiceValues : ServiceValuesBase
    {
        public AnalogOutputServiceValues()
        {
            // A takes channel number 0 from the AnalogOutputValue constructor, so only B to H set
            // it here.
            A = new AnalogOutputValue();
            B = new AnalogOutputValue { ChannelNumber = 1 };
            C = new AnalogOutputValue { ChannelNumber = 2 };
            D = new AnalogOutputValue { ChannelNumber = 3 };
            E = new AnalogOutputValue { ChannelNumber = 4 };
            F = new AnalogOutputValue { ChannelNumber = 5 };
            G = new AnalogOutputValue { ChannelNumber = 6 };
            H = new AnalogOutputValue { ChannelNumber = 7 };
        }

        [DataMember]
        public AnalogOutputValue A { get; set; }

        [DataMember]
        public AnalogOutputValue B { get; set; }

        [DataMember]
        public AnalogOutputValue C { get; set; }

        [DataMember]
        public AnalogOutputValue D { get; set; }

        [DataMember]
        public AnalogOutputValue E { get; set; }

        [DataMember]
        public AnalogOutputValue F { get; set; }

        [DataMember]
        public AnalogOutputValue G { get; set; }

        [DataMember]
        public AnalogOutputValue H { get; set; }

        /// <summary>
        /// DataContractSerializer does not run the constructor, so a channel missing from the
        /// stream would stay null. This restores the channel with its matching channel number.
        /// </summary>
        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            if (A == null)
                A = new AnalogOutputValue();

            if (B == null)
                B = new AnalogOutputValue { ChannelNumber = 1 };

            if (C == null)
                C = new AnalogOutputValue { ChannelNumber = 2 };

            if (D == null)
                D = new AnalogOutputValue { ChannelNumber = 3 };

            if (E == null)
                E = new AnalogOutputValue { ChannelNumber = 4 };

            if (F == null)
                F = new AnalogOutputValue { ChannelNumber = 5 };

            if (G == null)
                G = new AnalogOutputValue { ChannelNumber = 6 };

            if (H == null)
                H = new AnalogOutputValue { ChannelNumber = 7 };
        }

        public override GraphDataSeriesIdentifier[] GetAllValues()
        {
            // Index order A to H matches SetAllValues. The identifier objects themselves are
            // returned, not copies.
            return new[] { A.Value, B.Value, C.Value, D.Value, E.Value, F.Value, G.Value, H.Value };
        }

        public override void SetAllValues(GraphDataSeriesIdentifier[] values)
        {
            // The array needs at least eight entries, or an IndexOutOfRangeException is thrown
            // partway through. Each entry is cloned so this instance never shares an identifier
            // with the caller.
            A.Value = (GraphDataSeriesIdentifier)values[0].Clone();
            B.Value = (GraphDataSeriesIdentifier)values[1].Clone();
            C.Value = (GraphDataSeriesIdentifier)values[2].Clone();
            D.Value = (GraphDataSeriesIdentifier)values[3].Clone();
            E.Value = (GraphDataSeriesIdentifier)values[4].Clone();
            F.Value = (GraphDataSeriesIdentifier)values[5].Clone();
            G.Value = (GraphDataSeriesIdentifier)values[6].Clone();
            H.Value = (GraphDataSeriesIdentifier)values[7].Clone();
        }

        public IReadOnlyList<AnalogOutputValue> GetAllAnalogValues()
        {
            // Returns the live channel objects, so edits through the list change this instance.
            return new[] { A, B, C, D, E, F, G, H };
        }
    }
}
