/*
 * Expected output of a line and dataset intersection test: the point is written to XML as the
 * Result element through a MutableDoublePoint wrapper, with separate X and Y tolerances.
 */
using System.Xml.Serialization;
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.Computation.Geometry.Tests.Data
{
  public class LineAndDatasetIntersectionOutput
  {
    [XmlIgnore]
    public DoublePoint Result { get; set; }

    [XmlElement("Result")]
    public MutableDoublePoint SerializedResult
    {
      get => new MutableDoublePoint(Result);
      set => Result = value.GetDoublePoint();
    }

    public double  ResultXTolerance { get; set; }
    public double  ResultYTolerance { get; set; }
  }
}
