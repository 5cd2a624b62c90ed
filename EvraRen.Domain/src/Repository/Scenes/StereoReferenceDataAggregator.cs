/*
 * Keeps right-camera copies of reference primitives matched to their left-camera originals in a
 * stereo pair. The base class calls the AddPrimitiveToTarget and ChangePrimitive overrides, which
 * branch on primitive type. Each handler starts from left-camera positions and picks a starting
 * estimate: a stored one, the one at the nearest correlable point, or a translation from the
 * current left point to the current right point. It runs the shared single-shot correlator to find
 * right-camera positions, stores the new estimates on the left primitive and moves the right one.
 * When a calibration is set, a 3D point mapper built from it triangulates chain-probe endpoints
 * and projects their dividers into both images.
 */
using System;
using System.Linq;
using CameraCalibration_NET;
using DigitalImageCorrelation;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.Computers;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Cameras;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.NumericsBridge;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Utilities;
using SharedCvTypes;
using DoublePoint = EvraRen.Domain.DataTypes.Geometry.DoublePoint;
using DoubleLine = EvraRen.Domain.DataTypes.Geometry.DoubleLine;
using ReferencePrimitiveBase = EvraRen.Domain.DataTypes.Primitives.ReferencePrimitiveBase;

namespace EvraRen.Domain.Repository.Scenes
{
  public class StereoReferenceDataAggregator : ReferenceDataAggregator
  {
    #region Static methods.

    #endregion

    #region Fields and properties.

    /// <summary>
    /// Created once in the constructor and used by every add and change handler. It holds the
    /// frames, calibration and parameters passed in through the Set and Update methods below, and
    /// Dispose releases it.
    /// </summary>
    private readonly SingleShotCorrelator _pointCorrelator;

    /// <summary>
    /// Stays null until a non-null calibration arrives. While it is null, GetPointMm returns
    /// Invalid and every chain-probe divider is set to Invalid.
    /// </summary>
    private ScenePointMapper3D _pointMapper = null;

    #endregion

    #region Constructors and destructors.

    /// <summary>
    /// The base array order fixes the layout: _referenceData[0] is the left camera's data and
    /// _referenceData[1] is the right camera's, as the two properties below assume.
    /// </summary>
    public StereoReferenceDataAggregator(ReferenceTrackedData leftReferenceData, ReferenceTrackedData rightReferenceData)
      : base(new[] { leftReferenceData, rightReferenceData })
    {
      _pointCorrelator = new SingleShotCorrelator();
    }

    #endregion

    #region Event subscriber methods.

    #endregion

    #region Event raising methods.

    #endregion

    #region Other public methods.

    #endregion

    #region Other non-public methods.

    private ReferenceTrackedData LeftReferenceData { get { return _referenceData[0]; } }

    private ReferenceTrackedData RightReferenceData { get { return _referenceData[1]; } }

    /// <summary>
    /// Passes through whatever the correlator reports about its current parameters.
    /// UpdateCorrelationParameters makes the correlator reload them.
    /// </summary>
    public string ProblemsWithCorrelationParameters { get { return _pointCorrelator.ProblemsWithParameters; } }

    /// <summary>
    /// Single-point form of the batch lookup below. It yields null when no correlable point in the
    /// left data has an estimate yet.
    /// </summary>
    private PerspectiveTransformMatrix? GetClosestValidEstimate(DoublePoint position)
    {
      return GetClosestValidEstimates(new[] { position })[0];
    }

    /// <summary>
    /// Pairs each correlable left point with its estimate by position (Zip stops at the shorter
    /// sequence) and keeps only pairs whose estimate is set. Each query then takes the estimate of
    /// the nearest kept point. Example: kept points (0,0) with A and (20,0) with B, and (10,0)
    /// dropped for a null estimate; a query at (12,0) is 12 from A's point and 8 from B's, so it
    /// gets B.
    /// </summary>
    private PerspectiveTransformMatrix?[] GetClosestValidEstimates(DoublePoint[] positions)
    {
      var validPositionsWithEstimates = LeftReferenceData
        .GetCorrelablePoints()
        .Zip(
          LeftReferenceData.GetCorrelationEstimates(),
          (pos, est) => new { Position = pos, Estimate = est })
          .Where(item => item.Estimate != null)
          .ToArray();

      var result = new PerspectiveTransformMatrix?[positions.Length];

      // With nothing to borrow, every slot stays null, but the array length still matches
      // positions so callers can index it in parallel.
      if (validPositionsWithEstimates.Length == 0) {
        return result;
      }

      for (var i = 0; i < result.Length; ++i) {
        var pos = positions[i];

        var closest = validPositionsWithEstimates.MinBy(item => pos.DistanceTo(item.Position));

        result[i] = closest.Estimate;
      }

      return result;
    }

    /// <summary>
    /// Perform correlation.
    /// </summary>
    public DoublePoint[] FindPointsInRightCamera(DoublePoint[] leftPositions, bool isReference, out bool[] pointValidities)
    {
      // For reference points, each correlation is seeded with the nearest known estimate.
      // Otherwise every seed is null and the correlator starts without a guess.
      var estimates = isReference ?
        GetClosestValidEstimates(leftPositions) :
        new PerspectiveTransformMatrix?[leftPositions.Length];

      PerspectiveTransformMatrix?[] rightEstimates;

      var rightPositions = _pointCorrelator.Correlate(leftPositions, estimates, out rightEstimates);
      // A point counts as found only when the correlator returned an estimate and that estimate
      // reports IsValid; the position itself is returned either way.
      pointValidities = rightEstimates.Select(item => item != null && item.Value.IsValid).ToArray();

      return rightPositions;
    }

    /// <summary>
    /// Triangulates one point seen at leftPointPx in the left image and rightPointPx in the right
    /// image into scene coordinates. It returns Invalid when no calibration has been set.
    /// </summary>
    public DoublePoint GetPointMm(DoublePoint leftPointPx, DoublePoint rightPointPx)
    {
      if (_pointMapper == null) {
        return DoublePoint.Invalid;
      }

      // does not mutate rightPoint.
      var rightPointRectified = rightPointPx;

      var result = _pointMapper.ReconstructPoint(new[] { leftPointPx.ToNullablePointD(), rightPointRectified.ToNullablePointD() });

      return new DoublePoint(result);
    }

    /// <summary>
    /// Rebuilds a chain probe's dividers in 3D so the left and right images show the same physical
    /// positions. The endpoints are triangulated, the line may be lengthened, and the divider
    /// points are generated along it and projected into both cameras.
    /// </summary>
    private void RepositionChainProbeDividers(int chainProbeIndex)
    {
      var leftProbe = (ReferenceChainProbe)LeftReferenceData.FindPrimitiveByTypeIndex(PrimitiveType.ChainProbe, chainProbeIndex);
      var rightProbe = (ReferenceChainProbe)RightReferenceData.FindPrimitiveByTypeIndex(PrimitiveType.ChainProbe, chainProbeIndex);

      var leftStartPoint = leftProbe.Line.StartPoint;
      var leftEndPoint = leftProbe.Line.EndPoint;

      var rightStartPoint = rightProbe.Line.StartPoint;
      var rightEndPoint = rightProbe.Line.EndPoint;

      // Without a mapper nothing can be triangulated, and with coincident left endpoints the
      // direction is undefined, so every divider is marked Invalid instead. ToArray gives the
      // right probe its own copy rather than a shared array.
      if (_pointMapper == null || leftStartPoint.Equals(leftEndPoint)) {
        for (var idx = 0; idx < leftProbe.Dividers.Length; ++idx) {
          leftProbe.Dividers[idx] = DoublePoint.Invalid;
        }

        rightProbe.Dividers = leftProbe.Dividers.ToArray();
        return;
      }

      // Each endpoint is triangulated from the matching left and right pixel pair. Despite the
      // variable names, these are 3D scene points, not left-image points.
      var leftStartPointMm = GetPointMm(leftStartPoint, rightStartPoint);
      var leftEndPointMm = GetPointMm(leftEndPoint, rightEndPoint);

      var line = new DoubleLine(leftStartPointMm, leftEndPointMm);
      var lineMid = (line.StartPoint + line.EndPoint) / 2.0;
      var lineDir = line.Vector.GetNormalized();
      var lineLength = line.Length;
      // The probe adjusts its own parameters from the measured length and reports the length it
      // needs. The second argument is true when the left data is not in the middle of entering a
      // primitive.
      var desiredLengthWithDividers = leftProbe.AdjustParameters(lineLength, !LeftReferenceData.EnteringPrimitive);

      // Only a longer requirement moves the endpoints, and both move outward by the same amount
      // about the midpoint. Example: length 80, desired 100, so start = mid − dir·50 and end = mid
      // + dir·50, each 10 farther out. The new ends are projected into camera 0 (left) and camera
      // 1 (right). Otherwise the original pixel endpoints are kept.
      if (desiredLengthWithDividers > lineLength) {
        leftStartPointMm = lineMid - lineDir * desiredLengthWithDividers / 2;
        leftEndPointMm = lineMid + lineDir * desiredLengthWithDividers / 2;

        leftStartPoint = new DoublePoint(_pointMapper.ProjectPoint(leftStartPointMm.ToPointD3D(), 0));
        leftEndPoint = new DoublePoint(_pointMapper.ProjectPoint(leftEndPointMm.ToPointD3D(), 0));
        rightStartPoint = new DoublePoint(_pointMapper.ProjectPoint(leftStartPointMm.ToPointD3D(), 1));
        rightEndPoint = new DoublePoint(_pointMapper.ProjectPoint(leftEndPointMm.ToPointD3D(), 1));
      }

      // The points are generated from the midpoint and direction, using the ratio
      // OriginalGaugeLength / GaugeSpan and a count of Dividers.Length − 2.
      var dividerPointsMm = DividedLine.Create(
        lineMid.ToPointD3D(), lineDir.ToPointD3D(),
        leftProbe.OriginalGaugeLength / leftProbe.GaugeSpan, (uint)(leftProbe.Dividers.Length - 2))
        .GeneratePoints().Select(item => new DoublePoint(item)).ToArray();

      var dividerPointsLeft = new DoublePoint[dividerPointsMm.Length];
      var dividerPointsRight = new DoublePoint[dividerPointsMm.Length];

      // Both images get projections of the same 3D point, so left and right dividers stay in
      // one-to-one order.
      for (var i = 0; i < dividerPointsMm.Length; ++i) {
        var pos3d = dividerPointsMm[i].ToPointD3D();
        dividerPointsLeft[i] = new DoublePoint(_pointMapper.ProjectPoint(pos3d, 0));
        dividerPointsRight[i] = new DoublePoint(_pointMapper.ProjectPoint(pos3d, 1));
      }

      LeftReferenceData.LineProbeModifier.ChangeWithDividers(PrimitiveType.ChainProbe, chainProbeIndex, leftStartPoint, leftEndPoint, dividerPointsLeft);
      RightReferenceData.LineProbeModifier.ChangeWithDividers(PrimitiveType.ChainProbe, chainProbeIndex, rightStartPoint, rightEndPoint, dividerPointsRight);
    }

    /// <summary>
    /// Disposes the mapper and nulls the field so later null checks treat it as absent. A second
    /// call does nothing.
    /// </summary>
    private void ReleasePointMapperIfAny()
    {
      if (_pointMapper != null) {
        _pointMapper.Dispose();
        _pointMapper = null;
      }
    }
    #endregion

    #region Overrides

    /// <summary>
    /// The base data is released first, then the correlator, then the mapper.
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();

      if (_pointCorrelator != null) {
        _pointCorrelator.Dispose();
      }

      ReleasePointMapperIfAny();
    }

    /// <summary>
    /// The correlator correlates against these frames, so both must be set before any add or change
    /// handler runs.
    /// </summary>
    public void SetLeftReferenceFrame(CountedRef<CameraFrameData> frame)
    {
      _pointCorrelator.SetLeftFrame(frame);
    }

    public void SetRightReferenceFrame(CountedRef<CameraFrameData> frame)
    {
      _pointCorrelator.SetRightFrame(frame);
    }

    /// <summary>
    /// The correlator takes the calibration even when it is null. The old mapper is always
    /// disposed, and a new one exists only for a non-null calibration.
    /// </summary>
    public void SetStereoCameraCalibration(StereoCalibrationInfo calibration)
    {
      _pointCorrelator.SetStereoCameraCalibration(calibration);

      ReleasePointMapperIfAny();

      if (calibration != null) {
        _pointMapper = new ScenePointMapper3D(calibration);
      }

      // Before the left data is initialized there are no probes to reposition, so only the mapper
      // is refreshed.
      if (!LeftReferenceData.IsInitialized) {
        return;
      }

      var chainProbesCount = LeftReferenceData.GetChainProbes().Length;

      // Every chain probe is repositioned against the new mapper; with no mapper, all of their
      // dividers become Invalid. _dataSyncInProgress is raised for the whole loop, and a single
      // FireMiscDataChanged call follows it.
      if (chainProbesCount > 0) {

        _dataSyncInProgress = true;

        for (var i = 0; i < chainProbesCount; ++i) {
          RepositionChainProbeDividers(i);
        }

        _dataSyncInProgress = false;

        FireMiscDataChanged();
      }
    }

    internal void UpdateCorrelationParameters()
    {
      _pointCorrelator.UpdateParameters();
    }


    /// <summary>
    /// Only receivers[0] is filled. The sender's newest primitive is wrapped with
    /// CreatePrimitiveAsDecorator, added to the receiver and then placed by the type handler. An
    /// unlisted type throws InvalidOperationException.
    /// </summary>
    protected override void AddPrimitiveToTarget(
      ReferenceTrackedData sender, ReferenceTrackedData[] receivers,
      PrimitiveType primitiveType, int endpointOrPointInGroupOrVertexIndex)
    {
      var receiver = receivers[0];

      switch (primitiveType) {
        case PrimitiveType.PointProbe:
        case PrimitiveType.CalibrationProbe:
          AddPointPrimitive(sender, receiver, primitiveType);
          break;
        case PrimitiveType.PolylineProbe:
        case PrimitiveType.LineProbe:
        case PrimitiveType.ForceGauge:
          AddLinePrimitive(sender, receiver, primitiveType);
          break;
        case PrimitiveType.ChainProbe:
          AddChainProbe(sender, receiver);
          break;
        case PrimitiveType.PointGroup:
          AddPointGroup(sender, receiver, endpointOrPointInGroupOrVertexIndex);
          break;
        case PrimitiveType.Surface:
          // The surface copy is added first. Each vertex is then correlated through
          // ChangePrimitive with polygon index −1 and vertex i, one call per vertex.
          var received = sender.GetSurfaces().Last();

          var primitiveCopy = ReferencePrimitiveBase.CreatePrimitiveAsDecorator(received);
          receiver.AddPrimitive(primitiveCopy);

          for (var i = 0; i < received.Vertices.Count; ++i) {
            ChangePrimitive(sender, receivers, primitiveType, -1, i, null);
          }
          break;
        case PrimitiveType.GridArea:
          // Grid areas are copied as they are, with no correlation step.
          var gridAreaCopy = ReferencePrimitiveBase.CreatePrimitiveAsDecorator(sender.GetGridArea());
          receiver.AddPrimitive(gridAreaCopy);
          break;
        default:
          throw new InvalidOperationException("AddPrimitiveToTarget - PrimitiveType");
      }
    }

    /// <summary>
    /// Takes the sender's primitive at index −1. Single() throws unless it has exactly one estimate
    /// entry.
    /// </summary>
    private void AddPointPrimitive(ReferenceTrackedData sender, ReferenceTrackedData receiver, PrimitiveType primitiveType)
    {
      var received = sender.FindPrimitiveByTypeIndex(primitiveType, -1);

      var receivedEst = ((IEstimated)received);
      var receivedPos = ((IPoint)received).Position;
      var anEstimate = receivedEst.Estimates.Single();

      DoublePoint rightPosResult;

      // A stored estimate maps the point directly and skips correlation. Otherwise the correlator
      // is seeded from the nearest known estimate, and its result is saved back on the sender's
      // primitive.
      if (anEstimate != null) {
        rightPosResult = anEstimate.Value.MapPoint(receivedPos);
      }
      else {
        rightPosResult = _pointCorrelator.Correlate(receivedPos, GetClosestValidEstimate(receivedPos), out anEstimate);
        receivedEst.SetEstimate(0, anEstimate);
      }

      // The copy must be in the receiver before ChangeProbe can move it to the right-camera
      // position.
      var primitiveCopy = ReferencePrimitiveBase.CreatePrimitiveAsDecorator(received);
      receiver.AddPrimitive(primitiveCopy);
      receiver.ChangeProbe(primitiveType, -1, rightPosResult);
    }

    /// <summary>
    /// Points are ordered start, end, then any dividers, and estimates are indexed in that same
    /// order.
    /// </summary>
    private void AddLinePrimitive(ReferenceTrackedData sender, ReferenceTrackedData receiver, PrimitiveType primitiveType)
    {
      var received = sender.FindPrimitiveByTypeIndex(primitiveType, -1);
      var receivedEst = ((IEstimated)received);
      var receivedDividedLine = received as IDividedLine;

      var receivedLine = ((ILine)received).Line;

      var receivedPoints = new[] { receivedLine.StartPoint, receivedLine.EndPoint };

      var receivedEstimates = receivedEst.Estimates.ToArray();

      if (receivedDividedLine != null) {
        receivedPoints = receivedPoints.Concat(receivedDividedLine.Dividers).ToArray();
      }

      var resultingRightPositions = new DoublePoint[receivedPoints.Length];

      // Points that already have an estimate are mapped directly. The remaining slots are filled
      // by the batch correlation below.
      for (var i = 0; i < receivedEstimates.Length; ++i) {
        if (receivedEstimates[i] != null) {
          resultingRightPositions[i] = receivedEstimates[i].Value.MapPoint(receivedPoints[i]);
        }
      }

      // ToArray is needed here: the Where lambda reads receivedEstimates, which the out argument
      // below replaces, and a deferred query would then index the new, shorter array. Example:
      // estimates [A, null, null] give ids 1 and 2 for correlation.
      var invalidEstimatesWithIndices = receivedPoints
        .Select((item, id) => new { Pos = item, Id = id })
        .Where(item => receivedEstimates[item.Id] == null)
        .ToArray();

      if (invalidEstimatesWithIndices.Length != 0) {
        var itemsForCorrelation = invalidEstimatesWithIndices
          .Select(item => item.Pos)
          .ToArray();
        // After this call receivedEstimates holds one entry per batch item, so it is indexed by i
        // while positions and stored estimates go back to the original id.
        var correlatedItems = _pointCorrelator.Correlate(itemsForCorrelation, GetClosestValidEstimates(itemsForCorrelation), out receivedEstimates);

        for (var i = 0; i < invalidEstimatesWithIndices.Length; ++i) {
          var index = invalidEstimatesWithIndices[i].Id;
          resultingRightPositions[index] = correlatedItems[i];
          receivedEst.SetEstimate(index, receivedEstimates[i]);
        }
      }

      var primitiveCopy = ReferencePrimitiveBase.CreatePrimitiveAsDecorator(received);
      receiver.AddPrimitive(primitiveCopy);

      // Plain lines take only the two endpoints. Divided lines also receive every position after
      // the first two as dividers.
      if (receivedDividedLine == null) {
        receiver.ChangeProbe(
          primitiveType, -1, resultingRightPositions[0], resultingRightPositions[1]);
      }
      else {
        receiver.LineProbeModifier.ChangeWithDividers(
          primitiveType, -1, resultingRightPositions[0], resultingRightPositions[1],
          resultingRightPositions.Skip(2).ToArray());
      }
    }

    /// <summary>
    /// Chain-probe endpoints are always correlated without seeds, and the returned estimates are
    /// dropped. The dividers are then rebuilt from the 3D geometry rather than correlated.
    /// </summary>
    private void AddChainProbe(ReferenceTrackedData sender, ReferenceTrackedData receiver)
    {
      var received = (ReferenceChainProbe)sender.FindPrimitiveByTypeIndex(PrimitiveType.ChainProbe, -1);

      var receivedPoints = new[] { received.Line.StartPoint, received.Line.EndPoint };

      var estimates = new PerspectiveTransformMatrix?[2];

      PerspectiveTransformMatrix?[] newEstimates;

      var resultingRightPositions = _pointCorrelator.Correlate(receivedPoints, estimates, out newEstimates);

      var primitiveCopy = ReferencePrimitiveBase.CreatePrimitiveAsDecorator(received);
      receiver.AddPrimitive(primitiveCopy);
      receiver.ChangeProbe(PrimitiveType.ChainProbe, -1, resultingRightPositions[0], resultingRightPositions[1]);

      RepositionChainProbeDividers(-1);
    }

    /// <summary>
    /// A negative pointIndex means a new group: the whole group is copied and every point is
    /// appended. Otherwise only that one point is appended to the existing right group; for
    /// example, pointIndex 3 loops over i = 3 only.
    /// </summary>
    private void AddPointGroup(ReferenceTrackedData sender, ReferenceTrackedData receiver, int pointIndex)
    {
      var received = (ReferencePointGroup)sender.FindPrimitiveByTypeIndex(PrimitiveType.PointGroup, -1);

      int startPointIndex, endPointIndex;

      if (pointIndex < 0) {
        var primitiveCopy = (ReferencePointGroup)ReferencePrimitiveBase.CreatePrimitiveAsDecorator(received);
        receiver.AddPrimitive(primitiveCopy);

        startPointIndex = 0;
        endPointIndex = received.Points.Count;
      }
      else {
        startPointIndex = pointIndex;
        endPointIndex = pointIndex + 1;
      }

      for (var i = startPointIndex; i < endPointIndex; ++i) {
        var receivedPoint = received.Points[i];

        var estimate = received.Estimates[i];

        // Missing estimates are found by correlation and saved on the left group. Existing
        // estimates map the point directly.
        if (estimate == null) {
          DoublePoint resultOfCorrelation = _pointCorrelator.Correlate(receivedPoint, GetClosestValidEstimate(receivedPoint), out estimate);

          received.SetEstimate(i, estimate);
          receiver.PointGroupModifier.AddPoint(-1, resultOfCorrelation);
        }
        else {
          DoublePoint resultOfCorrelation = estimate.Value.MapPoint(receivedPoint);

          receiver.PointGroupModifier.AddPoint(-1, resultOfCorrelation);
        }
      }
    }

    /// <summary>
    /// The correlation always runs from left to right. The sender only decides whether the seed
    /// comes from left estimates or from the user's current right placement.
    /// </summary>
    protected override void ChangePrimitive(
      ReferenceTrackedData sender, ReferenceTrackedData[] receivers,
      PrimitiveType primitiveType, int primitiveOrPolygonIndex, int endpointOrPointInGroupOrVertexIndex, DoublePoint[] positionsMm)
    {
      var manipulatedInLeftCamera = sender == LeftReferenceData;

      switch (primitiveType) {
        case PrimitiveType.PointProbe:
        case PrimitiveType.CalibrationProbe:
          ChangePointPrimitive(manipulatedInLeftCamera, primitiveType, primitiveOrPolygonIndex);
          break;
        case PrimitiveType.PolylineProbe:
        case PrimitiveType.LineProbe:
        case PrimitiveType.ForceGauge:
          ChangeLinePrimitive(manipulatedInLeftCamera, primitiveType, primitiveOrPolygonIndex, endpointOrPointInGroupOrVertexIndex);
          break;
        case PrimitiveType.ChainProbe:
          ChangeChainProbe(manipulatedInLeftCamera, primitiveOrPolygonIndex, endpointOrPointInGroupOrVertexIndex);
          break;
        case PrimitiveType.PointGroup:
          ChangePointGroup(manipulatedInLeftCamera, primitiveOrPolygonIndex, endpointOrPointInGroupOrVertexIndex);
          break;
        case PrimitiveType.Surface:
        case PrimitiveType.GridArea:
          ChangePolygonalArea(manipulatedInLeftCamera, primitiveType, primitiveOrPolygonIndex, endpointOrPointInGroupOrVertexIndex);
          break;
        default:
          throw new InvalidOperationException("ChangePrimitive - PrimitiveType");
      }
    }

    /// <summary>
    /// A left edit seeds from the stored estimate or, failing that, the nearest one. A right edit
    /// seeds with a translation from the left position to the current right position, so the
    /// correlator starts where the user placed the right point. The left estimate and right
    /// position are overwritten either way.
    /// </summary>
    private void ChangePointPrimitive(bool manipulatedInLeftCamera, PrimitiveType primitiveType, int primitiveIndex)
    {
      var leftPoint = (IPoint)LeftReferenceData.FindPrimitiveByTypeIndex(primitiveType, primitiveIndex);
      var rightPoint = (IPoint)RightReferenceData.FindPrimitiveByTypeIndex(primitiveType, primitiveIndex);

      var leftPointAsEstimated = (IEstimated)leftPoint;

      var estimateInitial = manipulatedInLeftCamera
        ? leftPointAsEstimated.Estimates[0] ?? GetClosestValidEstimate(leftPoint.Position)
        : PerspectiveTransformMatrix.CreateTranslation(leftPoint.Position, rightPoint.Position);

      var position = _pointCorrelator.Correlate(leftPoint.Position, estimateInitial, out var newEstimate);

      leftPointAsEstimated.SetEstimate(0, newEstimate);

      RightReferenceData.ChangeProbe(primitiveType, primitiveIndex, position);
    }

    private void ChangeLinePrimitive(bool manipulatedInLeftCamera, PrimitiveType primitiveType, int primitiveIndex, int endpointIndex)
    {
      var leftPrimitive = (ILine)LeftReferenceData.FindPrimitiveByTypeIndex(primitiveType, primitiveIndex);

      var rightPrimitive = (ILine)RightReferenceData.FindPrimitiveByTypeIndex(primitiveType, primitiveIndex);

      var leftPointAsEstimated = (IEstimated)leftPrimitive;

      // Dividers take part only when both sides are polyline probes. Otherwise just the two
      // endpoints are handled.
      var leftPolylineProbe = leftPrimitive as ReferencePolylineProbe;
      var rightPolylineProbe = rightPrimitive as ReferencePolylineProbe;

      var leftPoints = new[] { leftPrimitive.Line.StartPoint, leftPrimitive.Line.EndPoint };
      var rightPoints = new[] { rightPrimitive.Line.StartPoint, rightPrimitive.Line.EndPoint };

      if (leftPolylineProbe != null && rightPolylineProbe != null) {
        leftPoints = leftPoints.Concat(leftPolylineProbe.Dividers).ToArray();
        rightPoints = rightPoints.Concat(rightPolylineProbe.Dividers).ToArray();
      }

      if (endpointIndex >= 0) {
        var leftPoint = leftPoints[endpointIndex];

        var estimateInitial = manipulatedInLeftCamera
          ? leftPointAsEstimated.Estimates[endpointIndex] ?? GetClosestValidEstimate(leftPoint)
          : PerspectiveTransformMatrix.CreateTranslation(leftPoint, rightPoints[endpointIndex]);

        rightPoints[endpointIndex] = _pointCorrelator.Correlate(leftPoint, estimateInitial, out var newEstimate);

        leftPointAsEstimated.SetEstimate(endpointIndex, newEstimate);

        // A left-side edit of a polyline that is not in FreeEdit also re-correlates all dividers
        // in one batch and stores their estimates at 2 + i. If endpointIndex pointed at a divider,
        // its single result is replaced by the batch one.
        if (manipulatedInLeftCamera && leftPolylineProbe != null && !leftPolylineProbe.FreeEdit) {
          PerspectiveTransformMatrix?[] estimates;

          var resultingPoints = _pointCorrelator.Correlate(
            leftPolylineProbe.Dividers,
            GetClosestValidEstimates(leftPolylineProbe.Dividers),
            out estimates);

          rightPoints = rightPoints.Take(2).Concat(resultingPoints).ToArray();

          for (var i = 0; i < estimates.Length; ++i) {
            leftPointAsEstimated.SetEstimate(2 + i, estimates[i]);
          }
        }
      }
      else {
        // With a negative index, the whole line is re-correlated. For left edits, missing stored
        // estimates are filled with nearest ones; for right edits, each left/right pair yields a
        // translation seed.
        PerspectiveTransformMatrix?[] estimatesInitial;

        if (manipulatedInLeftCamera) {
          estimatesInitial = leftPointAsEstimated.Estimates.ToArray();

          for (int i = 0; i < estimatesInitial.Length; ++i) {
            if (estimatesInitial[i] == null) {
              estimatesInitial[i] = GetClosestValidEstimate(leftPoints[i]);
            }
          }
        }
        else {
          estimatesInitial = leftPoints
            .Zip(
              rightPoints,
              PerspectiveTransformMatrix.CreateTranslation)
            .ToArray();
        }

        rightPoints = _pointCorrelator.Correlate(leftPoints, estimatesInitial, out var newEstimates);

        for (var i = 0; i < newEstimates.Length; ++i) {
          leftPointAsEstimated.SetEstimate(i, newEstimates[i]);
        }
      }

      // A right primitive that is not a polyline probe receives only the endpoints.
      if (rightPolylineProbe == null) {
        RightReferenceData.ChangeProbe(primitiveType, primitiveIndex, rightPoints[0], rightPoints[1]);
      }
      else {
        RightReferenceData.LineProbeModifier.ChangeWithDividers(
          primitiveType, primitiveIndex, rightPoints[0], rightPoints[1],
          rightPoints.Skip(2).ToArray());
      }
    }

    /// <summary>
    /// Works like the line handler, applied to polygon vertices. A missing right polygon ends the
    /// call without changes.
    /// </summary>
    private void ChangePolygonalArea(bool manipulatedInLeftCamera, PrimitiveType primitiveType, int polygonIndex, int vertexIndex)
    {
      var leftPrimitive = LeftReferenceData.PolygonalAreaModifier.GetOrNull(primitiveType, polygonIndex);
      var rightPrimitive = RightReferenceData.PolygonalAreaModifier.GetOrNull(primitiveType, polygonIndex);

      if (rightPrimitive == null) {
        return;
      }

      // A non-negative index re-correlates and moves a single vertex. A negative index
      // re-correlates every vertex and moves them all through the modifier.
      if (vertexIndex >= 0) {
        var leftVertex = leftPrimitive.Vertices[vertexIndex];

        var estimateInitial = manipulatedInLeftCamera
          ? leftPrimitive.Estimates[vertexIndex] ?? GetClosestValidEstimate(leftVertex)
          : PerspectiveTransformMatrix.CreateTranslation(leftVertex, rightPrimitive.Vertices[vertexIndex]);

        var newRightPoint = _pointCorrelator.Correlate(leftVertex, estimateInitial, out var newEstimate);

        leftPrimitive.SetEstimate(vertexIndex, newEstimate);
        rightPrimitive.MoveVertex(vertexIndex, newRightPoint);
      }
      else {
        PerspectiveTransformMatrix?[] estimatesInitial;

        if (manipulatedInLeftCamera) {
          estimatesInitial = leftPrimitive.Estimates.ToArray();

          for (int i = 0; i < estimatesInitial.Length; ++i) {
            if (estimatesInitial[i] == null) {
              estimatesInitial[i] = GetClosestValidEstimate(leftPrimitive.Vertices[i]);
            }
          }
        }
        else {
          estimatesInitial = leftPrimitive.Vertices
            .Zip(
              rightPrimitive.Vertices,
              PerspectiveTransformMatrix.CreateTranslation)
            .ToArray();
        }

        var newVertices = _pointCorrelator.Correlate(leftPrimitive.Vertices.ToArray(), estimatesInitial, out var newEstimates);

        for (var i = 0; i < newEstimates.Length; ++i) {
          leftPrimitive.SetEstimate(i, newEstimates[i]);
        }

        RightReferenceData.PolygonalAreaModifier.MoveVertices(primitiveType, polygonIndex, newVertices);
      }
    }

    /// <summary>
    /// Chain probes ignore stored estimates: left edits correlate unseeded and right edits use
    /// translation seeds. The returned estimates are discarded, and the dividers are rebuilt in 3D
    /// afterwards.
    /// </summary>
    private void ChangeChainProbe(bool manipulatedInLeftCamera, int chainProbeIndex, int endpointIndex)
    {
      var leftPrimitive = (ReferenceChainProbe)LeftReferenceData.FindPrimitiveByTypeIndex(PrimitiveType.ChainProbe, chainProbeIndex);
      var rightPrimitive = (ReferenceChainProbe)RightReferenceData.FindPrimitiveByTypeIndex(PrimitiveType.ChainProbe, chainProbeIndex);

      var leftPoints = new[] { leftPrimitive.Line.StartPoint, leftPrimitive.Line.EndPoint };
      var rightPoints = new[] { rightPrimitive.Line.StartPoint, rightPrimitive.Line.EndPoint };

      if (endpointIndex >= 0) {
        var leftPoint = leftPoints[endpointIndex];

        var estimateInitial = manipulatedInLeftCamera
          ? (PerspectiveTransformMatrix?)null
          : PerspectiveTransformMatrix.CreateTranslation(leftPoint, rightPoints[endpointIndex]);

        rightPoints[endpointIndex] = _pointCorrelator.Correlate(leftPoint, estimateInitial, out _);
      }
      else {
        var estimatesInitial = manipulatedInLeftCamera
          ? new PerspectiveTransformMatrix?[2]
          : leftPoints
            .Zip(
              rightPoints,
              PerspectiveTransformMatrix.CreateTranslation)
            .ToArray();

        rightPoints = _pointCorrelator.Correlate(leftPoints, estimatesInitial, out _);
      }

      RightReferenceData.ChangeProbe(PrimitiveType.ChainProbe, chainProbeIndex, rightPoints[0], rightPoints[1]);

      RepositionChainProbeDividers(chainProbeIndex);
    }

    /// <summary>
    /// A non-negative pointIndex handles that one point; a negative one covers the whole group.
    /// Each point is correlated separately, its estimate is saved on the left group, and the
    /// matching right point is moved.
    /// </summary>
    private void ChangePointGroup(bool manipulatedInLeftCamera, int pointGroupIndex, int pointIndex)
    {
      var leftPrimitive = (ReferencePointGroup)LeftReferenceData.FindPrimitiveByTypeIndex(PrimitiveType.PointGroup, pointGroupIndex);
      var rightPrimitive = (ReferencePointGroup)RightReferenceData.FindPrimitiveByTypeIndex(PrimitiveType.PointGroup, pointGroupIndex);

      int startPointIndex, endPointIndex;

      if (pointIndex >= 0) {
        startPointIndex = pointIndex;
        endPointIndex = pointIndex + 1;
      }
      else {
        startPointIndex = 0;
        endPointIndex = leftPrimitive.Points.Count;
      }

      for (var i = startPointIndex; i < endPointIndex; ++i) {
        var leftPoint = leftPrimitive.Points[i];

        var estimateInitial = manipulatedInLeftCamera
          ? leftPrimitive.Estimates[i] ?? GetClosestValidEstimate(leftPoint)
          : PerspectiveTransformMatrix.CreateTranslation(leftPoint, rightPrimitive.Points[i]);

        var rightPoint = _pointCorrelator.Correlate(leftPoint, estimateInitial, out var newEstimate);

        leftPrimitive.SetEstimate(i, newEstimate);

        RightReferenceData.PointGroupModifier.ChangePoint(pointGroupIndex, i, rightPoint);
      }
    }

    protected override void ChangeProperty(ReferenceTrackedData sender, ReferenceTrackedData[] receivers, ReferenceTrackedDataPropertyName name)
    {
      // nothing applicable.
    }

    #endregion
  }
}
