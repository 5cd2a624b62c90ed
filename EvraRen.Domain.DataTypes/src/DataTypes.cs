using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using GraphDataSeriesIdentifier = EvraRen.Domain.DataTypes.GraphData.GraphDataSeriesIdentifier;
using EvraRen.Domain.DataTypes.Properties;
using EvraRen.Utilities;
using EvraRen.Domain.Testers;
using EvraRen.Domain.DataTypes.GraphData;
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes
{
    [DataContract]
    public class GenericServiceValues : ServiceValuesBase
    {
        /// <summary>
        /// Initializes an instance of the GenericServiceValues class with default values.
        /// </summary>
        public GenericServiceValues()
        {
            // DataContractSerializer does not run constructors, so the same null checks are hooked
            // to OnDeserialized as well; calling them here gives a new instance the same non-null
            // defaults a loaded one gets.
            SetDefaults(new StreamingContext());
        }

        /// <summary>
        /// Gets or sets whether all data values should be transmitted.
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "standardSerialPortSendAll")]
        [LocalizedDescription(ResourceType.Settings, "standardSerialPortSendAllDesc")]
        [TypeConverter(typeof(YesNoBooleanConverter))]
        public bool SendAll { get; set; }
        /// <summary>
        /// Gets or sets the data type to transmit for value A
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "valueA")]
        public GraphDataSeriesIdentifier A { get; set; }

        /// <summary>
        /// Gets or sets the data type to transmit for value B
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "valueB")]
        public GraphDataSeriesIdentifier B { get; set; }

        /// <summary>
        /// Gets or sets the data type to transmit for value C
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "valueC")]
        public GraphDataSeriesIdentifier C { get; set; }

        /// <summary>
        /// Gets or sets the data type to transmit for value D
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "valueD")]
        public GraphDataSeriesIdentifier D { get; set; }

        /// <summary>
        /// Gets or sets the data type to transmit for value E
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "valueE")]
        public GraphDataSeriesIdentifier E { get; set; }

        /// <summary>
        /// Gets or sets the data type to transmit for value F
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "valueF")]
        public GraphDataSeriesIdentifier F { get; set; }

        /// <summary>
        /// Gets or sets the data type to transmit for value G
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "valueG")]
        public GraphDataSeriesIdentifier G { get; set; }

        /// <summary>
        /// Gets or sets the data type to transmit for value H
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "valueH")]
        public GraphDataSeriesIdentifier H { get; set; }

        /// <summary>
        /// Runs after loading saved settings so values missing from older data become empty
        /// identifiers instead of null, which keeps GetAllValues and the series lookup free of null
        /// entries.
        /// </summary>
        [OnDeserialized]
        private void SetDefaults(StreamingContext context)
        {
            if (A == null)
            { A = new GraphDataSeriesIdentifier(); }

            if (B == null)
            { B = new GraphDataSeriesIdentifier(); }

            if (C == null)
            { C = new GraphDataSeriesIdentifier(); }

            if (D == null)
            { D = new GraphDataSeriesIdentifier(); }

            if (E == null)
            { E = new GraphDataSeriesIdentifier(); }

            if (F == null)
            { F = new GraphDataSeriesIdentifier(); }

            if (G == null)
            { G = new GraphDataSeriesIdentifier(); }

            if (H == null)
            { H = new GraphDataSeriesIdentifier(); }
        }

        /// <summary>
        /// The order A to H is the index order SetAllValues expects; the array holds the live
        /// identifiers, not copies.
        /// </summary>
        public override GraphDataSeriesIdentifier[] GetAllValues()
        {
            return new GraphDataSeriesIdentifier[] { A, B, C, D, E, F, G, H };
        }

        /// <summary>
        /// Expects at least eight non-null entries in A to H order; a shorter array throws
        /// IndexOutOfRangeException and a null entry throws NullReferenceException. Each entry is
        /// cloned so later edits to the source array do not change these settings.
        /// </summary>
        public override void SetAllValues(GraphDataSeriesIdentifier[] values)
        {
            A = (GraphDataSeriesIdentifier)values[0].Clone();
            B = (GraphDataSeriesIdentifier)values[1].Clone();
            C = (GraphDataSeriesIdentifier)values[2].Clone();
            D = (GraphDataSeriesIdentifier)values[3].Clone();
            E = (GraphDataSeriesIdentifier)values[4].Clone();
            F = (GraphDataSeriesIdentifier)values[5].Clone();
            G = (GraphDataSeriesIdentifier)values[6].Clone();
            H = (GraphDataSeriesIdentifier)values[7].Clone();
        }
    }

    /// <summary>
    /// Defines service values that handle Doli serial port communication
    /// </summary>
    [DataContract]
    public class DoliSerialServiceValues : ServiceValuesBase
    {
        /// <summary>
        /// Instantiates an instance of the DoliSerialServiceValues
        /// </summary>
        public DoliSerialServiceValues()
        {
            A = new GraphDataSeriesIdentifier();

            B = new GraphDataSeriesIdentifier();

            C = new GraphDataSeriesIdentifier();

            D = new GraphDataSeriesIdentifier();
        }

        /// <summary>
        /// Gets or sets the data type to transmit for value A
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "valueA")]
        public GraphDataSeriesIdentifier A { get; set; }

        /// <summary>
        /// Gets or sets the data type to transmit for value B
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "valueB")]
        public GraphDataSeriesIdentifier B { get; set; }

        /// <summary>
        /// Gets or sets the data type to transmit for value C
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "valueC")]
        public GraphDataSeriesIdentifier C { get; set; }

        /// <summary>
        /// Gets or sets the data type to transmit for value D
        /// </summary>
        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "valueD")]
        public GraphDataSeriesIdentifier D { get; set; }

        /// <summary>
        /// The constructor's initial values are not applied on deserialization, so this restores
        /// any value absent from the saved data.
        /// </summary>
        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            if (A == null)
            { A = new GraphDataSeriesIdentifier(); }

            if (B == null)
            { B = new GraphDataSeriesIdentifier(); }

            if (C == null)
            { C = new GraphDataSeriesIdentifier(); }

            if (D == null)
            { D = new GraphDataSeriesIdentifier(); }
        }

        public override GraphDataSeriesIdentifier[] GetAllValues()
        {
            return new GraphDataSeriesIdentifier[] { A, B, C, D };
        }

        /// <summary>
        /// Expects at least four non-null entries in A to D order; each is cloned so this object
        /// does not share identifiers with the caller.
        /// </summary>
        public override void SetAllValues(GraphDataSeriesIdentifier[] values)
        {
            A = (GraphDataSeriesIdentifier)values[0].Clone();
            B = (GraphDataSeriesIdentifier)values[1].Clone();
            C = (GraphDataSeriesIdentifier)values[2].Clone();
            D = (GraphDataSeriesIdentifier)values[3].Clone();
        }
    }

    [DataContract]
    public class TestRigOutputServiceValues : ServiceValuesBase
    {
        public TestRigOutputServiceValues()
        {
            // Reuses the deserialization hook so a new instance and a loaded one end up with the
            // same non-null A and B.
            OnValuesDeserialized(new StreamingContext());
        }

        [DataMember]
        public TestRigUserValue A { get; set; }

        [DataMember]
        public TestRigUserValue B { get; set; }

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            if(A == null)
            {
                A = new TestRigUserValue();
            }

            if(B == null)
            {
                B = new TestRigUserValue();
            }
        }

        public override GraphDataSeriesIdentifier[] GetAllValues()
        {
            // Relies on A and B and their Value never being null, which the constructors and
            // OnDeserialized hooks keep.
            return new GraphDataSeriesIdentifier[] { A.Value, B.Value };
        }

        public TestRigUserValue[] GetAllTestRigUserValues()
        {
            return new TestRigUserValue[2] { A, B };
        }

        /// <summary>
        /// Only the Value of each user value is replaced; SensorType is kept. Expects at least two
        /// non-null entries.
        /// </summary>
        public override void SetAllValues(GraphDataSeriesIdentifier[] values)
        {
            A.Value = (GraphDataSeriesIdentifier)values[0].Clone();
            B.Value = (GraphDataSeriesIdentifier)values[1].Clone();
        }
    }

    /// <summary>
    /// ExpandableObjectConverter lets the settings editor show SensorType and Value as nested rows
    /// under A and B.
    /// </summary>
    [DataContract]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class TestRigUserValue : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// SensorType is set only here, so a loaded instance whose saved data lacks it keeps the
        /// enum's default value rather than Active.
        /// </summary>
        public TestRigUserValue()
        {
            SensorType = DInSensorType.Active;
            OnValuesDeserialized(new StreamingContext());
        }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "sensorType")]
        [LocalizedDescription(ResourceType.Settings, "sensorTypeDesc")]
        public DInSensorType SensorType { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "value")]
        [LocalizedDescription(ResourceType.Settings, "valueDesc")]
        public GraphDataSeriesIdentifier Value { get; set; }

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            if(Value == null)
            {
                Value = new GraphDataSeriesIdentifier();
            }
        }
    }
    
    [DataContract]
    public class IOServiceOutputValuesStorage : ICloneable
    {
        public IOServiceOutputValuesStorage()
        {
            // Starts empty so Clone, Equals and the lookups can iterate without null checks.
            ServiceValues = new List<ServiceValuesBase>();
        }

        [DataMember]
        public List<ServiceValuesBase> ServiceValues { get; set; }
        
        public object Clone()
        {
            var clone = new IOServiceOutputValuesStorage();
            // Each entry is cloned, so edits to the copy do not reach the original settings.
            clone.ServiceValues = ServiceValues.Select(item => (ServiceValuesBase)item.Clone()).ToList();
            return clone;
        }

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // A saved storage with no list would otherwise leave ServiceValues null, because the
            // constructor is not run on deserialization.
            if (ServiceValues == null)
            {
                ServiceValues = new List<ServiceValuesBase>();
            }
        }

        /// <summary>
        /// Passes the call on to each service entry in list order; the storage itself does no work
        /// here.
        /// </summary>
        internal void SetValuesOnDeserialized()
        {
            foreach (ServiceValuesBase item in ServiceValues)
            {
                item.SetValuesOnDeserialized();
            }
        }

        public override bool Equals(object obj)
        {
            IOServiceOutputValuesStorage other = obj as IOServiceOutputValuesStorage;
            
            // Null?
            if (other == null)
            {
                return false;
            }

            // Equality depends on order: the same services in another order are not equal.
            bool equals = ServiceValues.SequenceEqual(other.ServiceValues);

            return equals;
        }

        public override int GetHashCode()
        {
            // Order-dependent hash to match Equals; e.g. two items with hashes 1 and 2 give
            // (3*5+1)*5+2 = 82. Overflow wraps silently in the default unchecked context.
            int hash = 3;
            foreach (ServiceValuesBase item in ServiceValues)
            {
                hash = (hash * 5) + item.GetHashCode();
            }
            return hash;
        }

        /// <summary>
        /// Gets output values associated with a given serviceId
        /// </summary>
        /// <param name="serviceUniqueId"></param>
        /// <returns>The associated ServiceValuesBase object.  Null if the serviceId doesn't exist.</returns>
        public ServiceValuesBase GetOutputValues(int serviceUniqueId)
        {
            // Returns the first entry with that id; later entries with a duplicate id are never
            // reached.
            foreach (ServiceValuesBase item in ServiceValues)
            {
                if (item.ServiceId == serviceUniqueId)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the serviceId corresponding to a given series name
        /// </summary>
        /// <param name="seriesName">The name of the series</param>
        /// <returns>An array of all service Ids with responses containing the given data series name.</returns>
        public int[] GetAssociatedServiceId(string seriesName)
        {
            // An empty storage or no match gives an empty array, never null.
            List<int> ret = new List<int>();
            foreach (ServiceValuesBase item in ServiceValues)
            {
                if (item is GenericServiceValues)
                {
                    GenericServiceValues vals = item as GenericServiceValues;
                    if (vals.SendAll)
                    {
                        ret.Add(vals.ServiceId);
                        continue;
                    }
                }
                // SendAll makes a generic service match every series name, so its id is added once
                // and the per-value comparison below is skipped for it.
                foreach (GraphDataSeriesIdentifier value in item.GetAllValues())
                {
                    //Handle value names matching here.
                    if (value.ToString() == seriesName)
                    {
                        ret.Add(item.ServiceId);
                        continue;
                    }
                }
            }
            return ret.ToArray();
        }
    }
    #region LocalizationHelperClasses

    /// <summary>
    /// Looks keys up in the resource files of the current UI culture; a missing key makes GetString
    /// return null.
    /// </summary>
    internal static class LocalizationManager
    {
        internal static String GetLocalizedString(ResourceType type, string key)
        {
            switch (type)
            {
                case ResourceType.DataTypes:
                    return Properties.DataTypes.ResourceManager.GetString(key);
                case ResourceType.Settings:
                    return Properties.Settings.ResourceManager.GetString(key);
                default:
                    // Only reached for a ResourceType value not listed above; since it is called
                    // from attribute constructors, the exception surfaces when the attribute is
                    // read through reflection.
                    throw new InvalidOperationException("Invalid resource file type.");
            }
        }
    }

    /// <summary>
    /// Used for marking properties to have a description.  The attribute
    /// will look the description up into the resource file.
    /// </summary>
    internal class LocalizedDescriptionAttribute : DescriptionAttribute
    {

        /// <summary>
        /// The text is fixed when the attribute is created, so it does not follow a later culture
        /// change for an attribute instance already built.
        /// </summary>
        public LocalizedDescriptionAttribute(ResourceType type, string key)
            : base(LocalizationManager.GetLocalizedString(type, key))
        { }

    }

    /// <summary>
    /// Used for marking properties with a display name looked up in the resource file
    /// </summary>
    internal class LocalizedDisplayName : DisplayNameAttribute
    {
        public LocalizedDisplayName(ResourceType type, string key)
            : base(LocalizationManager.GetLocalizedString(type, key))
        { }
    }
    #endregion
    #region TypeConverters

    /// <summary>
    /// Booleanconverter for active or inactive values.
    /// </summary>
    class ActiveInactiveBooleanConverter : CustomBooleanConverter
    {
        /// <summary>
        /// Shows and parses booleans with the localized active and inactive words instead of True
        /// and False.
        /// </summary>
        public ActiveInactiveBooleanConverter()
            : base(Properties.DataTypes.active, Properties.DataTypes.inactive)
        { }
    }
    
    #endregion
}
