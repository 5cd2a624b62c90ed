/*
 * Selects between spectral density and octave bands spectrum output.
 */
namespace EvraRen.Presenter.Windows
{
    public enum SpectrumType
    {
        SpectralDensity, OctaveBandsSpectrum,
    }
}
