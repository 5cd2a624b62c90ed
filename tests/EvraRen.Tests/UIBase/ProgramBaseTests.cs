using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using EvraRen.LicenseManager;
using EvraRen.UI.Base.Properties;
using EvraRen.Utilities;
using NUnit.Framework;

namespace EvraRen.Tests.UIBase
{
	/// <summary>
	/// ProgramBase as the program starts it, in a process of its own (ProgramBaseHost.cs), with a
	/// home folder of its own: no licence on this machine, and a broken user settings file.
	/// </summary>
	[TestFixture]
	public class ProgramBaseTests
	{
		private string _host;
		private string _home;

		[OneTimeSetUp]
		public void BuildHost()
		{
			string source = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UIBase", "ProgramBaseHost.cs"));
			// The host is compiled once for the whole fixture. Each test then starts it in a new
			// process.
			_host = MadeAssembly.Compile("UIBaseHost.exe", true, new[] { source }, "EvraRen.UI.Base", "EvraRen.Presenter.Base",
				"EvraRen.Utilities", "EvraRen.LicenseManager", "EvraRen.Domain.DataTypes", "EvraRen.UI.Controls");
		}

		[SetUp]
		public void MakeHome()
		{
			// Each test gets a new folder, so no licence or user.config from one run carries over
			// to the next.
			_home = Path.Combine(Path.GetTempPath(), "uibase-home-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(_home);
		}

		[TearDown]
		public void RemoveHome()
		{
			Directory.Delete(_home, true);
		}

		[Test]
		public void WithoutLicenceTheTrialDialogRequestsALicenceRefusesAFileThatIsNoLicenceAndClosingItEndsTheProgram()
		{
			string requestFile = Path.Combine(_home, "request.mlr");
			string notALicence = Path.Combine(_home, "mine.lic");
			File.WriteAllText(notALicence, "This is not a licence.");

			string output = RunHost(out int exitCode, "licence", requestFile, notALicence);

			Assert.AreEqual(0, exitCode, output);
			StringAssert.Contains("TRIAL [EvraRen] continue enabled=False", output);
			// Each Contains check stands alone, so the order of the host's lines is not checked.
			StringAssert.Contains("ERRORS name=[" + UIBaseResources.fillRequiredField + "] mail=[" + UIBaseResources.fillEmailAddr + "]", output);
			StringAssert.Contains("] " + UIBaseResources.licenseRequestNotCompletelyFilled, output);
			// The second, empty ERRORS line shows that both fields passed once they were filled
			// in.
			StringAssert.Contains("ERRORS name=[] mail=[]", output);
			StringAssert.Contains("SAVED " + requestFile, output);
			StringAssert.Contains("] " + UIBaseResources.curruptedLicenseFile, output);
			StringAssert.Contains("RUN RETURNED licensed=False licence=False", output);

			LicenseRequest request = ObjectSerializer<LicenseRequest>.DeserializeFromFile(requestFile, false);
			Assert.AreEqual("Jane Doe", request.CustomerInfo.CustomerName);
			Assert.AreEqual("jane@lab.example", request.CustomerInfo.Email);
			Assert.AreEqual(LicenseDesignation.Trial, request.LicenseDesignation);
		}

		[Test]
		public void ABrokenUserSettingsFileIsReportedAndTheProcessEnds()
		{
			// A first, clean run is needed so that user.config exists and can then be broken.
			string first = RunHost(out int exitCode, "close");
			Assert.AreEqual(0, exitCode, first);
			StringAssert.Contains("SETTINGS SAVED", first);
			string userConfig = Directory.GetFiles(_home, "user.config", SearchOption.AllDirectories).Single();
			// The unclosed elements make the file impossible to parse.
			File.WriteAllText(userConfig, "<configuration><userSettings>");

			string output = RunHost(out exitCode, "settings");

			StringAssert.Contains("MESSAGE [" + UIBaseResources.corruptSettingsHeader + "] " + UIBaseResources.corruptSettingsMessage, output);
			StringAssert.DoesNotContain("PREPARED", output);
			StringAssert.DoesNotContain("RUN RETURNED", output);
			Assert.AreNotEqual(0, exitCode);
			Assert.IsTrue(File.Exists(userConfig), "the file is deleted only when the user says so");
		}

		private string RunHost(out int exitCode, params string[] args)
		{
			// Each argument is wrapped in quotes so that a path with spaces stays one argument.
			// Quotes inside an argument are not escaped.
			var start = new ProcessStartInfo("mono", "\"" + _host + "\" " + string.Join(" ", args.Select(arg => "\"" + arg + "\"")))
			{
				UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true,
				WorkingDirectory = _home
			};
			// The user settings are written under HOME. That is why user.config is searched for
			// under _home.
			start.EnvironmentVariables["HOME"] = _home;
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			string screenshot = Environment.GetEnvironmentVariable("UIBASE_SCREENSHOT");
			if (screenshot != null)
				start.EnvironmentVariables["UIBASE_SCREENSHOT"] = screenshot;
			using (Process process = Process.Start(start))
			{
				// Standard error is read in the background while standard output is read to the
				// end. If both were read one after the other, a full error pipe could stall the
				// child process.
				var error = process.StandardError.ReadToEndAsync();
				string output = process.StandardOutput.ReadToEnd();
				// The process gets two minutes to end.
				Assert.IsTrue(process.WaitForExit(120000), "the program ends");
				exitCode = process.ExitCode;
				TestContext.Progress.WriteLine(output + error.Result);
				return output;
			}
		}
	}
}
