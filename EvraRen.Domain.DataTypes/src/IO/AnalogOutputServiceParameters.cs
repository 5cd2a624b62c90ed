namespace EvraRen.Domain.DataTypes.IO
{
    using System;
    using System.ComponentModel;

    using EvraRen.Domain.Testers;
    using EvraRen.Utilities;
    using EvraRen.Utilities.InputOutputHelper;

    /// <summary>
    /// Contains the parameters used to open a connection to a digital reader.
    /// </summary>
    [Serializable]
    public class AnalogOutputServiceParameters : ServiceParametersBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalogOutputServiceParameters"/> class.
        /// </summary>
        public AnalogOutputServiceParameters()
        {
            // The output starts unused, device 0, with a 100 ms buffer.
            AnalogOutputDevice = AnalogOutputDevice.NotUsed;
            DeviceNumber = 0;
            DigiGaugeConnectionParams = new ComDataParameters();
            DigiGaugeBufferSizeMs = 100;
        }

        /// <summary>
        /// Gets or sets the type of device to use with the digital reader.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "analogOutputDevice")]
        [LocalizedDescription(ResourceType.Settings, "analogOutputDeviceDesc")]
        public AnalogOutputDevice AnalogOutputDevice { get; set; }

        /// <summary>
        /// Gets or sets the device number the digital reader is connected to.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "analogDeviceNumber")]
        [LocalizedDescription(ResourceType.Settings, "analogDeviceNumberDesc")]
        public int DeviceNumber { get; set; }

        /// <summary>
        /// Gets or sets the parameters used to connect to a DigiGauge.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "digiGaugeConnectionParams")]
        [LocalizedDescription(ResourceType.Settings, "digiGaugeConnectionParamsDesc")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ComDataParameters DigiGaugeConnectionParams { get; set; }

        /// <summary>
        /// Gets or sets the buffer size in milliseconds. This holds the time interval that the data output service gets data for.
        /// </summary>
        [LocalizedDisplayName(ResourceType.Settings, "digiGaugeBufferSize")]
        [LocalizedDescription(ResourceType.Settings, "digiGaugeBufferSizeDesc")]
        public uint DigiGaugeBufferSizeMs { get; set; }

        /// <inheritdoc />
        [Browsable(false)]
        public override string UniqueIdentifier
        {
            get
            {
                var analogDeviceName = AnalogOutputDevice.GetDescription();
                // A DigiGauge is identified by its serial connection, and any other device by its
                // number, e.g. the description followed by " 2".
                var deviceId = AnalogOutputDevice == AnalogOutputDevice.DigiGauge
                    ? ((DigitalConnectionParameters)DigiGaugeConnectionParams).UniqueIdentifier
                    : DeviceNumber.ToString();

                return analogDeviceName + " " + deviceId;
            }
        }

        /// <inheritdoc />
        public override bool Validate()
        {
            // Only a DigiGauge needs a check: its connection identifier must not be empty.
            return AnalogOutputDevice != AnalogOutputDevice.DigiGauge || ((DigitalConnectionParameters)DigiGaugeConnectionParams).UniqueIdentifier != string.Empty;
        }
    }
}
