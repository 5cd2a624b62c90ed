/*
 * Empty abstract root shared by every UI state the manager holds.
 */
using EvraRen.Domain.Workflow;

namespace EvraRen.Presenter.Base.Services.UiStates
{
    public abstract class UiStateBase
    {
        protected UiStateBase()
        {
        }
    }
}
