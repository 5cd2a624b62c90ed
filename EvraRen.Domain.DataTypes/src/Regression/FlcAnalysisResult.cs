/*
 * Result codes of an Flc analysis; OK is the zero default and each other member names a failure
 * case.
 */
namespace EvraRen.Domain.DataTypes.Regression
{
    public enum FlcAnalysisResult
    {
        OK,
        FoundInvalidPointsWhereNotAllowed,
        NotEnoughPointsForCrackPosition,
        UnknownProblem,
        NotEnoughPointsInSectionData,
        FailedToComputeCrackPosition,
        FailedToFindInnerBoundaryForRegression,
        FailedToFindOuterBoundaryForRegression,
        FailedToFitStrainData
    }
}
