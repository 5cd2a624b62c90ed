/*
 * Exposes the currently active chart and its graph properties through two read-only properties.
 */
using EvraRen.UI.Charts;
using EvraRen.Presenter.Services;

namespace EvraRen.UI.Panels
{
    interface IActiveGraphProvider
    {
        IDataPointSeriesChart ActiveGraph
        {
            get;
        }

        GraphProperties ActiveGraphProperties
        {
            get;
        }
    }
}
