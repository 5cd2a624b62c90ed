using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using EvraRen.LicenseManager;
using EvraRen.UI.Base.Properties;
using EvraRen.Utilities;
using NUnit.Framework;

namespace EvraRen.Tests.UI
{
	/// <summary>
	/// The program as a user starts it on this machine, where no licence is found.
	/// </summary>
	[TestFixture]
	public class ProgramStartTests
	{
		[Test]
		public void WithoutLicenceTheTrialDialogRequestsALicenceRefusesAFileThatIsNoLicenceAndClosingItEndsTheProgram()
		{
			using (var program = new ProgramRun())
			{
				string requestFile = Path.Combine(program.Home, "request.mlr");
				string notALicence = Path.Combine(program.Home, "mine.lic");
				// Plain text, so the licence check reports it as a corrupted licence file.
				File.WriteAllText(notALicence, "This is not a licence.");

				string output = program.Run("licence", requestFile, notALicence);

				StringAssert.Contains("TRIAL [EvraRen] continue enabled=False", output);
				StringAssert.Contains("REQUEST SAVED " + requestFile, output);
				StringAssert.Contains("] " + UIBaseResources.curruptedLicenseFile, output);
				StringAssert.Contains("CLOSING TRIAL", output);
				StringAssert.Contains("open windows=0", output);
				StringAssert.DoesNotContain("USER FAILED", output);
				LicenseRequest request = ObjectSerializer<LicenseRequest>.DeserializeFromFile(requestFile, false);
				Assert.AreEqual("Jane Doe", request.CustomerInfo.CustomerName);
				// The licence asked for is one the program takes: 014 checks it against the launcher's version.
				Assert.AreEqual(AssemblyName.GetAssemblyName(Path.Combine(TestContext.CurrentContext.TestDirectory, "EvraRen.exe")).Version, request.AppVersion);
			}
		}

		[Test]
		public void ASecondStartWhileOneRunsIsNotRefusedUnderMono()
		{
			using (var program = new ProgramRun())
			{
				string flag = Path.Combine(program.Home, "close-now");
				using (var first = program.Start("hold", flag))
				{
					// Read on a task so that a first start that prints nothing fails after 120 s
					// instead of hanging the test.
					Task<string> firstShowsTrial = Task.Run(() => first.StandardOutput.ReadLine());
					Assert.IsTrue(firstShowsTrial.Wait(120000), "the first start shows its trial dialog");
					StringAssert.StartsWith("TRIAL", firstShowsTrial.Result);

					string second = program.Run("close");

					StringAssert.Contains("TRIAL [EvraRen] continue enabled=False", second);
					StringAssert.Contains("RUN RETURNED", second);
					// The second start has returned while the first is still held open by its
					// missing flag file.
					Assert.IsFalse(first.HasExited, "the first start still runs");

					// Creating the flag lets the held start close; Finish then collects what it
					// printed.
					File.WriteAllText(flag, "");
					StringAssert.Contains("RUN RETURNED", ProgramRun.Finish(first));
				}
			}
		}
	}
}
