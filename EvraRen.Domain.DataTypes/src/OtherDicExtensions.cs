/*
 * Classifies TensorType values: IsDeformation is true for exactly the three listed deformation
 * tensors and IsRight for the five listed ones; any value not listed returns false from both.
 */
using DigitalImageCorrelation;

namespace EvraRen.Domain.DataTypes
{
	public static class OtherDicExtensions
	{
		public static  bool IsDeformation(this TensorType tensorType)
		{
			return
				tensorType == TensorType.LeftCauchyGreenDeformation_B ||
				tensorType == TensorType.CauchyFingerDeformation_c ||
				tensorType == TensorType.RightCauchyGreenDeformation_C;
		}

		public static bool IsRight(this TensorType tensorType)
		{
			return
				tensorType == TensorType.LagrangianFiniteStrain_E ||
				tensorType == TensorType.BiotStrain ||
				tensorType == TensorType.TrueStrain ||
				tensorType == TensorType.RightCauchyGreenDeformation_C ||
				tensorType == TensorType.AlmansiStrain;
		}
	}
}
