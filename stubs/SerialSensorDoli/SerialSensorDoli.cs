// Stand-in for the DOLI serial-sensor protocol packer (SerialSensorDoli), which no registry serves;
// only the one method 007's DoliSerialOutput calls. It packs the values into one message of this
// stand-in's own framing (the device's own protocol is not to be had):
//   byte 0       the first byte as the caller gives it: 0100 in the high nibble, then one
//                presence bit per value (bit i set: values[i] follows);
//   then         each present value, in index order 0..3, as a 32-bit two's-complement integer,
//                most significant byte first;
//   last byte    the XOR of all bytes before it.
// So a message is 2 + 4 * (number of present values) bytes long, at most 18.
namespace SerialSensorDoli
{
	public static class SerialSensorDoliWrapper
	{
		private const int MaxValueCount = 4;

		/// <summary>
		/// Writes the message for <paramref name="values"/> into <paramref name="buffer"/> from
		/// index 0 and returns its length.
		/// </summary>
		public static int SerialDoliProtocol(int[] values, byte[] buffer, byte firstByte)
		{
			int length = 0;
			buffer[length++] = firstByte;
			for (int i = 0; i < MaxValueCount; i++)
			{
				if ((firstByte & (1 << i)) == 0)
					continue;
				buffer[length++] = (byte) (values[i] >> 24);
				buffer[length++] = (byte) (values[i] >> 16);
				buffer[length++] = (byte) (values[i] >> 8);
				buffer[length++] = (byte) values[i];
			}

			byte checksum = 0;
			for (int i = 0; i < length; i++)
				checksum ^= buffer[i];
			buffer[length++] = checksum;
			return length;
		}
	}
}
