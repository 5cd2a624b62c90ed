/*
 * Gives user-written expressions their evaluation context: math constants and functions, plus
 * accessors that read graph data values, named variables and this expression's result from an
 * earlier frame out of ProjectStorage. SetParameters must run before evaluation so the frame id,
 * expression name and variables are in place. Accessors do not throw on missing data; they set
 * ErrorOccured and return -1, so callers check the flag after evaluating and reset it with
 * ClearErrors. Frame navigation always moves from the requested frame toward the reference frame
 * index, skipping frames without computed data when the reference frame has some.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Computation.ComputedData;

namespace EvraRen.Domain.Computation.Expressions
{
  internal class ExpressionService
  {
    private readonly ProjectStorage _projectStorage;

    private string _expressionName;
    /// <summary>
    /// A negative value selects the last frame in FrameStorage (see GetFrameIndex).
    /// </summary>
    private int _momentFrameId;
    /// <summary>
    /// May be null; GetVariable then flags an error for every name.
    /// </summary>
    private Dictionary<string, double?> _variables;

    //Math constants for convenience
    public double e = Math.E;
    public double E = Math.E;
    public double pi = Math.PI;
    public double Pi = Math.PI;
    public double PI = Math.PI;

    public ExpressionService(ProjectStorage projectStorage)
    {
      _projectStorage = projectStorage;
    }

    /// <summary>
    /// Stays true once set by any accessor; only ClearErrors resets it.
    /// </summary>
    internal bool ErrorOccured { get; private set; }

    internal void ClearErrors()
    {
      ErrorOccured = false;
    }

    internal void SetParameters(int index, string name, Dictionary<string, double?> variables)
    {
      _momentFrameId = index;
      _expressionName = name;
      _variables = variables;
    }

    //Defining exposed methods
    // public for now =P
    #region ExposedMethods

    public double GetGraphData(int index, bool isRefNotDef)
    {
      // With isRefNotDef true the value comes from the reference frame regardless of the current
      // moment.
      var frameIndex = GetFrameIndex(isRefNotDef);
      return GetGraphDataValue(index, frameIndex);
    }

    //Used for non-moment-specific and non-shared data values only
    public double GetGraphData(int index, double initValue)
    {
      // At the reference frame there is no earlier frame, so initValue seeds the series.
      var frameIndex = GetFrameIndex(isRefNotDef: false);
      if (frameIndex == _projectStorage.ReferenceFrameIndexOrNegative)
      {
        return initValue;
      }

      // Example: reference 0 and current frame 3 give frame 2, or an earlier one if frame 2 lacks
      // computed data.
      frameIndex = GetPreviousFrameIndex(frameIndex);
      return GetGraphDataValue(index, frameIndex);
    }

    public double GetPrevious(double initValue)
    {
      var frameIndex = GetFrameIndex(isRefNotDef: false);
      if (frameIndex == _projectStorage.ReferenceFrameIndexOrNegative)
      {
        return initValue;
      }

      frameIndex = GetPreviousFrameIndex(frameIndex);
      // Sign of the walk from the reference toward frameIndex, so frames before the reference are
      // handled too.
      var step = _projectStorage.ReferenceFrameIndexOrNegative < frameIndex ? 1 : -1;

      //Update cache from reference/past to present
      for (var currentIndex = _projectStorage.ReferenceFrameIndexOrNegative; currentIndex != frameIndex; currentIndex += step)
      {
        _projectStorage.GetGraphData(currentIndex, null);
      }

      //Caution: only moment-specific result expressions may be included as indices and therefore this always yields the data from "frameIndex == _momentFrameId - 1"
      var previousComputationResult = _projectStorage.GetGraphData(frameIndex, null).GetExpressionGraphDataUnit(_expressionName);
      // No unit under this expression's name in that frame is treated as an error, not as a value.
      if (previousComputationResult == null)
      {
        ErrorOccured = true;
        return -1;
      }

      return ReturnValueOrError(previousComputationResult.DataValue);
    }

    public double GetVariable(string variableName)
    {
      // A present key with a null value is also flagged, through ReturnValueOrError.
      if (_variables == null || !_variables.ContainsKey(variableName))
      {
        ErrorOccured = true;
        return -1;
      }

      var value = _variables[variableName];
      return ReturnValueOrError(value);
    }

    /// <summary>
    /// Since -1 is also a valid number, only ErrorOccured tells a real -1 apart from a missing
    /// value.
    /// </summary>
    public double ReturnValueOrError(double? value)
    {
      if (value.HasValue)
      {
        return value.Value;
      }

      ErrorOccured = true;
      return -1;
    }

    /// <summary>
    /// Non-nullable overload needs no check; it lets callers pass either type.
    /// </summary>
    public double ReturnValueOrError(double value)
    {
      return value;
    }

    public double abs(double value) => Math.Abs(value);
    public double acos(double value) => Math.Acos(value);
    public double asin(double value) => Math.Asin(value);
    public double atan(double value) => Math.Atan(value);
    public double atan2(double y, double x) => Math.Atan2(y, x);
    public double ceiling(double value) => Math.Ceiling(value);
    public double cos(double value) => Math.Cos(value);
    public double cosh(double value) => Math.Cosh(value);
    public double exp(double value) => Math.Exp(value);
    public double floor(double value) => Math.Floor(value);
    public double log(double value) => Math.Log(value);
    public double log(double a, double newBase) => Math.Log(a, newBase);
    public double log10(double value) => Math.Log10(value);
    public double max(double val1, double val2) => Math.Max(val1, val2);
    public double min(double val1, double val2) => Math.Min(val1, val2);
    public double pow(double a, double power) => Math.Pow(a, power);
    public double round(double value) => Math.Round(value);
    public double sign(double value) => Math.Sign(value);
    public double sin(double value) => Math.Sin(value);
    public double sinh(double value) => Math.Sinh(value);
    public double sqrt(double value) => Math.Sqrt(value);
    public double tan(double value) => Math.Tan(value);
    public double tanh(double value) => Math.Tanh(value);
    public double truncate(double value) => Math.Truncate(value);
    public double previous(double initValue) => GetPrevious(initValue);

    //From documentation:
    //value1 mod value2 // Divides value1 by value2 & returns the remainder.
    //value1 quo value2 // Divides value1 by value2 & returns the quotient.
    #endregion

    #region HelperMethods
    private int GetFrameIndex(bool isRefNotDef)
    {
      // Example: _momentFrameId -1 with 5 stored frames yields 4.
      if (isRefNotDef)
      {
        return _projectStorage.ReferenceFrameIndexOrNegative;
      }

      //Negative implies current definition
      return _momentFrameId < 0 ? _projectStorage.FrameStorage.Count - 1 : _momentFrameId;
    }

    private int GetPreviousFrameIndex(int currentFrameIndex)
    {
      // When storage is empty or any scene lacks computed data at the reference frame, frames are
      // stepped without checking computed data.
      var precomputationExists = !_projectStorage.IsEmpty && _projectStorage.SceneStorages.All(item => item.ComputedData[_projectStorage.ReferenceFrameIndexOrNegative] != null);

      do
      {
        // Moves one frame toward the reference; callers handle the reference frame itself before
        // calling.
        currentFrameIndex = currentFrameIndex > _projectStorage.ReferenceFrameIndexOrNegative ? currentFrameIndex - 1 : currentFrameIndex + 1;

        if (!precomputationExists)
        {
          //Just pure logic here
          return currentFrameIndex;
        }

        // Every scene must have computed data at the frame; otherwise the walk continues toward
        // the reference.
        if (_projectStorage.SceneStorages.All(item => item.ComputedData[currentFrameIndex] != null))
        {
          return currentFrameIndex;
        }
      } while (currentFrameIndex != _projectStorage.ReferenceFrameIndexOrNegative);

      throw new InvalidOperationException("No moment with computed data was found!");
    }

    /// <summary>
    /// When storage is empty, frameIndex is ignored and the reference graph data is read instead.
    /// </summary>
    private double GetGraphDataValue(int graphDataIndex, int frameIndex)
    {
      //Cache commands should be issued in a higher level
      var singleData = (
        _projectStorage.IsEmpty ? _projectStorage.GetReferenceGraphData(typeof(ExpressionsLifetimeManager)) : _projectStorage.GetGraphData(frameIndex, typeof(ExpressionsLifetimeManager))
      ).GetGraphDataUnitsByIndices(new[] { graphDataIndex })[0];

      return ReturnValueOrError(singleData.DataValue);
    }
    #endregion
  }
}
