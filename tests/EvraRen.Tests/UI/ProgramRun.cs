using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using EvraRen.Tests.UIBase;
using NUnit.Framework;

namespace EvraRen.Tests.UI
{
	/// <summary>
	/// Starts the program through its launcher (EvraRen.exe) in a process of its own, with the
	/// user of EvraRenHost.cs playing the given scenario, in a home folder of its own (the user's
	/// settings and data folders). The window tests need a display (xvfb-run).
	/// </summary>
	internal sealed class ProgramRun : IDisposable
	{
		private static string _host;

		public ProgramRun()
		{
			if (Environment.GetEnvironmentVariable("DISPLAY") == null)
				Assert.Ignore("The program's windows need a display (xvfb-run).");
			if (_host == null)
			{
				string bin = AppDomain.CurrentDomain.BaseDirectory;
				// The user's scenarios: EvraRenHost.cs, the tools' in ToolsUser.cs, the scenes' in SceneUser.cs, the dialogs' in DialogsHost.cs.
				string[] sources = new[] { "EvraRenHost.cs", "ToolsUser.cs", "SceneUser.cs", "DialogsHost.cs" }.Select(file => File.ReadAllText(Path.Combine(bin, "UI", file))).ToArray();
				_host = MadeAssembly.Compile("EvraRenHost.exe", true, sources,
					"EvraRen.LicenseManager", "EvraRen.UI.Base", "EvraRen.Utilities", "EvraRen.Domain.DataTypes", "EvraRen.Domain", "EvraRen.Presenter", "EvraRen.Presenter.Base");
				// The launcher's configuration (the log4net section) is the entry program's.
				File.Copy(Path.Combine(bin, "UI", "EvraRen.exe.config"), _host + ".config", true);
			}
			Home = Path.Combine(Path.GetTempPath(), "evraren-home-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Home);
		}

		public string Home { get; }

		/// <summary>Starts the program and returns at once; <see cref="Finish"/> waits for its end.</summary>
		public Process Start(params string[] args)
		{
			var start = new ProcessStartInfo("mono", "\"" + _host + "\" " + string.Join(" ", args.Select(arg => "\"" + arg + "\"")))
			{
				UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Home
			};
			start.EnvironmentVariables["HOME"] = Home;
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			return Process.Start(start);
		}

		/// <summary>Runs the program to its end and returns what the user printed.</summary>
		public string Run(params string[] args)
		{
			using (Process process = Start(args))
				return Finish(process);
		}

		public static string Finish(Process process)
		{
			var error = process.StandardError.ReadToEndAsync();
			var output = process.StandardOutput.ReadToEndAsync();
			if (!process.WaitForExit(240000))
			{
				process.Kill();
				process.WaitForExit();
			}
			TestContext.Progress.WriteLine(output.Result + error.Result);
			return output.Result;
		}

		/// <summary>The settings file the program wrote for the user, or null.</summary>
		public string UserSettings()
		{
			return Directory.GetFiles(Home, "user.config", SearchOption.AllDirectories).SingleOrDefault();
		}

		public void Dispose()
		{
			try { Directory.Delete(Home, true); } catch (IOException) { }
		}
	}
}
