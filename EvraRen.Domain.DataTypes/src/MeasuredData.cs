/*
 * Holds one camera frame's measured results (frame info, batch id, optional test rig sensor
 * readings and optional sync box data) and turns them into per-quantity values for graphs and CSV
 * rows. GetGraphData walks every MeasuredQuantityType value. For each one, GetSelectedQuantity
 * reads the value from the optional structs or derives it, using the active test rig preset's
 * specimen parameters and a reference frame for stress and extension percentage.
 * ChangeQuantityValue rewrites one quantity in place by replacing the struct or frame info that
 * holds it. After data contract deserialization, OnValuesDeserialized fills in a missing frame
 * info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.Testers;
using EvraRen.Utilities;
using EvraRen.Utilities.Disposables;


namespace EvraRen.Domain.DataTypes
{
	/// <summary>
	/// Contains the results of 
	/// the measuring calculations.
	/// </summary>
	/// <Waiver Id="CA1001" Reason="_measuredQuantityTypes is a static cache of all types of enum." />
	[DataContract]
	public class MeasuredData : ICsvExportable
	{
	    #region Private members

		/// <summary>
		/// Filled lazily by MeasuredQuantityTypes and shared by all instances; its order and
		/// contents fix the order and set of units in every graph data array.
		/// </summary>
		static MeasuredQuantityType[] _measuredQuantityTypes;

	    #endregion


	    #region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public MeasuredData(CameraFrameInfo frameInfo, int batchId = 0, SensorData? testRigSensorData = null, SyncBoxData? syncBoxData = null)
		{
		    // Every timestamp property and the CSV export dereference FrameInfo, so a null is
		    // rejected here rather than failing later.
		    if (frameInfo == null)
		    {
		        throw new ArgumentNullException(nameof(frameInfo));
		    }
		    FrameInfo = frameInfo;

            // Zero is the default here and is also the value ClearBatchId restores.
            BatchId = batchId;
		    // Both optional blocks stay null when not supplied, and every quantity read from them
		    // then yields null rather than a value.
		    TestRigSensorData = testRigSensorData;
		    SyncBoxData = syncBoxData;		
		}

	    #endregion

        #region Instance Properties

	    /// <summary>
	    /// Frame identification data.
	    /// </summary>
	    [DataMember]
		public CameraFrameInfo FrameInfo { get; private set; }


	    /// <summary>
	    /// Batch ID
	    /// </summary>
	    [DataMember]
		public int BatchId { get; private set; }


        /// <summary>
        /// Test rig sensor data.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public SensorData? TestRigSensorData { get; set; }


        /// <summary>
        /// Timestamps etc. for this frame.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public SyncBoxData? SyncBoxData { get; set; }    

        /// <summary>
        /// Frame-relative timestamp of the image frame.
        /// </summary>
        public double FrameRelativeTimeSeconds
	    {
	        get
	        {
	            // Camera time is preferred; when it is null, for example after DiscardCameraTime
	            // or ChangeQuantityValue with null, the computer clock time is used instead.
	            return FrameInfo.CameraInternalTimeSeconds ?? FrameInfo.ComputerClockTimeSeconds;
	        }
	    }

        /// <summary>
        /// Values of all types of enum with Flags-attribute.
        /// </summary>
        private static MeasuredQuantityType[] MeasuredQuantityTypes
        {
            get
            {
                // Filled on first access only; later calls return the same array.
                if (_measuredQuantityTypes == null)
                {
                    _measuredQuantityTypes =
                        Enum.GetValues(typeof (MeasuredQuantityType)).OfType<MeasuredQuantityType>().ToArray();
                }
                return _measuredQuantityTypes;
            }
        }

        /// <summary>
        /// Best available time for timestamp computation. This is the Sync Box time, or if not available, the 
        /// camera time, or if that is not available, the
        /// the software clock time.
        /// </summary>
        public double ComputationTimestampSeconds
        {
            get
            {
                // The synchronized timestamp is used only if it exists and is non-negative. For
                // example, a value of -1 falls through to the camera or computer clock time, the
                // same fallback as FrameRelativeTimeSeconds.
                if (SyncBoxData.HasValue && SyncBoxData.Value.SynchronizedTimestampSec.HasValue
                    && SyncBoxData.Value.SynchronizedTimestampSec.Value >= 0)
                {
                    return SyncBoxData.Value.SynchronizedTimestampSec.Value;
                }
                return FrameInfo.CameraInternalTimeSeconds ?? FrameInfo.ComputerClockTimeSeconds;
            }
        }

	    #endregion

        #region Events

        /// <summary>
        /// Data contract deserialization does not run the constructor, so FrameInfo can be null
        /// when the stream lacks it. A placeholder frame info with zero and default values keeps
        /// the time properties and CSV export from dereferencing null.
        /// </summary>
        [OnDeserialized]
	    void OnValuesDeserialized(StreamingContext context)
	    {
            // If MeasuredData was serialized by an older version of MRT, frame info is null.
	        if (FrameInfo == null)
	        {
	            FrameInfo = new CameraFrameInfo(0, default(DateTime), 0, null);
	        }
	    }

	    #endregion

        #region Probe methods

	    /// <summary>
	    /// Returns the quantity value by the given measurement quantity type.
	    /// </summary>
	    /// <param name="quantityType"></param>
	    /// <param name="referenceData"></param>
	    /// <returns>
	    /// The nullable(in case of missed data) value of quantity as double. 
	    /// </returns>
	    private double? GetSelectedQuantity(MeasuredQuantityType quantityType, MeasuredData referenceData)
		{
            // Read from the global preset manager on every call, whatever the quantity type, so an
            // active preset must exist even when only plain sensor values are requested.
            TestRigSpecimenParameters specimenParameters =
                TestRigPresetManager.Instance.ActivePreset.SpecimenParameters;

            // Directly measured quantities return null when their struct is absent, and the two
            // test rig derived ones are computed. Any enum value without a case throws, which
            // would also make GetGraphData and its reference evaluation throw, since they visit
            // every value.
            switch (quantityType)
            {
                case MeasuredQuantityType.FrameRelativeTimeSeconds:
                    return FrameRelativeTimeSeconds;
                case MeasuredQuantityType.ExcitationFrequencyHz:
                    return !SyncBoxData.HasValue ? (double?) null : SyncBoxData.Value.ExcitationFrequencyHz;
                case MeasuredQuantityType.SynchronizedTimestampSeconds:
                    return !SyncBoxData.HasValue ? (double?)null : SyncBoxData.Value.SynchronizedTimestampSec;
                case MeasuredQuantityType.TestRigLoadN:
                    return !TestRigSensorData.HasValue ? (double?)null : TestRigSensorData.Value.ForceN;
                case MeasuredQuantityType.TestRigPositionMm:
                    return !TestRigSensorData.HasValue ? (double?)null : TestRigSensorData.Value.PositionMm;
                case MeasuredQuantityType.TestRigExtensionMm:
                    return !TestRigSensorData.HasValue ? (double?)null : TestRigSensorData.Value.ExtensionMm;
                case MeasuredQuantityType.TestRigStressMPa:
                    {
                        // Stays null unless the preset enables stress computation and force data
                        // is present. ComputeStress adds its own null for a near-zero area or a
                        // missing force.
                        double? stress = null;
                        if (specimenParameters.ComputeTestRigStress)
                        {
                            if (TestRigSensorData.HasValue)
                            {
                                double crossSectionArea = specimenParameters.Specimen.CrossSectionArea;
                                stress = ComputeStress(crossSectionArea, TestRigSensorData.Value.ForceN);
                            }
                        }
                        return stress;
                    }
                case MeasuredQuantityType.TestRigExtensionPercentage:
                    {
                        // Strain relative to the reference frame is (position − reference
                        // position) / L0mm × 100. For example, position 12.5 mm, reference 10 mm
                        // and L0mm 50 give 2.5 / 50 = 0.05, which becomes 5 %. It stays null
                        // unless the preset enables it and both frames have a position.
                        // referenceData is dereferenced here, so it must be non-null for this
                        // quantity.
                        double? extensionPercentage = null;
                        if (specimenParameters.ComputeTestRigStrain)
                        {
                            if (TestRigSensorData.HasValue && referenceData.TestRigSensorData.HasValue)
                            {
                                var sensorData = TestRigSensorData.Value;
                                var referenceSensorData = referenceData.TestRigSensorData.Value;
                                if (sensorData.PositionMm.HasValue && referenceSensorData.PositionMm.HasValue)
                                {
                                    double? positionDifference = sensorData.PositionMm - referenceSensorData.PositionMm;
                                    double erroraaa = 100;
                                    double? extensionPercentageOld = positionDifference/specimenParameters.Specimen.L0mm;
                                    extensionPercentage = erroraaa*extensionPercentageOld;
                                }
                            }
                        }
                        return extensionPercentage;
                    }

                case MeasuredQuantityType.TestRigSensor3:
                    // Comparing the nullable struct to null is the same test as the !HasValue
                    // checks in the cases above.
                    return TestRigSensorData == null ? (double?)null : TestRigSensorData.Value.Sensor3;
                case MeasuredQuantityType.TestRigSensor4:
                    return TestRigSensorData == null ? (double?)null : TestRigSensorData.Value.Sensor4;
                case MeasuredQuantityType.TestRigSensor5:
                    return TestRigSensorData == null ? (double?)null : TestRigSensorData.Value.Sensor5;
                case MeasuredQuantityType.TestRigSensor6:
                    return TestRigSensorData == null ? (double?)null : TestRigSensorData.Value.Sensor6;
                case MeasuredQuantityType.TestRigSensor7:
                    return TestRigSensorData == null ? (double?)null : TestRigSensorData.Value.Sensor7;
                default:
                    throw new ArgumentException("Specified quantity type does not exist.");
            }
        }

        /// <summary>
        /// Change one of the measured quantities. This is used when effect of one measured quantity
        /// on the other is computed. Note: only call this on already cloned object, because the object
        /// will be changed in place.
        /// </summary>
        /// <param name="quantityType"></param>
        /// <param name="newValue"></param>
        public void ChangeQuantityValue(MeasuredQuantityType quantityType, double? newValue)
        {
            // SensorData and SyncBoxData are value types held in nullable properties. Each case
            // therefore takes a copy, builds a changed one and assigns it back; changing the copy
            // alone would leave the property as it was. When the block is absent, a fresh one is
            // created with only this quantity set. TestRigStressMPa, TestRigExtensionPercentage
            // and any type without a case leave the object unchanged.
            switch (quantityType)
            {
                case MeasuredQuantityType.FrameRelativeTimeSeconds:
                    // Replacing FrameInfo changes the camera time that both time properties fall
                    // back to. Passing null makes FrameRelativeTimeSeconds use the computer clock
                    // time, and ComputationTimestampSeconds does the same unless a valid sync box
                    // timestamp takes precedence.
                    FrameInfo = FrameInfo.CloneWithChangedCameraTimeSeconds(newValue);
                    break;
                case MeasuredQuantityType.TestRigLoadN:
                    if (TestRigSensorData.HasValue)
                    {
                        var sensors = TestRigSensorData.Value;
                        TestRigSensorData = sensors.CloneWithChangedValue(SensorType.ForceN, newValue);
                    }
                    else
                    {
                        SensorData sensors = new SensorData();
                        sensors.ForceN = newValue;
                        TestRigSensorData = sensors;
                    }
                    break;
                case MeasuredQuantityType.TestRigPositionMm:
                    if (TestRigSensorData.HasValue)
                    {
                        var sensors = TestRigSensorData.Value;
                        TestRigSensorData = sensors.CloneWithChangedValue(SensorType.PositionMm, newValue);
                    }
                    else
                    {
                        SensorData sensors = new SensorData();
                        sensors.PositionMm = newValue;
                        TestRigSensorData = sensors;
                    }
                    break;
                case MeasuredQuantityType.TestRigExtensionMm:
                    if (TestRigSensorData.HasValue)
                    {
                        var sensors = TestRigSensorData.Value;
                        TestRigSensorData = sensors.CloneWithChangedValue(SensorType.ExtensionMm, newValue);
                    }
                    else
                    {
                        SensorData sensors = new SensorData();
                        sensors.ExtensionMm = newValue;
                        TestRigSensorData = sensors;
                    }
                    break;
                case MeasuredQuantityType.TestRigSensor3:
                    if (TestRigSensorData.HasValue)
                    {
                        var sensors = TestRigSensorData.Value;
                        TestRigSensorData = sensors.CloneWithChangedValue(SensorType.Sensor3, newValue);
                    }
                    else
                    {
                        SensorData sensors = new SensorData();
                        sensors.Sensor3 = newValue;
                        TestRigSensorData = sensors;
                    }
                    break;
                case MeasuredQuantityType.TestRigSensor4:
                    if (TestRigSensorData.HasValue)
                    {
                        var sensors = TestRigSensorData.Value;
                        TestRigSensorData = sensors.CloneWithChangedValue(SensorType.Sensor4, newValue);
                    }
                    else
                    {
                        SensorData sensors = new SensorData();
                        sensors.Sensor4 = newValue;
                        TestRigSensorData = sensors;
                    }
                    break;
                case MeasuredQuantityType.TestRigSensor5:
                    if (TestRigSensorData.HasValue)
                    {
                        var sensors = TestRigSensorData.Value;
                        TestRigSensorData = sensors.CloneWithChangedValue(SensorType.Sensor5, newValue);
                    }
                    else
                    {
                        SensorData sensors = new SensorData();
                        sensors.Sensor5 = newValue;
                        TestRigSensorData = sensors;
                    }
                    break;
                case MeasuredQuantityType.TestRigSensor6:
                    if (TestRigSensorData.HasValue)
                    {
                        var sensors = TestRigSensorData.Value;
                        TestRigSensorData = sensors.CloneWithChangedValue(SensorType.Sensor6, newValue);
                    }
                    else
                    {
                        SensorData sensors = new SensorData();
                        sensors.Sensor6 = newValue;
                        TestRigSensorData = sensors;
                    }
                    break;
                case MeasuredQuantityType.TestRigSensor7:
                    if (TestRigSensorData.HasValue)
                    {
                        var sensors = TestRigSensorData.Value;
                        TestRigSensorData = sensors.CloneWithChangedValue(SensorType.Sensor7, newValue);
                    }
                    else
                    {
                        SensorData sensors = new SensorData();
                        sensors.Sensor7 = newValue;
                        TestRigSensorData = sensors;
                    }
                    break;
                case MeasuredQuantityType.SynchronizedTimestampSeconds:
                    if (SyncBoxData.HasValue)
                    {
                        var oldData = SyncBoxData.Value;
                        SyncBoxData = oldData.CloneWithChangedTimestampSec(newValue);
                    }
                    else
                    {
                        // A new sync box block carries only the timestamp; its other fields keep
                        // their defaults.
                        SyncBoxData = new SyncBoxData {SynchronizedTimestampSec = newValue};
                    }
                    break;
                case MeasuredQuantityType.ExcitationFrequencyHz:
                    if (SyncBoxData.HasValue)
                    {
                        var oldData = SyncBoxData.Value;
                        SyncBoxData = oldData.CloneWithChangedFrequencyHz(newValue);
                    }
                    else
                    {
                        SyncBoxData = new SyncBoxData { ExcitationFrequencyHz = newValue };
                    }
                    break;
            }
        }

	    /// <summary>
		/// Retrieves the measured quantity values (used for graph data).
		/// </summary>
		/// <param name="referenceData"></param>
		/// <returns></returns>
		public MeasuredGraphDataUnit[] GetGraphData(MeasuredData referenceData)
		{
            // Produces one unit per MeasuredQuantityType in enum order, holding this frame's
            // value, the type, and whether the reference frame yields a value for the same type.
            // The reference is evaluated against itself, so its extension percentage is 0 whenever
            // positions exist, and its flag reflects only data presence.
            return MeasuredQuantityTypes.Select(item =>
                new MeasuredGraphDataUnit(GetSelectedQuantity(item, referenceData), item,
                    referenceData.GetSelectedQuantity(item, referenceData).HasValue)).ToArray();
		}

		/// <summary>
		/// Computes the stress (MPa == N/mm2) based on the cross-section area (mm2) and the measured force (N).
		/// </summary>
		/// <param name="crossSectionArea">mm2</param>
		/// <param name="force">N</param>
		/// <returns></returns>
		public static double? ComputeStress(double crossSectionArea, double? force)
		{
			// Cross-section area not valid?
			if (Math.Abs(crossSectionArea) <= double.Epsilon ||
				force == null)
			{
				// Return null.
				return null;
			}

			// For example, 500 N over 20 mm² gives 25 MPa. The area check above uses the absolute
			// value, so only areas within double.Epsilon of zero are rejected.
			return force.Value/crossSectionArea;
		}

		/// <summary>
		/// Retrieves empty unit data (no measured data).
		/// </summary>
		/// <returns></returns>
		public static MeasuredGraphDataUnit[] GetEmptyGraphData()
		{
		    // Same length and order as GetGraphData's result, with every value null and every
		    // reference flag false.
		    return MeasuredQuantityTypes.Select(item => new MeasuredGraphDataUnit(null, item, false)).ToArray();
		}

        #endregion


        #region Other methods

	    /// <summary>
	    /// Clears the batch ID.
	    /// </summary>
	    public void ClearBatchId()
	    {
	        BatchId = 0;
	    }

        /// <summary>
        /// Discards the camera time (sets it to null).
        /// </summary>
	    public void DiscardCameraTime()
	    {
	        // Frame info is replaced by a clone rather than changed. After this call,
	        // FrameRelativeTimeSeconds reads the computer clock time.
	        FrameInfo = FrameInfo.CloneWithChangedCameraTimeSeconds(null);
	    }

	    #endregion

        #region ICsvExportable implementation
        /// <summary>
        /// Headers and values are built in the same order, frame info columns followed by the batch
        /// id. Changing one method needs the same change in the other to keep the CSV columns
        /// aligned.
        /// </summary>
        public IEnumerable<string> ExtractCsvHeaders()
        {
            return this.FrameInfo.ExtractCsvHeaders().Concat(new[] { Properties.DataTypes.batchId});

        }

        public IEnumerable<string> ExtractCsvValues()
        {
            return this.FrameInfo.ExtractCsvValues().Concat(new[] { this.BatchId.ToString() });
        }
        #endregion
    }
}
