/*
 * Editable, serializable wrapper around the pattern-finding LineDetectorOptions. It takes its
 * starting values from a fresh LineDetectorOptions, exposes them as properties with localized
 * display attributes, and converts back with GetBaseOptions. It adds two millimetre length limits
 * that reject negative values and are not passed into GetBaseOptions. After deserialization, a
 * Direction flagged by IsEnumObsolete is replaced with Vertical.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Properties;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Utilities;
using PatternFinding;
using Qualato.Geometry;

namespace EvraRen.Domain.DataTypes
{
    /// <summary>
    /// Class representing analysis settings for the Line Detector
    /// </summary>
    [DataContract]
    public class ExtendedLineDetectorOptions : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// The backing fields carry the DataMember attribute, so deserialization writes them
        /// directly and skips the non-negative checks in the property setters.
        /// </summary>
        [DataMember(Name = "MinLineLengthMm")]
        private double _minLineLengthMm;

        [DataMember(Name = "MaxLineLengthMm")]
        private double _maxLineLengthMm;

        public ExtendedLineDetectorOptions()
        {
            // Order matters: SetFromBaseOptions must run first so the integer lengths exist before
            // they are copied into the millimetre limits, which therefore start with the base
            // options' numeric values.
            SetFromBaseOptions(new LineDetectorOptions());
            MinLineLengthMm = MinLineLength;
            MaxLineLengthMm = MaxLineLength;
        }

        #region Serializable properties
        /// <summary>
        /// Integer lengths that GetBaseOptions casts to uint; Browsable(false) hides them from the
        /// property grid, unlike the millimetre limits.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public int MinLineLength { get; set; }
        [DataMember]
        [Browsable(false)]
        public int MaxLineLength { get; set; }
        #endregion

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "LineDetectorOptions_DirectionDn")]
        [LocalizedDescription(ResourceType.Settings, "LineDetectorOptions_Direction")]
        public LocalizedOrientation Direction { get; set; }

        [DataMember]
        [LocalizedDisplayName(ResourceType.Settings, "LineDetectorOptions_CountDn")]
        [LocalizedDescription(ResourceType.Settings, "LineDetectorOptions_Count")]
        public int Count { get; set; }

        [DataMember]
        [TypeConverter(typeof(StructExpandableObjectConverter))]
        [LocalizedDisplayName(ResourceType.Settings, "LineDetectorOptions_CenterDn")]
        [LocalizedDescription(ResourceType.Settings, "LineDetectorOptions_Center")]
        public PointF Center { get; set; }

        [LocalizedDisplayName(ResourceType.Settings, "minLineLengthMm")]
        [LocalizedDescription(ResourceType.Settings, "minLineLengthMmDesc")]
        public double MinLineLengthMm
        {
            get { return _minLineLengthMm; }
            set
            {
                // Zero is accepted; only negative values throw ArgumentOutOfRangeException, with
                // the localized setting name as the parameter name.
                if (value < 0)
                    throw new ArgumentOutOfRangeException(Properties.Settings.minLineLengthMm, Properties.Settings.valueLargerThanZeroMsg);
                _minLineLengthMm = value;
            }
        }

        [LocalizedDisplayName(ResourceType.Settings, "maxLineLengthMm")]
        [LocalizedDescription(ResourceType.Settings, "maxLineLengthMmDesc")]
        public double MaxLineLengthMm
        {
            get { return _maxLineLengthMm; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException(Properties.Settings.maxLineLengthMm, Properties.Settings.valueLargerThanZeroMsg);
                _maxLineLengthMm = value;
            }
        }

        /// <summary>
        /// DataContractSerializer does not run the constructor, so this hook is where a
        /// deserialized Direction that IsEnumObsolete flags is mapped to Vertical before the object
        /// is used.
        /// </summary>
        [OnDeserialized]
        void OnValuesDeserialized(StreamingContext context)
        {
            //puting this point here, resolves the question of when to use deserializatio or defaults
            if (Direction.IsEnumObsolete())
                Direction = LocalizedOrientation.Vertical;
        }

        /// <summary>
        /// Converts this extended options to the base line detector options.
        /// </summary>
        /// <returns>The converted line detector options.</returns>
        public LineDetectorOptions GetBaseOptions()
        {
            var cc = new LineDetectorOptions();
            cc.Center = new Point2<float>(Center.X, Center.Y);
            // Direction is converted by numeric cast, so LocalizedOrientation and
            // PatternFinding.Orientation must keep matching underlying values.
            cc.Orientation = (PatternFinding.Orientation)Direction;
            // Count and the integer lengths are cast to uint; the millimetre limits are not part
            // of the base options.
            cc.Count = (uint)Count;
            cc.MaxLineLength = (uint)MaxLineLength;
            cc.MinLineLength = (uint)MinLineLength;

            return cc;
        }

        /// <summary>
        /// Sets the properties of this instance with the properties of another line detector options.
        /// </summary>
        /// <param name="options">The options containg the values to set.</param>
        private void SetFromBaseOptions(LineDetectorOptions options)
        {
            Center = new PointF(options.Center.X, options.Center.Y);
            Direction = (LocalizedOrientation)options.Orientation;
            Count = (int)options.Count;
            MaxLineLength = (int)options.MaxLineLength;
            MinLineLength = (int)options.MinLineLength;
        }
    }
}
