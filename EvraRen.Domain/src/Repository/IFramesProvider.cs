/*
 * Contract that raises FramesAdded when new frames become available.
 */
using System;

namespace EvraRen.Domain.Repository
{
	internal interface IFramesProvider
	{
		event EventHandler<FramesAddedEventArgs> FramesAdded;
	}
}
