namespace EvraRen.Domain.Workflow
{
	/// <summary>
	/// Represents the testing and recomputing state of the system that is important for DIC testing app.
	/// </summary>
	public enum DomainTestState
	{
		/// <summary>
		/// The states come in start, stop and stopped phases for both testing and recomputing.
		/// </summary>
		TestStarting,
		TestPaused,
		TestResuming,
		TestStopping,
		TestStopped,
		RecomputeStarting,
		RecomputeStopping,
		RecomputeStopped,
	}
}
