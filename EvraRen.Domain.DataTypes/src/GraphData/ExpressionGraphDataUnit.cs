/*
 * Holds one value computed from an expression, together with its own series identifier, an error
 * message and an enabled flag that is fixed at construction.
 */
namespace EvraRen.Domain.DataTypes.GraphData
{
	public class ExpressionGraphDataUnit : GraphDataUnitBase
	{
		private readonly bool _enabled;
		private readonly string _errorMessage;
		private readonly ExpressionGraphDataSeriesIdentifier _identifier;

		public ExpressionGraphDataUnit(double? dataValue, string expressionName, bool isVariable, GraphPhysicalUnit physicalUnit, GraphDataCategoryType category, string errorMessage) : base(dataValue, category)
		{
			// Every unit builds a separate identifier object from the expression name and unit.
			_identifier = new ExpressionGraphDataSeriesIdentifier(expressionName, physicalUnit);
			// Variable expressions give disabled units, and constant ones give enabled units.
			_enabled = !isVariable;
			_errorMessage = errorMessage;
		}

		public string ExpressionName
		{
			get { return _identifier.ExpressionName; }
		}

		public string ErrorMessage
		{
			get { return _errorMessage; }
		}

		public override GraphDataSeriesIdentifier SeriesIdentifier
		{
			get { return _identifier; }
		}

		public override bool Enabled
		{
			get { return _enabled; }
		}
	}
}
