/*
 * Rewrites user expression text into code the expression compiler can run. Text between a pair of
 * graph delimiters becomes a GetGraphData call carrying the series index found in the reference
 * frame data, and text between variable delimiters becomes a GetVariable call. Each slash is
 * widened to force floating division, and the result is wrapped in ReturnValueOrError. A graph
 * token is matched first as a series name, then as a measured quantity name, then as a primitive
 * series picked by name, value type and optional selector filters; a token matching none of these
 * throws.
 */
using System;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.Repository;
using EvraRen.Utilities;

namespace EvraRen.Domain.Computation.Expressions
{
	internal class ExpressionParser
	{
		/// <summary>
		/// Chooses the delimiter for a pass and the second argument written into GetGraphData.
		/// </summary>
		private enum GraphDataDesignationType
		{
			Reference,
			Deformed,
			Previous
		}

		private readonly ProjectStorage _projectStorage;

		public ExpressionParser(ProjectStorage projectStorage)
		{
			_projectStorage = projectStorage;
		}

		public string ConvertExpressionString(string exprStr, string[] availableVariables)
		{
			// Rejects blank input before any lookup.
			CheckToken(exprStr);

			GraphFrameData referenceGraphData = _projectStorage.GetReferenceGraphData(typeof (ExpressionsLifetimeManager));
			// Each pass splits only on its own delimiter. All three passes use the same reference
			// frame data, so indices come from one series list.
			exprStr = ReplaceInstancesOfGraphData(referenceGraphData, exprStr, GraphDataDesignationType.Reference);
			exprStr = ReplaceInstancesOfGraphData(referenceGraphData, exprStr, GraphDataDesignationType.Deformed);
			exprStr = ReplaceInstancesOfGraphData(referenceGraphData, exprStr, GraphDataDesignationType.Previous);
			exprStr = ReplaceInstancesOfVariables(exprStr, availableVariables);

			// Forces floating division: 1/2 becomes 1*1.0/2, giving 0.5 rather than integer 0.
			exprStr = exprStr.Replace("/", "*1.0/");
			return "ReturnValueOrError(" + exprStr + ")";
		}

		private static string ReplaceInstancesOfGraphData(GraphFrameData referenceGraphData, string exprStr, GraphDataDesignationType designation)
		{
			char designator;
			switch (designation)
			{
				case GraphDataDesignationType.Reference:
					designator = ValueExpression.ReferenceDelimiter;
					break;
				case GraphDataDesignationType.Deformed:
					designator = ValueExpression.DeformedDelimiter;
					break;
				case GraphDataDesignationType.Previous:
					designator = ValueExpression.PreviousDelimiter;
					break;
				default:
					throw new NotSupportedException("designation");
			}
			
			// Tokens sit at odd indices: "$a$+1" splits into "", "a" and "+1", so only "a" is
			// replaced. A lone delimiter turns the rest of the text into one token, e.g. "$a+1"
			// yields the token "a+1".
			string[] chunks = exprStr.Split(designator);
			for (int i = 1; i < chunks.Length; i += 2)
			{
				string token = chunks[i];
				// An empty pair such as "$$" yields an empty token and throws here.
				CheckToken(token);

				// Strategies are tried in order, and the first non-null replacement wins.
				string replacement = GetAliasedGraphDataCodeOrNull(referenceGraphData, token, designation);
				if (replacement != null)
				{
					chunks[i] = replacement;
					continue;
				}

				replacement = GetMeasuredGraphDataCodeOrNull(referenceGraphData, token, designation);
				if (replacement != null)
				{
					chunks[i] = replacement;
					continue;
				}

				replacement = GetPrimitiveGraphDataCodeIfApplicable(referenceGraphData, token, designation);
				if (replacement != null)
				{
					chunks[i] = replacement;
					continue;
				}

				throw new ArgumentException(string.Format("The token specified as \"{0}\"is invalid or does not contain some of the required parameters!", token));
			}
			exprStr = string.Concat(chunks);
			return exprStr;
		}

		private string ReplaceInstancesOfVariables(string exprStr, string[] availableVariables)
		{
			// Uses the same odd-index pairing as the graph passes, with the variable delimiter.
			string[] chunks = exprStr.Split(ValueExpression.VariableDelimiter);

			for (int i = 1; i < chunks.Length; i += 2)
			{
				string token = chunks[i];
				CheckToken(token);

				// Only names passed in are accepted; variables are compiled with an empty list, so
				// a variable cannot refer to another variable.
				if (!availableVariables.Contains(token))
					throw new ArgumentException(string.Format("A variable named \"{0}\" is not available!", token));

				// E.g. token "k" becomes GetVariable('k').
				chunks[i] = "GetVariable('" + token + "')";
			}
			exprStr = string.Concat(chunks);
			return exprStr;
		}

		private static string GetAliasedGraphDataCodeOrNull(GraphFrameData referenceGraphData, string tokenString, GraphDataDesignationType designation)
		{
			string[] parameters = tokenString.Split(ValueExpression.ParameterSeparator);
			// Previous tokens carry the initial value first, e.g. "&0,name&" gives the parameters
			// "0" and "name"; other designations take just the name.
			int expectedParamCount = designation == GraphDataDesignationType.Previous ? 2 : 1;
			if (parameters.Length != expectedParamCount)
				return null;

			double initValueForPrevious = designation == GraphDataDesignationType.Previous ? parameters[0].Trim().ConvertTo<double>() : 0d;

			int tokenInd = expectedParamCount - 1;
			// The lookup name is the trimmed parameter followed by one space.
			string parameter = parameters[tokenInd].Trim() + " ";

			return GetGraphDataCodeOrNull(referenceGraphData, parameter, designation, initValueForPrevious);
		}

		private static string GetMeasuredGraphDataCodeOrNull(GraphFrameData referenceGraphData, string tokenString, GraphDataDesignationType designation)
		{
			string[] parameters = tokenString.Split(ValueExpression.ParameterSeparator);
			int expectedParamCount = designation == GraphDataDesignationType.Previous ? 2 : 1;
			if (parameters.Length != expectedParamCount)
				return null;

			int tokenInd = expectedParamCount - 1;
			string parameter = parameters[tokenInd].Trim();

			// Matches the parameter exactly, case included, against each MeasuredQuantityType
			// name; the matched unit's ToString is then looked up as the series name.
			foreach (object item in Enum.GetValues(typeof(MeasuredQuantityType)))
			{
				string name = item.ToString();
				if (parameter == name)
				{
					GraphDataUnitBase graphDataUnit = referenceGraphData.GetMeasuredGraphDataUnit((MeasuredQuantityType)item);
					double initValueForPrevious = designation == GraphDataDesignationType.Previous ? parameters[0].Trim().ConvertTo<double>() : 0d;

					return GetGraphDataCodeOrNull(referenceGraphData, graphDataUnit.ToString(), designation, initValueForPrevious);
				}
			}

			return null;
		}

		private static string GetPrimitiveGraphDataCodeIfApplicable(GraphFrameData referenceGraphData, string tokenString, GraphDataDesignationType designation)
		{
			string[] parameters = tokenString.Split(ValueExpression.ParameterSeparator);
			// Takes a name and a value type, preceded by the initial value for Previous, then an
			// optional selector type and descriptor, e.g. "&1,P,Type,Sel,Desc&". Parameters past
			// the descriptor are ignored.
			int expectedParamCount = designation == GraphDataDesignationType.Previous ? 3 : 2;
			if (parameters.Length < expectedParamCount)
				return null;

			int tokenInd = 0;
			// tokenInd moves past the initial value only for Previous tokens.
			double initValueForPrevious = designation == GraphDataDesignationType.Previous ? parameters[tokenInd++].Trim().ConvertTo<double>() : 0d;

			string parameter1 = parameters[tokenInd++].Trim();
			string parameter2 = parameters[tokenInd++].Trim();

			foreach (object item in Enum.GetValues(typeof(GraphDataValueType)))
			{
				string name = item.ToString();
				if (parameter2 == name)
				{
					PrimitiveGraphDataUnit[] units = referenceGraphData.GetPrimitiveGraphDataUnits(parameter1, (GraphDataValueType)item);

					// optional selector type
					if (parameters.Length > tokenInd)
					{
						string selectorType = parameters[tokenInd++].Trim();
						// Each unit's series identifier is cast to
						// PrimitiveGraphDataSeriesIdentifier, and its selector type is compared by
						// enum name.
						units = units.Where(item1 => ((PrimitiveGraphDataSeriesIdentifier)item1.SeriesIdentifier).SelectorType.ToString() == selectorType).ToArray();
					}

					// optional selector descriptor
					if (parameters.Length > tokenInd)
					{
						string selectorDescriptor = parameters[tokenInd].Trim();
						units = units.Where(item1 => ((PrimitiveGraphDataSeriesIdentifier)item1.SeriesIdentifier).SelectorDescriptor == selectorDescriptor).ToArray();
					}

					if (units.Length == 0)
						return null;

					// When several units remain after filtering, the first one is used.
					return GetGraphDataCodeOrNull(referenceGraphData, units.First().ToString(), designation, initValueForPrevious);
				}
			}

			return null;
		}

		private static string GetGraphDataCodeOrNull(GraphFrameData referenceGraphData, string seriesName, GraphDataDesignationType designation, double initValue)
		{
			// A negative index means the name is not in the reference series list; the null return
			// lets the caller try its next strategy.
			int totalIndex = referenceGraphData.GetGraphDataIndex(true, seriesName);
			if (totalIndex >= 0)
			{
				string retString1 = "GetGraphData(";
				retString1 += totalIndex.ToString();
				retString1 += ",";
				// E.g. index 7 gives GetGraphData(7,true) for reference and GetGraphData(7,false)
				// for deformed; for previous, the initial value as text is the second argument.
				switch (designation)
				{
					case GraphDataDesignationType.Reference:
						retString1 += "true";
						break;
					case GraphDataDesignationType.Deformed:
						retString1 += "false";
						break;
					case GraphDataDesignationType.Previous:
						retString1 += initValue.ToStringWithPoint();
						break;
					default:
						throw new NotSupportedException("designation");
				}
				retString1 += ")";
				return retString1;
			}

			return null;
		}

		private static void CheckToken(string token)
		{
			if (string.IsNullOrWhiteSpace(token))
				throw new ArgumentException("Expression must not be empty nor contain empty variables.");
		}
	}
}
