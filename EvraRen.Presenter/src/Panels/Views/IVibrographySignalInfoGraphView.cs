using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.Vibrography;
using EvraRen.Presenter.Base;
using System;
using System.Collections.Generic;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Interface for the signal info graph panel.
    /// </summary>
    public interface IVibrographySignalInfoGraphView : IPanelView, IDisposable
    {
        /// <summary>
        /// The x values are matched entry for entry to the signal info results.
        /// </summary>
        void SetData(GraphDataUnitBase dataUnit, IReadOnlyList<SignalInfoResults> signalInfoResults, IReadOnlyList<double> xValues);

        /// <summary>
        /// Applies shared graph settings such as ranges and styles.
        /// </summary>
        void SetGraphParameters(GraphParameters graphParameters);

        /// <summary>
        /// Performs actions needed to apply the unit of the signal info graph once it's known.
        /// </summary>
        /// <param name="hasExcFreq">Indicates whether the x-ax should display frame indices or excitation frequency.</param>
        void UpdateAxisTitles(bool hasExcFreq);
    }
}
