/*
 * Holds the settings for a calibration grid: its size, unit spacing, detection method and number
 * of radial distortion terms. Each numeric setter checks its range. The same SetDefaults routine
 * fills the defaults when the object is constructed and again before a data contract deserializer
 * writes stored values, so members missing from stored data keep the defaults. After
 * deserialization, enum values flagged as obsolete are swapped for supported ones. GridSize and
 * TryHarder are computed from the stored properties and hidden from property grids.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using Size = System.Drawing.Size;

namespace EvraRen.Domain.DataTypes.Settings
{
    /// <summary>
    /// The contract name differs from the class name, so stored data is matched on
    /// CalibrationGridParameters and this Namespace, not on the class name.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/EvraRen.Domain.DataTypes", Name = "CalibrationGridParameters")]
    public class CalibrationParameters : MemberwiseEqualityAndClonableObject
    {
        /// <summary>
        /// Minimum grid width.
        /// </summary>
        public const int MinimumWidth = 6; 

        /// <summary>
        /// Minimum grid height.
        /// </summary>
        public const int MinimumHeight = 5;

        /// <summary>
        /// The minimum amount of radial distortions.
        /// </summary>
        public const int MinimumRadialDistortion = 1;

        /// <summary>
        /// The maximum amount of radial distortions.
        /// </summary>
        public const int MaximumRadialDistortion = 3;

        /// <summary>
        /// These backing fields carry no DataMember, so serialization goes through the property
        /// setters and their range checks.
        /// </summary>
        private int _gridWidth;
        private int _gridHeight;
        private int _radialDistortions;
        private double? _gridNullableUnitDistanceMm;

        /// <summary>
        /// Construction and the OnDeserializing hook share SetDefaults, because a data contract
        /// deserializer does not run this constructor.
        /// </summary>
        public CalibrationParameters()
        {
            SetDefaults(new StreamingContext());
        }

        [DataMember]
        [ReadOnly(true)]
        [LocalizedDisplayName(ResourceType.Settings, "CalibrationGridParameters_gridType")]
        [LocalizedDescription(ResourceType.Settings, "CalibrationGridParameters_gridTypeDesc")]
        public CalibrationGridType GridType { get; set; }

        [DataMember]
        [ReadOnly(true)]
        [LocalizedDisplayName(ResourceType.Settings, "CalibrationGridParameters_gridWidth")]
        [LocalizedDescription(ResourceType.Settings, "CalibrationGridParameters_gridWidthDesc")]
        public int GridWidth 
        { 
            get { return this._gridWidth; }
            set
            {
                // The serialized property also goes through this setter, so a stored width below 6
                // makes deserialization fail rather than load.
                if (value < MinimumWidth)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                this._gridWidth = value;
            }
        }

        [DataMember]
        [ReadOnly(true)]
        [LocalizedDisplayName(ResourceType.Settings, "CalibrationGridParameters_gridHeight")]
        [LocalizedDescription(ResourceType.Settings, "CalibrationGridParameters_gridHeightDesc")]
        public int GridHeight 
        { 
            get { return this._gridHeight;}
            set
            {
                if (value < MinimumHeight)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                this._gridHeight = value;
            }
        }

        [DataMember]
        [ReadOnly(true)]
        [LocalizedDisplayName(ResourceType.Settings, "CalibrationGridParameters_gridUnitDistance")]
        [LocalizedDescription(ResourceType.Settings, "CalibrationGridParameters_gridUnitDistanceMmDesc")]
        public double? GridNullableUnitDistanceMm 
        { 
            get { return this._gridNullableUnitDistanceMm; }
            set
            {
                // A null distance passes, because comparing null with 0 yields false; only
                // negative values are rejected, and zero is accepted.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                this._gridNullableUnitDistanceMm = value;
            }
        }

        [DataMember]
        [ReadOnly(true)]
        [LocalizedDisplayName(ResourceType.Settings, "CalibrationGridParameters_detectionMethod")]
        [LocalizedDescription(ResourceType.Settings, "CalibrationGridParameters_detectionMethodDesc")]
        public CalibrationGridDetectionMethod DetectionMethod { get; set; }

        [Browsable(false)]
        public Size GridSize { get { return new Size(GridWidth, GridHeight); } }

        [Browsable(false)]
        public bool TryHarder
        {
            // True for both complex detection methods, so the default AccurateComplex yields true.
            get { return DetectionMethod == CalibrationGridDetectionMethod.FastComplex ||
                         DetectionMethod == CalibrationGridDetectionMethod.AccurateComplex; }
        }

        [DataMember]
        [ReadOnly(true)]
        [LocalizedDisplayName(ResourceType.Settings, "CalibrationGridParameters_radialDistortions")]
        [LocalizedDescription(ResourceType.Settings, "CalibrationGridParameters_radialDistortionsDesc")]
        public int RadialDistortions 
        { 
            get { return _radialDistortions; } 
            set
            {
                // Accepts only 1, 2 or 3 terms; SetDefaults uses 2.
                if (value < MinimumRadialDistortion || value > MaximumRadialDistortion)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                this._radialDistortions = value;
            }
        }

        /// <summary>
        /// Runs before stored values are applied, so anything absent from the data keeps these
        /// values. Each value goes through its setter, so a default must stay within the minimums
        /// above; lowering the width default below 6, for example, would make the constructor
        /// throw. The 12 by 9 default gives a GridSize of 12 x 9.
        /// </summary>
        [OnDeserializing]
        void SetDefaults(StreamingContext context)
        {
            this.GridType = CalibrationGridType.EnhancedCircleGrid;
            this.GridWidth = 12;
            this.GridHeight = 9;
            this.GridNullableUnitDistanceMm = default(double?);
            this.DetectionMethod = CalibrationGridDetectionMethod.AccurateComplex;
            RadialDistortions = 2;
        }

        [OnDeserialized]
        void OnValuesDeserialized(StreamingContext context)
        {
            #pragma warning disable 612
            // Stored values for which IsEnumObsolete reports true are replaced: the grid type
            // falls back to CircleGrid and the detection method to FastComplex, which keeps
            // TryHarder true.
            if (GridType.IsEnumObsolete())
                GridType = CalibrationGridType.CircleGrid;
            if (DetectionMethod.IsEnumObsolete())
                DetectionMethod = CalibrationGridDetectionMethod.FastComplex;
            #pragma warning restore 612
        }
    }
}
