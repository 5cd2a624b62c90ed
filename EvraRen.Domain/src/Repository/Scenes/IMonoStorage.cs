/*
 * Contract that exposes the shared, counted 2D coordinate systems of a mono storage.
 */
using System.Xml.Serialization;
using EvraRen.Domain.Computation;
using EvraRen.Utilities;

namespace EvraRen.Domain.Repository.Scenes
{
	public interface IMonoStorage
	{
		CountedRef<CoordinateSystem2D>[] CoordinateSystems { get; }
	}
}
