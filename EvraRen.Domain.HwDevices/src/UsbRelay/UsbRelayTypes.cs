/*
 * Defines the relay acknowledgement codes, whose descriptions appear in parser error messages. It
 * also holds the command signature bytes and the command and parser contracts that the
 * communication class relies on.
 */
using System.ComponentModel;
using log4net;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.HwDevices.UsbRelay;
using EvraRen.Utilities;

namespace EvraRen.Domain.HwDevices.UsbRelay
{
    /// <summary>
    /// Cast from the response byte at ResponseAckIdx; any value other than OK becomes an error
    /// result.
    /// </summary>
    enum UsbRelayAck
    {
        [Description("OK")] OK = 0x00,
        [Description("Unspecified device error.")] UnspecifiedError = 0x01,
        [Description("Received command is unknown.")] InvalidCmd = 0x02,
        [Description("Invalid data length or data contains invalid value.")] InvalidData = 0x03,
        [Description("Request was not performed because some conditions were not fulfilled.")] WriteOrAccessForbidden = 0x04,
        [Description("Failure of device.")] DeviceFailure = 0x05,
        [Description("Automatically sent instruction - data transferring")] DataTransferring = 0x0C,
        [Description("Automatically sent instruction - change of logic value on universal input.")] UniversalInputValueChange = 0x0D,
        [Description("Automatically sent instruction - continual measurement.")] ContinualMeasurement = 0x0E,
        [Description("Automatically sent instruction - other")] Other = 0x0F
    }

    /// <summary>
    /// Matched against the response byte at ResponseSigIdx; None marks results that have no usable
    /// signature.
    /// </summary>
    enum UsbRelayCommand
    {
        None = 0,
        Info = 0xF3,
        SetOutputState = 0x20,
        GetOutputState = 0x30,
    }

    interface IUsbRelayCommand
    {
        byte[] GetRawData();

        /// <summary>
        /// Lets SendCommand reject a response that belongs to another command.
        /// </summary>
        bool CompareSignature(UsbParserResult result);
    }

    interface IUsbRelayParser
    {
        /// <summary>
        /// Called once per received byte; it returns a parsing state until a frame ends or fails.
        /// </summary>
        UsbParserResult ParseData(byte receivedByte);

        void Reset();
    }
}
