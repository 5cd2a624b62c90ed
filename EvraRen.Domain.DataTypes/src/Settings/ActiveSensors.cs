/*
 * Keeps the on/off state of every measured quantity in one enum value, ActiveTypes, and shows the
 * test-rig sensors to a property editor as separate boolean properties. Each boolean getter tests
 * one bit of ActiveTypes, and each setter goes through SetFlag, so the booleans are only views on
 * that single stored value and can never disagree with it. A new instance starts with the bit of
 * every MeasuredQuantityType value set and then clears sensors 3 to 7, so LoadN, PositionMm,
 * ExtensionMm and any other quantities start active.
 */
using System;
using System.ComponentModel;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Settings
{
    public class ActiveSensors : MemberwiseEqualityAndClonableObject
    {
        public ActiveSensors()
        {
            // By default, all sensorTypes are active
            foreach (MeasuredQuantityType value in Enum.GetValues(typeof(MeasuredQuantityType)))
            {
                // ORs in each declared enum value one by one; a zero value adds nothing, and a
                // value whose bits are already set leaves ActiveTypes unchanged.
                ActiveTypes |= value;
            }

            // The current TestRig works only on these axis, so we set it's default value
            SetFlag(MeasuredQuantityType.TestRigSensor3, onNotOff: false);
            SetFlag(MeasuredQuantityType.TestRigSensor4, onNotOff: false);
            SetFlag(MeasuredQuantityType.TestRigSensor5, onNotOff: false);
            SetFlag(MeasuredQuantityType.TestRigSensor6, onNotOff: false);
            SetFlag(MeasuredQuantityType.TestRigSensor7, onNotOff: false);
        }

        /// <summary>
        /// Hidden from the property editor because the boolean properties below already show each
        /// bit of it; it is the only stored state in this class.
        /// </summary>
        [Browsable(false)]
        public MeasuredQuantityType ActiveTypes { get; set; }

        [LocalizedDisplayName(ResourceType.DataTypes, "testRigLoadN")]
        [LocalizedDescription(ResourceType.Settings, "activeSensorsDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool LoadN
        {
            // For a one-bit value such as TestRigLoadN, HasFlag is true exactly when that bit is
            // set in ActiveTypes.
            get { return ActiveTypes.HasFlag(MeasuredQuantityType.TestRigLoadN); }
            set { SetFlag(MeasuredQuantityType.TestRigLoadN, onNotOff: value); }
        }

        [LocalizedDisplayName(ResourceType.DataTypes, "testRigPositionMm")]
        [LocalizedDescription(ResourceType.Settings, "activeSensorsDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool PositionMm
        {
            get { return ActiveTypes.HasFlag(MeasuredQuantityType.TestRigPositionMm); }
            set { SetFlag(MeasuredQuantityType.TestRigPositionMm, onNotOff: value); }
        }

        [LocalizedDisplayName(ResourceType.DataTypes, "testRigExtensionMm")]
        [LocalizedDescription(ResourceType.Settings, "activeSensorsDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool ExtensionMm
        {
            get { return ActiveTypes.HasFlag(MeasuredQuantityType.TestRigExtensionMm); }
            set { SetFlag(MeasuredQuantityType.TestRigExtensionMm, onNotOff: value); }
        }

        [LocalizedDisplayName(ResourceType.DataTypes, "testRigSensor3")]
        [LocalizedDescription(ResourceType.Settings, "activeSensorsDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool Sensor3
        {
            get { return ActiveTypes.HasFlag(MeasuredQuantityType.TestRigSensor3); }
            set { SetFlag(MeasuredQuantityType.TestRigSensor3, onNotOff: value); }
        }

        [LocalizedDisplayName(ResourceType.DataTypes, "testRigSensor4")]
        [LocalizedDescription(ResourceType.Settings, "activeSensorsDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool Sensor4
        {
            get { return ActiveTypes.HasFlag(MeasuredQuantityType.TestRigSensor4); }
            set { SetFlag(MeasuredQuantityType.TestRigSensor4, onNotOff: value); }
        }

        [LocalizedDisplayName(ResourceType.DataTypes, "testRigSensor5")]
        [LocalizedDescription(ResourceType.Settings, "activeSensorsDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool Sensor5
        {
            get { return ActiveTypes.HasFlag(MeasuredQuantityType.TestRigSensor5); }
            set { SetFlag(MeasuredQuantityType.TestRigSensor5, onNotOff: value); }
        }

        [LocalizedDisplayName(ResourceType.DataTypes, "testRigSensor6")]
        [LocalizedDescription(ResourceType.Settings, "activeSensorsDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool Sensor6
        {
            get { return ActiveTypes.HasFlag(MeasuredQuantityType.TestRigSensor6); }
            set { SetFlag(MeasuredQuantityType.TestRigSensor6, onNotOff: value); }
        }

        [LocalizedDisplayName(ResourceType.DataTypes, "testRigSensor7")]
        [LocalizedDescription(ResourceType.Settings, "activeSensorsDesc")]
        [TypeConverter(typeof(ActiveInactiveBooleanConverter))]
        public bool Sensor7
        {
            get { return ActiveTypes.HasFlag(MeasuredQuantityType.TestRigSensor7); }
            set { SetFlag(MeasuredQuantityType.TestRigSensor7, onNotOff: value); }
        }

        /// <summary>
        /// Changes only the bits of type and leaves every other bit as it was; setting a bit that
        /// is already set, or clearing one that is already clear, changes nothing.
        /// </summary>
        private void SetFlag(MeasuredQuantityType type, bool onNotOff)
        {
            if (onNotOff)
            {
                ActiveTypes |= type;
            }
            else // Unset the flag
            {
                // Clears by ANDing with the complement, for example ActiveTypes 1111 and type 0100
                // give 1111 & 1011 = 1011.
                ActiveTypes = ActiveTypes & ~type;
            }
        }
    }
}
