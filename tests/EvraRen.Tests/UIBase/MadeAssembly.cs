using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using Microsoft.CSharp;
using NUnit.Framework;

namespace EvraRen.Tests.UIBase
{
	/// <summary>
	/// Compiles C# made by a test into an assembly beside the tests, referring to the framework and
	/// to the project's assemblies named (they lie beside the tests; an exe is named with its extension).
	/// </summary>
	internal static class MadeAssembly
	{
		public static string Compile(string fileName, bool executable, string[] sources, params string[] projectAssemblies)
		{
			string bin = AppDomain.CurrentDomain.BaseDirectory;
			var parameters = new CompilerParameters { GenerateExecutable = executable, OutputAssembly = Path.Combine(bin, fileName) };
			parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", "System.Drawing.dll", "System.Windows.Forms.dll" });
			parameters.ReferencedAssemblies.AddRange(projectAssemblies.Select(name => Path.Combine(bin, name.EndsWith(".exe") ? name : name + ".dll")).ToArray());
			using (var compiler = new CSharpCodeProvider())
			{
				CompilerResults results = compiler.CompileAssemblyFromSource(parameters, sources);
				Assert.IsFalse(results.Errors.HasErrors, string.Join(Environment.NewLine, results.Errors.Cast<CompilerError>()));
			}
			return parameters.OutputAssembly;
		}
	}
}
