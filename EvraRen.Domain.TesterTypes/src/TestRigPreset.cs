/*
 * A named preset that bundles five test-rig parameter groups and is serialized as a data contract.
 * One hook fills any null group with a default instance; it runs from the constructor and after
 * deserialization, because the serializer bypasses constructors. AssignFrom copies Name and
 * replaces every group with the result of the source group's Clone().
 */
using System;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.Testers
{
    [DataContract]
    public class TestRigPreset : MemberwiseEqualityAndClonableObject, IPreset
    {
        /// <summary>
        /// The name given to every newly constructed preset.
        /// </summary>
        public static string DefaultName = "Default";

        public TestRigPreset()
        {
            Name = DefaultName;
            // Name is set first; the hook then creates all five groups.
            OnValuesDeserialized(new StreamingContext(StreamingContextStates.All));
        }

        #region Constructor support

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // Groups absent from the serialized data stay null until this hook replaces them, so
            // data that lacks a group still loads with defaults.
            if (SpecimenParameters == null)
            {
                SpecimenParameters = new TestRigSpecimenParameters();
            }
            if (GeneralParameters == null)
            {
                GeneralParameters = new TestRigGeneralParams();
            }
            if (PreloadParameters == null)
            {
                PreloadParameters = new TestRigPreloadParams();
            }
            if (CycleParameters == null)
            {
                CycleParameters = new TestRigCycleParams();
            }
            if (ChannelSupervision == null)
            {
                ChannelSupervision = new TestRigChannelSupervision();
            }
        }
        #endregion

        #region Properties
        [DataMember]
        public TestRigSpecimenParameters SpecimenParameters { get; set; }
        [DataMember]
        public TestRigGeneralParams GeneralParameters { get; set; }
        [DataMember]
        public TestRigPreloadParams PreloadParameters { get; set; }
        [DataMember]
        public TestRigCycleParams CycleParameters { get; set; }
        [DataMember]
        public TestRigChannelSupervision ChannelSupervision { get; set; }
        #endregion

        #region IPreset implementation
        public void AssignFrom(IPreset preset)
        {
            // A null argument or any other IPreset type fails the cast and throws.
            var specimenPreset = preset as TestRigPreset;
            if (specimenPreset == null)
            {
                throw new ArgumentException("Only TestRigPreset can be assigned!");
            }

            Name = specimenPreset.Name;
            SpecimenParameters = (TestRigSpecimenParameters)specimenPreset.SpecimenParameters.Clone();
            GeneralParameters = (TestRigGeneralParams) specimenPreset.GeneralParameters.Clone();
            PreloadParameters = (TestRigPreloadParams) specimenPreset.PreloadParameters.Clone();
            CycleParameters = (TestRigCycleParams)specimenPreset.CycleParameters.Clone();
            ChannelSupervision = (TestRigChannelSupervision) specimenPreset.ChannelSupervision.Clone();
        }

        [DataMember]
        public string Name { get; set; }
        #endregion

        public override string ToString()
        {
            // Lets the preset appear by its name wherever it is turned into text.
            return Name;
        }
    }
}
