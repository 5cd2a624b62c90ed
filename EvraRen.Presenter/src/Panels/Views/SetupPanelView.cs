/*
 * Value types grouping computation settings for the setup panel.
 */
using EvraRen.Presenter.Base;
using EvraRen.Domain.DataTypes.ProjectInfo;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.DataTypes.Settings;

namespace EvraRen.Presenter.Panels.Views
{
  public struct BasicComputationParameters
  {
    public int TemplateWidth;
    public int TemplateHeight;
    public DigitalImageCorrelation.CorrelationSpeed CorrelationSpeed;
    public DigitalImageCorrelation.CorrelatedParameters TransformType;
  }

  /// <summary>
  /// Holds three separate BasicComputationParameters sets, Single, LR and Width, beside the shared
  /// interval, density and multiplier.
  /// </summary>
  public struct ComputationParameters
  {
    public int CorrelationFrameInterval;
    public int VectorDensity;
    public double VectorMultiplier;
    public BasicComputationParameters Single;
    public BasicComputationParameters LR;
    public BasicComputationParameters Width;
  }
}
