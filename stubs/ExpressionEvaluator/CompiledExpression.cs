// Stand-in for the ExpressionEvaluator library (namespace ExpressionEvaluator: TypeRegistry,
// CompiledExpression<T>, ScopeCompile), which no registry serves. It holds only the members 003's
// ExpressionComputer calls and evaluates through CodingSeb.ExpressionEvaluator:
// - the registered types are reachable by their names (static members, enum values);
// - the scope object's public methods, fields and properties are reachable unqualified;
// - a single-quoted literal is a string, as in the library's language.
// ScopeCompile checks the expression once without calling the scope, so a malformed expression or
// an unknown name throws there; each call of the returned function evaluates it on its scope.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using CodingSeb.ExpressionEvaluator;
using Evaluator = CodingSeb.ExpressionEvaluator.ExpressionEvaluator;

namespace ExpressionEvaluator
{
	/// <summary>
	/// Types that expressions may name, each under its key.
	/// </summary>
	public class TypeRegistry
	{
		private readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

		public void RegisterType(string key, Type type)
		{
			_types[key] = type;
		}

		public void RegisterType<T>()
		{
			RegisterType(typeof (T).Name, typeof (T));
		}

		internal void AddTo(Evaluator evaluator)
		{
			foreach (KeyValuePair<string, Type> item in _types)
				evaluator.Variables[item.Key] = new ClassOrEnumType { Type = item.Value };
		}
	}

	/// <summary>
	/// An expression whose result is converted to <typeparamref name="TResult"/>.
	/// </summary>
	public class CompiledExpression<TResult>
	{
		private readonly string _expression;

		public CompiledExpression(string expression)
		{
			_expression = ToEvaluatorSyntax(expression);
		}

		public TypeRegistry TypeRegistry { get; set; }

		/// <summary>
		/// Returns a function evaluating the expression with the members of its argument in scope.
		/// Throws when the expression does not parse or names what neither the scope type nor the
		/// registry holds.
		/// </summary>
		public Func<TScope, TResult> ScopeCompile<TScope>()
		{
			Check(typeof (TScope));
			return scope =>
			{
				Evaluator evaluator = CreateEvaluator();
				evaluator.Context = scope;
				return ConvertResult(evaluator.Evaluate(_expression));
			};
		}

		private Evaluator CreateEvaluator()
		{
			var evaluator = new Evaluator { OptionCharEvaluationActive = false };
			if (TypeRegistry != null)
				TypeRegistry.AddTo(evaluator);
			return evaluator;
		}

		// Evaluates with no scope: each unqualified name of the scope type gives the default of its
		// type instead of being called, so only the parse and the binding of names are tried.
		private void Check(Type scopeType)
		{
			Evaluator evaluator = CreateEvaluator();
			evaluator.PreEvaluateFunction += (sender, e) =>
			{
				if (e.This != null)
					return;
				MethodInfo method = scopeType.GetMethods().FirstOrDefault(m => !m.IsStatic && m.Name == e.Name && m.GetParameters().Length == e.Args.Count);
				if (method == null)
					return;
				e.EvaluateArgs();
				e.Value = DefaultOf(method.ReturnType);
			};
			evaluator.PreEvaluateVariable += (sender, e) =>
			{
				if (e.This != null)
					return;
				FieldInfo field = scopeType.GetField(e.Name, BindingFlags.Public | BindingFlags.Instance);
				PropertyInfo property = scopeType.GetProperty(e.Name, BindingFlags.Public | BindingFlags.Instance);
				if (field != null)
					e.Value = DefaultOf(field.FieldType);
				else if (property != null)
					e.Value = DefaultOf(property.PropertyType);
			};
			ConvertResult(evaluator.Evaluate(_expression));
		}

		private static object DefaultOf(Type type)
		{
			return type.IsValueType && type != typeof (void) ? Activator.CreateInstance(type) : null;
		}

		private static TResult ConvertResult(object value)
		{
			if (value is TResult)
				return (TResult) value;
			return (TResult) Convert.ChangeType(value, typeof (TResult));
		}

		// 'text' is a string literal in the library's language; the evaluator writes it "text".
		private static string ToEvaluatorSyntax(string expression)
		{
			var result = new StringBuilder(expression.Length);
			bool inString = false;
			foreach (char c in expression)
			{
				if (c == '\'')
				{
					inString = !inString;
					result.Append('"');
				}
				else if (inString && (c == '"' || c == '\\'))
					result.Append('\\').Append(c);
				else
					result.Append(c);
			}
			return result.ToString();
		}
	}
}
