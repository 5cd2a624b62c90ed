/*
 * Expected resampler output read from XML: the reference points, reusing SerializablePointD, and
 * the allowed X and Y tolerances.
 */
using System.Linq;
using System.Runtime.Serialization;
using SharedCvTypes;

namespace EvraRen.Domain.Computation.UnitTests.Data
{
    [DataContract(Namespace = "")]
    public class UnificationResamplerTestsOutput
    {
        public PointD[] Dataset
        {
            get { return SerializableDataset.Select(p => p.PointD).ToArray(); }
        }
        [DataMember(Name = "Dataset")]
        private SerializablePointD[] SerializableDataset { get; set; }

        [DataMember]
        public double ToleranceX { get; set; }

        [DataMember]
        public double ToleranceY { get; set; }
    }
}
