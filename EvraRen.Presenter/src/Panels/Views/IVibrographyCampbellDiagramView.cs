/*
 * Declares the Campbell diagram panel contract: the presenter sets graph parameters, pushes FFT
 * results with a data unit and an RGBA byte color scale, adds custom x-axis labels, retitles axes,
 * and can clear the plot.
 */
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.Vibrography;
using EvraRen.Presenter.Base;
using System;
using System.Collections.Generic;

namespace EvraRen.Presenter.Panels.Views
{
    /// <summary>
    /// Interface for the Campbell diagram panel.
    /// </summary>
    public interface IVibrographyCampbellDiagramView : IPanelView, IDisposable
    {
        int SweepSubsetOverlap { get; }

        /// <summary>
        /// Unlike SweepSubsetOverlap, this is also settable, so the presenter can write a bin count
        /// back to the view.
        /// </summary>
        int QuantizationBinCount { get; set; }

        void SetGraphParameters(GraphParameters graphParameters);

        void SetData(GraphDataUnitBase dataUnit, IReadOnlyList<FftResults> results, byte[] rgbaColorScale);

        void Clear();

        void AddAxisXCustomLabels(IReadOnlyList<double> yValues);

        void UpdateAxisTitles(bool yDataIsExFreq, GraphDataUnitBase dataUnit);
    }
}
