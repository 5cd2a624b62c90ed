/*
 * Modal view for probe coordinates, exchanging point probe names and name–coordinate pairs with
 * its presenter.
 */
using EvraRen.Presenter.Base;
using EvraRen.Domain.DataTypes.Geometry;

using System.Collections.Generic;

namespace EvraRen.Presenter.Dialogs.Views
{
  /// <summary>
  /// Mutable class, so both Name and Coordinates can be reassigned after construction, including by
  /// code holding the same instance.
  /// </summary>
  public class NameCoordinatesPair
  {

    public NameCoordinatesPair(string name, DoublePoint coordinates)
    {
      Name = name;
      Coordinates = coordinates;
    }

    public string Name { get; set; }
    public DoublePoint Coordinates { get; set; }
  }

  /// <summary>
  /// View of 'ProbeCoordinates' modal dialog.
  /// </summary>
  public interface IProbeCoordinatesView : IModalDialog
  {
    void AddPointProbes(IReadOnlyList<string> names);
    void JoinCoordinateData(NameCoordinatesPair[] data);
    NameCoordinatesPair[] GetCoordinateData();
  }
}
