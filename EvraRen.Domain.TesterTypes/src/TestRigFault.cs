/*
 * Carries one fault message, serialized as a data contract and set only by the constructor.
 */
using System.Runtime.Serialization;

namespace EvraRen.Domain.Testers
{
    [DataContract]
    public class TestRigFault
    {
        public TestRigFault(string localizedMessage)
        {
            LocalizedMessage = localizedMessage;
        }

        [DataMember]
        public string LocalizedMessage { get; private set; }
    }
}
