using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Presenter.Base;
using System;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Interface for the probe and marker placement panel.
    /// </summary>
    public interface IProbesAndMarkersView : IPanelView, IDisposable
    {
        /// <summary>
        /// Marks the primitive type to be placed next; the flag tells whether hole entry mode is
        /// active alongside it.
        /// </summary>
        void SetActivePrimitiveTypeInUI(PrimitiveType activeType, bool holeEntryActive);
    }
}
