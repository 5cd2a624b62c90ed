/*
 * Represents one named expression or variable preset. Its text, variable flag, unit and category
 * are serialized as data contract members, while its active state lives in the manager, keyed by
 * name. Compile builds a fresh ExpressionComputer from the text and records any error in
 * InitalErrorMessage; Compute must follow Compile and returns null while that message is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.Repository;
using EvraRen.Utilities;

namespace EvraRen.Domain.Computation.Expressions
{
	[DataContract(Name = "VE")]
	public class ValueExpression : IManagedPreset
	{
		public const char ReferenceDelimiter = '$';
		public const char DeformedDelimiter = '#';
		public const char PreviousDelimiter = '&';
		public const char VariableDelimiter = '@';
		public const char ParameterSeparator = ',';

		public static readonly char[] AllReservedCharacters = new[] { ReferenceDelimiter, DeformedDelimiter, PreviousDelimiter, VariableDelimiter, ParameterSeparator };
		public static readonly string AllReservedCharactersAsUiString = string.Join(", ", AllReservedCharacters);

		private ExpressionComputer _computer;
		private IActivityPresetManager _manager;

		internal ValueExpression(IActivityPresetManager manager, string name, string exprStr, bool isVariable, CategorizedGraphPhysicalUnit categorizedUnit)
		{
			SetManager(manager);
			Name = name;
			ExprStr = exprStr;
			Unit = categorizedUnit.Unit;
			IsVariable = isVariable;
			Category = categorizedUnit.Category;
		}

		public bool IsActive
		{
			// Looked up by Name, so renaming changes which stored flag applies.
			get { return _manager.IsPresetNameActive(Name); }
			set { _manager.SetPresetNameAsActive(Name, value); }
		}

		[DataMember(Name = "VES")]
		public string ExprStr { get; private set; }

		[DataMember(Name = "VEV")]
		public bool IsVariable { get; private set; }

		[DataMember(Name = "VEU")]
		public GraphPhysicalUnit Unit { get; private set; }

		[DataMember(Name = "VEC")]
		public GraphDataCategoryType Category { get; private set; }

		public string InitalErrorMessage { get; private set; }

		#region IManagedPreset Members

		public string Name { get; set; }

		public void SetManager(IActivityPresetManager manager)
		{
			if (manager == null)
				throw new ArgumentNullException("manager");

			_manager = manager;
		}

		public void AssignFrom(IPreset preset)
		{
			var expression = preset as ValueExpression;
			if (expression == null)
				throw new ArgumentException("Only ValueExpression preset can be assigned!");

			Name = expression.Name;
			ExprStr = expression.ExprStr;
			IsVariable = expression.IsVariable;
			Unit = expression.Unit;
			Category = expression.Category;

			// The compiled computer and the manager reference are shared with the source, not
			// rebuilt.
			_computer = expression._computer;
			InitalErrorMessage = expression.InitalErrorMessage;
			_manager = expression._manager;
		}

		#endregion

		#region Serialization and general stuff

		/// <summary>
		/// Data contract deserialization runs no constructor, so _manager stays unset until
		/// SetManager is called, as the loader does.
		/// </summary>
		[OnDeserialized]
		private void OnValuesDeserialized(StreamingContext context)
		{
			// some data may have older versions with unspecified category
			if (Convert.ToInt32(Category) == 0)
				Category = GraphDataCategoryType.None;
		}

		/// <returns>Name</returns>
		public override string ToString()
		{
			return Name;
		}

		internal string[] GetUsedVariableNames()
		{
			if (IsVariable)
				return new string[0];

			// Odd chunks lie between @ pairs: "@a@+@b@*@a@" gives a, b and a, which reduce to a
			// and b.
			string[] chunks = ExprStr.Split(VariableDelimiter);
			var retList = new List<string>();
			for (int i = 1; i < chunks.Length; i += 2)
			{
				retList.Add(chunks[i]);
			}

			return retList.DistinctBy(item => item).ToArray();
		}

		internal void Compile(ProjectStorage projectStorage, string[] availableVariables, bool throwExceptions)
		{
			// A new computer is kept even when compilation fails, so a later Compute returns null
			// through the message instead of throwing.
			InitalErrorMessage = null;
			_computer = new ExpressionComputer(projectStorage);
			try
			{
				_computer.SetAndCompileExpression(ExprStr, availableVariables);
			}
			catch (Exception ex)
			{
				InitalErrorMessage = ex.Message;
				if (throwExceptions)
					throw;
			}
		}

		internal double? Compute(int frameIndex, bool isReference, Dictionary<string, double?> variables)
		{
			if (_computer == null)
				throw new InvalidOperationException("Workflow error - attempting to evaluate an expression, which was never compiled in the first place!");

			if (InitalErrorMessage != null)
				return null;

			try
			{
				double? retValue = _computer.Compute(frameIndex, Name, variables);
				return retValue;
			}
			catch (Exception ex)
			{
				// A failure on the reference frame is kept as the preset's error, so later
				// computes return null until it is recompiled; failures on other frames affect
				// only that frame.
				if (isReference)
					InitalErrorMessage = ex.Message;

				return null;
			}
		}
		#endregion
	}
}
