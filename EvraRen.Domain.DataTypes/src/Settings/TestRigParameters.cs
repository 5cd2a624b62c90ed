/*
 * Holds the selected test rig, the sensor, input and port parameter objects, and the sampling
 * rate. The constructor starts with no rig selected and a new object for each group. The rate
 * starts at 100 Hz from its field initializer. IsControllableTestRigActive is derived from the
 * selected rig type.
 */
using System;
using System.ComponentModel;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using EvraRen.Utilities.InputOutputHelper;
using EvraRen.Domain.Testers;

namespace EvraRen.Domain.DataTypes.Settings
{
    public class TestRigParameters : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Set by the initializer, not the constructor; the setter below accepts only values above
        /// zero.
        /// </summary>
        private int _samplingRateHz = 100;

        public TestRigParameters()
        {
            ActiveTestRig = TestRigType.None;
            ActiveSensors = new ActiveSensors();
            DoliEdcParameters = new DoliEdcParameters();
            AnalogInputParameters = new AnalogInputParameters();
            DigitalInputComPortParameters = new ComDataParameters();
        }

        /// <summary>
        /// Gets or sets the type of the active test rig.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "activeTestRig")]
        [LocalizedDescription(ResourceType.Settings, "activeTestRigDesc")]
        public TestRigType ActiveTestRig { get; set; }

        /// <summary>
        /// Edited as an expandable node in a property grid.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "activeSensors")]
        [LocalizedDescription(ResourceType.Settings, "activeSensorsDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ActiveSensors ActiveSensors { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "doliEdc")]
        [LocalizedDescription(ResourceType.Settings, "doliEdcDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public DoliEdcParameters DoliEdcParameters { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "analogInputParams")]
        [LocalizedDescription(ResourceType.Settings, "analogInputParamsDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public AnalogInputParameters AnalogInputParameters { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "testGmbhComPort")]
        [LocalizedDescription(ResourceType.Settings, "testGmbhComPortDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ComDataParameters DigitalInputComPortParameters { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "samplingRateHz")]
        [LocalizedDescription(ResourceType.Settings, "samplingRateHzDesc")]
        public int SamplingRateHz
        {
            get { return _samplingRateHz; }
            set
            {
                // Zero or negative rates throw a plain ArgumentException, not the
                // ArgumentOutOfRangeException used by the other settings classes, so callers that
                // catch the narrower type will not catch this one.
                if (value <= 0)
                {
                    throw new ArgumentException("Value must be greater than zero");
                }
                _samplingRateHz = value;
            }
        }

        [Browsable(false)]
        public bool IsControllableTestRigActive
        {
            // True for exactly the two rig types listed; with the default None it is false.
            get { return ActiveTestRig == TestRigType.TiraTest2300 || ActiveTestRig == TestRigType.LabSystem; }
        }
    }
}
