/*
 * Holds the octave analysis settings: the first nominal center, the highest allowed center and the
 * octave fraction. Each setter checks its value, and the two center setters check against each
 * other, so any assignment that would make FirstNominalCenter exceed MaxAllowedCenter throws.
 * SetDefaults runs from the constructor, and as the OnDeserializing callback it also runs before a
 * data contract deserializer fills the fields, so any element missing from stored data keeps its
 * default. The data members are the private fields, so values read from stored data are written
 * straight into them and skip the setter checks.
 */
using System;
using System.Runtime.Serialization;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Settings
{
    [DataContract]
    public class OctaveAnalysisParameters : MemberwiseEqualityAndClonableObject
    {
        public OctaveAnalysisParameters()
        {
            SetDefaults(default(StreamingContext));
        }

        [DataMember(IsRequired = false, Name = "FirstNominalCenter")]
        private double _firstNominalCenter;

        [LocalizedDisplayName(ResourceType.Settings, "firstNominalCenter")]
        [LocalizedDescription(ResourceType.Settings, "firstNominalCenterDesc")]
        public double FirstNominalCenter
        {
            get { return _firstNominalCenter; }
            set
            {
                // Zero and the current maximum itself are allowed; with a maximum of 20000, a
                // value of 25000 or -1 throws.
                if (value < 0 || value > _maxAllowedCenter)
                {
                    throw new ArgumentException("Value must be positive and lower that of maximum allowed center.");
                }

                _firstNominalCenter = value;
            }
        }

        [DataMember(IsRequired = false, Name = "MaxAllowedCenter")]
        private double _maxAllowedCenter;

        [LocalizedDisplayName(ResourceType.Settings, "maxAllowedCenter")]
        [LocalizedDescription(ResourceType.Settings, "maxAllowedCenterDesc")]
        public double MaxAllowedCenter
        {
            get { return _maxAllowedCenter; }
            set
            {
                // Equal to the first center is allowed; only a smaller value throws.
                if (value < _firstNominalCenter)
                {
                    throw new ArgumentException("Value must be higher than that of first nominal center.");
                }

                _maxAllowedCenter = value;
            }
        }

        [DataMember(IsRequired = false, Name = "OctaveFraction")]
        private int _octaveFraction;

        [LocalizedDisplayName(ResourceType.Settings, "octaveFraction")]
        [LocalizedDescription(ResourceType.Settings, "octaveFractionDesc")]
        public int OctaveFraction
        {
            get { return _octaveFraction; }
            set
            {
                // Zero and negative values throw; 1 is the smallest allowed fraction.
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException(Properties.Settings.octaveFraction, Properties.Settings.valueLargerThanZeroMsg);
                }

                _octaveFraction = value;
            }
        }

        [OnDeserializing]
        private void SetDefaults(StreamingContext context)
        {
            // Order matters here: on a new object both fields are 0, so MaxAllowedCenter = 20000
            // passes its check (20000 ≥ 0) and then FirstNominalCenter = 10 passes (10 ≤ 20000);
            // setting the first center first would test 10 against a maximum of 0 and throw.
            MaxAllowedCenter = 20000;
            FirstNominalCenter = 10;
            OctaveFraction = 1;
        }
    }
}
