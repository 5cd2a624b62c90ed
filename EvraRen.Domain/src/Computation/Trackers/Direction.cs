/*
 * The values are explicit, with Horizontal 1 and Vertical 0, so default(Direction) is Vertical.
 */
using System.ComponentModel;
using EvraRen.Utilities;

namespace EvraRen.Domain.Computation.Trackers
{
	[TypeConverter(typeof(DescriptionEnumConverter))]
	public enum Direction
	{
		[LocalizedDescription("dirHorizontal")]
		Horizontal = 1,
		[LocalizedDescription("dirVertical")]
		Vertical = 0
	}
}
