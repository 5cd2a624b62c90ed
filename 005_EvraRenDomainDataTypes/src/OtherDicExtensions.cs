using DigitalImageCorrelation;

namespace EvraRen.Domain.DataTypes
{
	public static class OtherDicExtensions
	{
		/// <summary>
		/// Only the listed tensor types count; every other value returns false.
		/// </summary>
		public static  bool IsDeformation(this TensorType tensorType)
		{
			return
				tensorType == TensorType.DeformationXx ||
				tensorType == TensorType.DeformationYx ||
				tensorType == TensorType.DeformationYy;
		}

		/// <summary>
		/// Only these five tensor types count; every other value returns false.
		/// </summary>
		public static bool IsRight(this TensorType tensorType)
		{
			return
				tensorType == TensorType.RightAngleXx ||
				tensorType == TensorType.RightAngleXy ||
				tensorType == TensorType.RightAngleXz ||
				tensorType == TensorType.DeformationYy ||
				tensorType == TensorType.RightAngleYz;
		}
	}
}
