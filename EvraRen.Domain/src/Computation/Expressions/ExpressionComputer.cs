/*
 * Turns an expression string into a compiled delegate whose scope is an ExpressionService, then
 * evaluates it for a frame and returns the double result, or null when the service flagged an
 * error. SetAndCompileExpression must run before Compute. The static type registry is shared by
 * all instances and makes Math and three enum types usable inside expressions.
 */
using System;
using System.Collections.Generic;
using ExpressionEvaluator;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.Repository;
using EvraRen.Utilities;

namespace EvraRen.Domain.Computation.Expressions
{
	public class ExpressionComputer
	{
		private static readonly TypeRegistry _typeRegistry;
		private readonly ExpressionParser _expressionParser;
		private readonly ExpressionService _expressionService;
		private CompiledExpression<double> _compiledExpression;
		private Func<ExpressionService, double> _evaluationFunction;

		static ExpressionComputer()
		{
			_typeRegistry = new TypeRegistry();
			_typeRegistry.RegisterType("Math", typeof (Math));
			_typeRegistry.RegisterType<MeasuredQuantityType>();
			_typeRegistry.RegisterType<GraphDataValueType>();
			_typeRegistry.RegisterType<GraphDataSelectorType>();
		}

		public ExpressionComputer(ProjectStorage projectStorage)
		{
			_expressionService = new ExpressionService(projectStorage);
			_expressionParser = new ExpressionParser(projectStorage);
		}

		public void SetAndCompileExpression(string exprStr, string[] availableVariables)
		{
			if (string.IsNullOrWhiteSpace(exprStr))
				throw new ArgumentException("Expression must not be empty.");

			exprStr = _expressionParser.ConvertExpressionString(exprStr, availableVariables);

			_compiledExpression = new CompiledExpression<double>(exprStr) {TypeRegistry = _typeRegistry};
			// Scope compilation lets the rewritten text call ExpressionService members, such as
			// the GetGraphData and GetVariable calls the parser produces.
			_evaluationFunction = _compiledExpression.ScopeCompile<ExpressionService>();
		}

		public double? Compute(int globalFrameIndex, string expressionName, Dictionary<string, double?> variables)
		{
			if (_evaluationFunction == null)
				throw new InvalidOperationException("SetAndCompileExpression() must be called first.");

			// Errors are cleared first so that a failure on an earlier frame does not turn this
			// result into null.
			_expressionService.ClearErrors();
			_expressionService.SetParameters(globalFrameIndex, expressionName, variables);
			double result = _evaluationFunction(_expressionService);

			// A flagged error yields null even though the delegate returned a number.
			if (_expressionService.ErrorOccured)
				return null;

			return result;
		}
	}
}
