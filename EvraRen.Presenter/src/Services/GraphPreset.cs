/*
 * Defines a serializable graph preset: a named list of X/Y series pairs, axis units and
 * categories, and a GraphProperties block with y-scale limits and three annotation settings
 * (series minimum, series maximum, linear regression). Every type is a DataContract, and the
 * deserialization hooks fill in objects and values absent from stored data, so later code can rely
 * on non-null members. LinearRegressionAnnotation links MinValue, MaxValue, IsRelative and Mode:
 * assigning MaxValue parses the text and picks the mode, and switching to relative clamps both
 * limits into 0..1. GraphPreset.AssignFrom copies another preset member by member, and
 * Equals/GetHashCode cover the same stored members.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Presenter.Properties;
using EvraRen.Utilities;

namespace EvraRen.Presenter.Services
{
	/// <summary>
	/// The constructor gives each annotation a fresh instance. OnValuesDeserialized does the same
	/// for any annotation still null after reading, so the three annotation getters are non-null in
	/// both paths.
	/// </summary>
	[DataContract]
	public class GraphProperties : MemberwiseEqualityAndClonableObject
	{
		public GraphProperties()
		{
			SeriesMinimum    = new SeriesMinimumAnnotation();
			SeriesMaximum    = new SeriesMaximumAnnotation();
			LinearRegression = new LinearRegressionAnnotation();
		}

		[DataMember]
		[LocalizedDisplayName("yScaleMinResolution")]
		[LocalizedDescription("yScaleMinResolutionDesc")]
		public double YScaleMinimum	{ get; set; }

		[DataMember]
		[LocalizedDisplayName("yScaleMaxResolution")]
		[LocalizedDescription("yScaleMaxResolutionDesc")]
		public double YScaleMaximum	{ get; set; }

		[DataMember]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[LocalizedDisplayName("graphAnnotationSeriesMaximum")]
		public SeriesMaximumAnnotation SeriesMaximum { get; set; }

		[DataMember]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[LocalizedDisplayName("graphAnnotationSeriesMinimum")]
		public SeriesMinimumAnnotation SeriesMinimum { get; set; }

		[DataMember]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[LocalizedDisplayName("graphAnnotationLinearRegressions")]
		public LinearRegressionAnnotation LinearRegression { get; set; }

		/// <summary>
		/// Runs after all stored members have been applied, so only annotations that the data did
		/// not supply are replaced with defaults.
		/// </summary>
		[OnDeserialized]
		private void OnValuesDeserialized(StreamingContext context)
		{
			// note: Older serialized Version might not have the properties.
			if (SeriesMinimum == null) SeriesMinimum = new SeriesMinimumAnnotation();
			if (SeriesMaximum == null) SeriesMaximum = new SeriesMaximumAnnotation();
			if (LinearRegression == null) LinearRegression = new LinearRegressionAnnotation();
		}
	}

	/// <summary>
	/// KnownType lists the three concrete annotations so the serializer can resolve them wherever
	/// the data declares AnnotationBase. The Label value falls back to the subclass's DefaultLabel.
	/// </summary>
	[DataContract]
	[KnownType(typeof(SeriesMinimumAnnotation))]
	[KnownType(typeof(SeriesMaximumAnnotation))]
	[KnownType(typeof(LinearRegressionAnnotation))]
	public abstract class AnnotationBase : MemberwiseEqualityAndClonableObject
	{
		/// <summary>
		/// The raw backing field is serialized instead of Label, so the stored value is exactly
		/// what the user typed, possibly empty. The default is substituted only when the value is
		/// read.
		/// </summary>
		[DataMember]
		private string	_label;

		[DataMember]
		[LocalizedDisplayName("graphAnnotationEnabled")]
		[LocalizedDescription("graphAnnotationEnabledDesc")]
		public bool		Enabled { get; set; }

		[LocalizedDisplayName("graphAnnotationLabel")]
		[LocalizedDescription("graphAnnotationLabelDesc")]
		public string Label
		{
			// Null, empty and whitespace-only labels all read back as DefaultLabel. For example, "
			// " on a SeriesMinimumAnnotation returns PresenterStrings.min.
			get { return string.IsNullOrEmpty(_label) || string.IsNullOrWhiteSpace(_label) ? DefaultLabel : _label; }
			set { _label = value; }
		}

		/// <summary>
		/// Each concrete annotation supplies its own localized fallback text.
		/// </summary>
		protected abstract string DefaultLabel { get; }
	}

	[DataContract]
	public class SeriesMinimumAnnotation : AnnotationBase
	{
		protected override string DefaultLabel => PresenterStrings.min;
	}

	[DataContract]
	public class SeriesMaximumAnnotation : AnnotationBase
	{
		protected override string DefaultLabel => PresenterStrings.max;
	}

	[DataContract]
	public class LinearRegressionAnnotation : AnnotationBase
	{
		/// <summary>
		/// SetModeAndValidate compares this text ignoring case, so "Auto" also selects automatic
		/// mode.
		/// </summary>
		public const string AutoComputationText = "auto";

		/// <summary>
		/// Kept as text because it holds either a number or AutoComputationText.
		/// </summary>
		private string _maxValue;

		private double _minValue;

		private bool _isRelative;

		/// <summary>
		/// IsRelative is still false here, so 20 and "80" pass the range checks. Assigning MaxValue
		/// "80" already sets Mode to DataRange through SetModeAndValidate; the explicit Mode line
		/// sets the same value again.
		/// </summary>
		public LinearRegressionAnnotation()
		{
			MinValue		= 20;
			MaxValue		= "80";
			Mode			= LinearRegerssionComputationalMode.DataRange;
			SlopeFactor		= 1;
		}

		protected override string DefaultLabel => PresenterStrings.linearRegressionDefaultLabel;

		[DataMember]
		[LocalizedDisplayName("enableYieldStrengthAnalysis")]
		[LocalizedDescription("enableYieldStrengthAnalysisDesc")]
		[TypeConverter(typeof(YesNoBooleanConverter))]
		public bool EnableYieldStrengthAnalysis { get; set; }

		[DataMember]
		[LocalizedDisplayName("linRegressSelectedAxis")]
		[LocalizedDescription("linRegressSelectedAxisDesc")]
		[TypeConverter(typeof(AxisBooleanConverter))]
		public bool XAxisSelectedNotY { get; set; }

		[DataMember]
		[LocalizedDisplayName("linRegressIsRelative")]
		[LocalizedDescription("linRegressIsRelativeDesc")]
		[TypeConverter(typeof(YesNoBooleanConverter))]
		public bool IsRelative
		{
			get { return _isRelative; }
			// The flag is stored first, so the clamped values assigned below pass the
			// relative-range checks. Turning relative on clamps MinValue, and in DataRange mode
			// also MaxValue: the defaults 20 and "80" become 1 and "1". In automatic mode MaxValue
			// holds "auto" and is left untouched. Turning relative off changes nothing.
			set
			{
				_isRelative = value;

				if (!_isRelative) return;

				MinValue = Math.Max(0, Math.Min(1, MinValue));
				if (Mode == LinearRegerssionComputationalMode.DataRange)
				{
					var temp = StringConversions.ConvertTo<double>(MaxValue);
					temp   = Math.Max(0, Math.Min(1, temp));
					MaxValue = temp.ToString(CultureInfo.InvariantCulture);
				}
			}
		} 

		[DataMember]
		[LocalizedDisplayName("linRegressMinimum")]
		[LocalizedDescription("linRegressMinimumDesc")]
		public double MinValue
		{
			get { return _minValue; }
			set
			{
				// Absolute limits are unrestricted. Only relative limits must lie in [0, 1]; for
				// example, 1.5 throws while IsRelative is true.
				if (IsRelative && (value < 0 || value > 1))
				{
					throw new ArgumentOutOfRangeException();
				}
				
				_minValue = value;
			}
		}
		
		[DataMember]
		[LocalizedDisplayName("linRegresMaximum")]
		[LocalizedDescription("linRegresMaximumDesc")]
		public string MaxValue
		{
			get { return _maxValue; }
			set
			{
				// Validation runs before the store, so a rejected value leaves both _maxValue and
				// Mode unchanged. Only the text is kept; the parsed number is not.
				SetModeAndValidate(value);
				_maxValue = value;
			}
		}

		[DataMember]
		[LocalizedDisplayName("linRegressSlopeFactor")]
		[LocalizedDescription("linRegressSlopeFactorDesc")]
		public double SlopeFactor { get; set; }

		/// <summary>
		/// Derived from MaxValue and changed only by SetModeAndValidate or the constructor.
		/// Browsable(false) hides it from property grids, but it is still serialized.
		/// </summary>
		[DataMember]
		[Browsable(false)]
		public LinearRegerssionComputationalMode Mode { get; private set; }

		/// <summary>
		/// Runs before stored members are applied, so "0" acts as a default that a stored MaxValue
		/// overwrites.
		/// </summary>
		[OnDeserializing]
		private void OnValuesDeserializing(StreamingContext context)
		{
			// note: Older serialized Version might not have the properties.
			if (string.IsNullOrEmpty(MaxValue)) MaxValue = "0";
		}

		[OnDeserialized]
		private void OnValuesDeserialized(StreamingContext context)
		{
			// A zero factor, which is what a missing value reads as, is reset to the constructor
			// default of 1.
			if (Math.Abs(SlopeFactor) < double.Epsilon) SlopeFactor = 1;

			// note: Older serialized Version might not have the properties.
			if (string.IsNullOrEmpty(MaxValue)) MaxValue = "0";
		}

		/// <summary>
		/// Commas become dots, so "0,5" and "0.5" both parse as 0.5 under the invariant culture and
		/// select DataRange. In relative mode a number outside [0, 1] throws. Any text that is not
		/// a number is accepted only if it equals "auto" in any case, which selects
		/// AutomaticWithStartOffset; anything else throws with the localized range error.
		/// </summary>
		private void SetModeAndValidate(string str)
		{
			var inputString = str.Replace(',', '.');

			double value;
			if (double.TryParse(inputString, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
			{
				if (IsRelative && (value < 0 || value > 1))
				{
					throw new InvalidOperationException(PresenterStrings.linRegresRangeMaxError);
				}

				Mode = LinearRegerssionComputationalMode.DataRange;
				return;
			}

			if (!inputString.Equals(AutoComputationText, StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidOperationException(PresenterStrings.linRegresRangeMaxError);
			}

			Mode = LinearRegerssionComputationalMode.AutomaticWithStartOffset;
		}
	}

	/// <summary>
	/// The constructor defaults are: name "Default", X axis in millimetres with category Relative,
	/// and Y axis in newtons with category None.
	/// </summary>
	[DataContract]
    public class GraphPreset : IPreset
    {
	    public GraphPreset()
	    {
		    Name				= "Default";
			SeriesDefinitions	= new List<GraphSeriesDefinition>();
		    AxisXUnit			= GraphPhysicalUnit.Millimeter;
		    AxisYUnit			= GraphPhysicalUnit.Newton;
		    AxisXCategory		= GraphDataCategoryType.Relative;
		    AxisYCategory		= GraphDataCategoryType.None;
			Properties			= new GraphProperties();
		}

	    [DataMember]
	    public List<GraphSeriesDefinition>  SeriesDefinitions	{ get; private set; }

	    [DataMember]
	    public GraphPhysicalUnit			AxisXUnit			{ get; set; }

	    [DataMember]
	    public GraphPhysicalUnit			AxisYUnit			{ get; set; }

	    [DataMember]
	    public GraphDataCategoryType		AxisXCategory		{ get; set; }

	    [DataMember]
	    public GraphDataCategoryType		AxisYCategory		{ get; set; }

	    [DataMember]
	    public GraphProperties				Properties			{ get; set; }

	    /// <summary>
	    /// Not a DataMember, so it is never stored. GraphPresetManager sets it for presets loaded
	    /// from the default folder. Equals, GetHashCode and AssignFrom all ignore it.
	    /// </summary>
	    public bool							IsReadOnly			{ get; internal set; }

        /// <summary>
        /// A null argument fails the type check too and throws ArgumentException. The series list
        /// is rebuilt as a new list of clones, so later edits to either list leave the other preset
        /// alone. IsReadOnly is not copied.
        /// </summary>
        public void AssignFrom(IPreset preset)
        {
            var typed = preset as GraphPreset;
            if (typed == null)
            {
                throw new ArgumentException("Only GraphPreset can be assigned!");
            }

            Name				= typed.Name;
            // GraphSeriesDefinition.Clone copies only the two identifiers, so the copied
            // definitions have null index arrays.
            SeriesDefinitions	= typed.SeriesDefinitions.Select(item => item.Clone()).ToList();
            AxisXUnit			= typed.AxisXUnit;
            AxisYUnit			= typed.AxisYUnit;
            AxisXCategory		= typed.AxisXCategory;
            AxisYCategory		= typed.AxisYCategory;
			Properties			= (GraphProperties)typed.Properties.Clone();
        }

	    [DataMember]
        public string Name { get; set; }
        
		[OnDeserialized]
		private void OnValuesDeserialized(StreamingContext context)
		{
			// note: Older serialized Version might not have the properties.
			if (SeriesDefinitions == null) SeriesDefinitions = new List<GraphSeriesDefinition>();
			// An unset category deserializes as 0, which is replaced by Relative.
			if (Convert.ToInt32(AxisXCategory) == 0) AxisXCategory = GraphDataCategoryType.Relative;
			if (Convert.ToInt32(AxisYCategory) == 0) AxisYCategory = GraphDataCategoryType.Relative;
			if (Properties == null) Properties = new GraphProperties();
		}

        /// <summary>
        /// Writable presets come out as the name plus a trailing space; read-only ones come out as
        /// the name followed by the localized marker in parentheses.
        /// </summary>
        public override string ToString()
        {
            var readOnly = IsReadOnly ? "(" + PresenterStrings.isReadonly + ")" : string.Empty;
            return Name + " " + readOnly;
        }

        /// <summary>
        /// Series are compared pairwise in order, using GraphSeriesDefinition.Equals, which
        /// compares names only. Properties use their own Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var typed = obj as GraphPreset;
            if (typed == null)
            {
                return false;
            }

            return Name				== typed.Name				&&
				   AxisXUnit		== typed.AxisXUnit			&&
				   AxisYUnit		== typed.AxisYUnit			&&
				   AxisXCategory	== typed.AxisXCategory		&&
				   AxisYCategory	== typed.AxisYCategory		&&
				   SeriesDefinitions.SequenceEqual(typed.SeriesDefinitions) &&
				   Properties.Equals(typed.Properties);
        }

        /// <summary>
        /// Each member hash is multiplied by its own prime and the results are summed, so two
        /// presets that Equals treats as equal get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            // SeriesDefinitions contributes the hashes of its items in order, matching the
            // SequenceEqual comparison in Equals.
            return 3 + 5 * Name.GetHashCode()
					 + 7 * SeriesDefinitions.Aggregate(17, (hash, item) => unchecked(hash * 31 + item.GetHashCode()))
					 + 11 * AxisXUnit.GetHashCode()
					 + 13 * AxisYUnit.GetHashCode()
					 + 17 * AxisXCategory.GetHashCode()
					 + 19 * AxisYCategory.GetHashCode()
					 + 23 * Properties.GetHashCode();
        }
	}

	/// <summary>
	/// Stores clones of the two identifiers rather than the objects the caller passed in.
	/// </summary>
	[DataContract]
	public class GraphSeriesDefinition
	{
		public GraphSeriesDefinition(GraphDataSeriesIdentifier xValueId, GraphDataSeriesIdentifier yValueId)
		{
			XValueIdentifier = (GraphDataSeriesIdentifier)xValueId.Clone();
			YValueIdentifier = (GraphDataSeriesIdentifier)yValueId.Clone();
		}

		[DataMember(Name = "XValueId")]
		public GraphDataSeriesIdentifier XValueIdentifier { get; set; }

		[DataMember(Name = "YValueId")]
		public GraphDataSeriesIdentifier YValueIdentifier { get; set; }

		/// <summary>
		/// Neither index array is serialized, compared or cloned.
		/// </summary>
		public int[] XValueIndices { get; set; }

		public int[] YValueIndices { get; set; }

		/// <summary>
		/// Built from the identifiers' string forms joined by the localized "versus" word. Equality
		/// and hashing depend on this text.
		/// </summary>
		public string Name => XValueIdentifier + " " + PresenterStrings.versus + " " + YValueIdentifier;

		public GraphSeriesDefinition Clone()
		{
			return new GraphSeriesDefinition(XValueIdentifier, YValueIdentifier);
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Two definitions are equal whenever their identifiers print the same, regardless of their
		/// index arrays.
		/// </summary>
		public override bool Equals(object obj)
		{
			var typed = obj as GraphSeriesDefinition;
			if (typed == null)
			{
				return false;
			}

			return Name == typed.Name;
		}

		public override int GetHashCode()
		{
			return 3 + 5 * Name.GetHashCode();
		}
	}
}
