using EvraRen.Domain.Testers;
namespace EvraRen.Domain.Workflow
{
	/// <summary>
	/// Defines an event listener that reacts to different project events.
	/// </summary>
	public interface IDomainProjectLifetimeEventListener
	{
		/// <summary>
		/// Called once a project has opened and again just before it closes.
		/// </summary>
		void OnProjectOpened(ProjectDomainServices services);

		void OnProjectClosing(ProjectDomainServices services);
	}
}
