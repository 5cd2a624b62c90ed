/*
 * Declares the modal vibrography tool contract: the presenter sets graph parameters with a lowest
 * decibel value, adds selectable data units, adds or updates FFT results, adds spectral results
 * flagged as octave bands or not, and reports signal info and subset selection ranges.
 */
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.Vibrography;
using EvraRen.Presenter.Base;

namespace EvraRen.Presenter.Windows.Views
{
    /// <summary>
    /// Interface for the video Fourier analysis tool.
    /// </summary>
    public interface IVibrographyToolView : IModalDialog
    {
        int SubsetSize { get; }
        void SetGraphParameters(GraphParameters parameters, double lowestDecibelValue);
        void AddGraphSeriesSelectorItems(GraphDataUnitBase[] dataUnits);
        void AddVibrographyData(FftResults data);
        void AddVibrographyData(SpectralResults data, bool isOctaveBandsSpectrum);
        void UpdateVibrographyData(FftResults data);
        void RefreshSubsetSelection(int frameOrBatchCount, int subrangeStart);
        void DisplaySignalInfo(SignalInfoResults info, bool areAverages);
        void DisableSubsetAnalysis();
    }
}
