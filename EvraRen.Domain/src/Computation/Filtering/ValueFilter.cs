/*
 * A named, serializable preset that combines selected graph data series across several frames into
 * one value per series, using average, minimum, maximum, median or standard deviation. Series are
 * persisted as identifiers; UpdateIndices resolves them to indices in the reference graph data,
 * and GetGraphData needs those indices. Active state is not stored here but delegated to a
 * manager, so SetManager must be called before IsActive is used. GetGraphData walks from the
 * requested frame toward the reference frame, stopping once the timestamp distance exceeds
 * FilteredTimeWindowSize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.Repository;
using EvraRen.Utilities;

namespace EvraRen.Domain.Computation.Filtering
{
  [DataContract]
  public class ValueFilter : IManagedPreset
  {
    private IActivityPresetManager _manager;

    public ValueFilter(string name, GraphDataSelectorType function, double filteredTimeWindowSize, GraphDataSeriesIdentifier[] seriesIdentifiers)
    {
      Name = name;
      Function = function;
      FilteredTimeWindowSize = filteredTimeWindowSize;
      // Each identifier is replaced by its Clone() result; null entries stay null.
      SeriesIdentifiers = seriesIdentifiers.Select(item => (GraphDataSeriesIdentifier)item?.Clone()).ToArray();
    }

    public bool IsActive
    {
      get => _manager.IsPresetNameActive(Name);
      internal set => _manager.SetPresetNameAsActive(Name, value);
    }

    [DataMember]
    public GraphDataSelectorType Function { get; private set; }
    [DataMember]
    public double FilteredTimeWindowSize { get; private set; }
    [DataMember]
    public GraphDataSeriesIdentifier[] SeriesIdentifiers { get; private set; }

    /// <summary>
    /// Not serialized, so it is null after loading until UpdateIndices runs.
    /// </summary>
    public int[] SeriesIndices { get; private set; }

    public string Name { get; set; }

    public void SetManager(IActivityPresetManager manager)
    {
      if (manager == null)
      {
        throw new ArgumentNullException(nameof(manager));
      }

      _manager = manager;
    }

    /// <summary>
    /// Arrays are assigned by reference, so both presets share them afterwards.
    /// </summary>
    public void AssignFrom(IPreset preset)
    {
      if (!(preset is ValueFilter valueFilter))
      {
        throw new ArgumentException(FormattableString.Invariant($"Only {nameof(ValueFilter)} preset can be assigned!"));
      }

      Name = valueFilter.Name;
      SeriesIndices = valueFilter.SeriesIndices;
      Function = valueFilter.Function;
      FilteredTimeWindowSize = valueFilter.FilteredTimeWindowSize;
      SeriesIdentifiers = valueFilter.SeriesIdentifiers;
    }

    [OnDeserialized]
    private void OnValuesDeserialized(StreamingContext context)
    {
      //Old versions did not contain function
      if (Function == GraphDataSelectorType.None)
      {
        Function = GraphDataSelectorType.Average;
      }
    }

    public override string ToString() => Name;

    /// <summary>
    /// Identifiers absent from the reference are skipped and the rest are sorted ascending, so the
    /// order can differ from SeriesIdentifiers. Example: indices 7, -1, 3 give [3, 7].
    /// </summary>
    internal void UpdateIndices(ProjectStorage projectStorage)
    {
      var reference = projectStorage.GetReferenceGraphData(typeof(ValueFilteringManager));

      var indices = new List<int>();
      foreach (var identifier in SeriesIdentifiers)
      {
        var dataIndex = reference.GetGraphDataIndex(true, identifier.ToString());
        if (dataIndex != -1)
        {
          indices.Add(dataIndex);
        }
      }

      indices.Sort();
      SeriesIndices = indices.ToArray();
    }

    internal FilteredGraphDataUnit[] GetGraphData(ProjectStorage projectStorage, int frameIndex)
    {
      // -1 marks the reference: values pass through, and standard deviation reports 0 since there
      // is only one sample.
      if (frameIndex == -1)
      {
        return projectStorage.GetReferenceGraphData(typeof(ValueFilteringManager))
          .GetGraphDataUnitsByIndices(SeriesIndices)
          .Select(item => new FilteredGraphDataUnit(Function == GraphDataSelectorType.StandardDeviation ? 0 : item.DataValue, item, Name))
          .ToArray();
      }

      var referenceFrameIndex = projectStorage.ReferenceFrameIndexOrNegative;

      var planningFuture = frameIndex > referenceFrameIndex;//Planning
      var originalComputationTimestamp = projectStorage.FrameStorage.GetMeasuredData(frameIndex).ComputationTimestampSeconds;//We measure the time distance from the original frame

      var relevantSeries = new List<GraphDataUnitBase[]>();

      // Both ends are inclusive. Example: frame 5, reference 2, timestamps 10, 9, 8, 7 for frames
      // 5 to 2, window 2: frames 5, 4, 3 are used and frame 2 stops the walk since 10 - 7 = 3 > 2.
      for (var step = frameIndex;
           planningFuture ? step >= referenceFrameIndex : step <= referenceFrameIndex;
           step += (planningFuture ? -1 : 1))
      {
        var computationTimestamp = projectStorage.FrameStorage.GetMeasuredData(step).ComputationTimestampSeconds;
        if (Math.Abs(originalComputationTimestamp - computationTimestamp) > FilteredTimeWindowSize)
          break;

        var steppedValue = projectStorage.GetGraphData(step, typeof(ValueFilteringManager))
          .GetGraphDataUnitsByIndices(SeriesIndices);

        relevantSeries.Add(steppedValue);

        //If original moment - check if is precomputed. Otherwise abort
        if (step == frameIndex && projectStorage.SceneStorages.Any(item => item.ComputedData[step] == null))
            break;
      }

      //SUM UP SERIES
      var result = new FilteredGraphDataUnit[SeriesIndices.Length];
      for (var index = 0; index < SeriesIndices.Length; index++)
      {
        //[moment][index]<double>
        var items = relevantSeries.Select(item => item[index]).ToArray();
        // Null values are dropped; if all are null, the result value stays null.
        var resultValues = items.Select(item => item.DataValue).Where(item => item != null).ToArray();

        double? value = null;

        if (resultValues.Any())
        {
          switch (Function)
          {
            case GraphDataSelectorType.Average:
              value = resultValues.Average();
              break;

            case GraphDataSelectorType.Minimum:
              value = resultValues.Min();
              break;

            case GraphDataSelectorType.Maximum:
              value = resultValues.Max();
              break;

            case GraphDataSelectorType.Median:
              // Picks the element at Length / 2 of the sorted values with no averaging: [1, 2, 3,
              // 4] gives 3.
              value = resultValues.OrderBy(item => item).ElementAt(resultValues.Length / 2);
              break;

            case GraphDataSelectorType.StandardDeviation:

              var average = resultValues.Average();
              if (average != null)
              {
                // Population deviation (divides by count): [2, 4] has average 3 and gives sqrt(1)
                // = 1.
                value = Math.Sqrt(resultValues.Where(item => item != null).Average(item => Math.Pow(item.Value - average.Value, 2)));
              }

              break;

            default:
              // Any other function, None included, throws.
              throw new NotSupportedException("ValueFilter - GetGraphData");
          }
        }

        result[index] = new FilteredGraphDataUnit(value, items[0], Name);
      }

      return result;
    }
  }
}
