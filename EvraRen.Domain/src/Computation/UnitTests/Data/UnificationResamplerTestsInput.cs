/*
 * Data contracts that let DataContractSerializer read resampler test input XML without a
 * namespace. Points are stored as SerializablePointD elements with X and Y, and are exposed as a
 * PointD array that is rebuilt on every Dataset access.
 */
using System.Linq;
using System.Runtime.Serialization;
using SharedCvTypes;

namespace EvraRen.Domain.Computation.UnitTests.Data
{
    [DataContract(Name = "PointD", Namespace = "")]
    internal class SerializablePointD
    {
        [DataMember]
        public double X { get; set; }

        [DataMember]
        public double Y { get; set; }

        public PointD PointD
        {
            get { return new PointD(X, Y); }
        }
    }

    [DataContract(Namespace = "")]
    public class UnificationResamplerTestsInput
    {
        public PointD[] Dataset
        {
            get { return SerializableDataset.Select(p => p.PointD).ToArray(); }
        }
        [DataMember(Name = "Dataset")]
        private SerializablePointD[] SerializableDataset { get; set; }

        [DataMember]
        public UnificationResampler.Interpolation Interpolation { get; set; }

        [DataMember]
        public double Sampling { get; set; }

        [DataMember]
        public double Start { get; set; }

        /// <summary>
        /// Read from an element named "_End" in the XML.
        /// </summary>
        [DataMember(Name = "_End")]
        public double End { get; set; }
    }
}
