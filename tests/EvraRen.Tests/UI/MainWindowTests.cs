/*
 * Runs the program three times in one temporary home before the tests and keeps what each run
 * prints. The first run makes a project from generated images, the second opens it with /I: and
 * goes through the menus, sets a password and exits, and the third starts with a wrong password.
 * The tests then only search the saved outputs and files, so they share one run's results and must
 * not change them. The licence-gating test alone starts a program of its own.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using EvraRen.Tests.Domain;
using EvraRen.UI.Properties;
using NUnit.Framework;

namespace EvraRen.Tests.UI
{
	/// <summary>
	/// The main window behind the licence check, built by the program's own start: the user hands
	/// in a licence built in memory at the trial dialog (CONVENTIONS.md "Licence"). One user's
	/// home: a project is created from made images, the next start opens it with /I: and goes
	/// through the menus, sets a password and exits; the start after it asks for the password.
	/// </summary>
	[TestFixture]
	public class MainWindowTests
	{
		/// <summary>
		/// The tour sets this password and the login run gives "not " before it, so the login run
		/// always gets a wrong one.
		/// </summary>
		private const string Password = "4711";

		/// <summary>
		/// Owns the shared home folder; the teardown deletes it.
		/// </summary>
		private ProgramRun _program;
		private string _project;
		private string _csv;
		private string _newOutput;
		private string _tourOutput;
		private string _settingsAfterTour;
		private string _loginOutput;

		/// <summary>
		/// The three runs must go in this order: the tour opens the project the first run made, and
		/// the login run needs the password the tour saved.
		/// </summary>
		[OneTimeSetUp]
		public void RunTheProgram()
		{
			_program = new ProgramRun();
			string images = Path.Combine(_program.Home, "images");
			// Five frames, so the graph export later has a header plus five lines, six in all.
			DomainJobEnvironment.MakeImages(images, 5, 160, 120, (n, x, y) => DomainJobEnvironment.Speckle(x - n, y));
			_project = Path.Combine(_program.Home, "projects", "made.mpr");
			Directory.CreateDirectory(Path.GetDirectoryName(_project));
			_csv = Path.Combine(_program.Home, "graph.csv");

			_newOutput = _program.Run("new", _project, images);
			_tourOutput = _program.Run("tour", _project, _csv, Password, "/I:" + _project);
			// Read here, between the tour and the login run. It fails the setup unless the home
			// holds exactly one user.config.
			_settingsAfterTour = File.ReadAllText(_program.UserSettings());
			_loginOutput = _program.Run("login", "not " + Password);
		}

		/// <summary>The main window's title as printed after the step: product, version, project.</summary>
		private static string Title(string step, string project)
		{
			// Builds a regular expression, not a literal. Any version of digits and dots is
			// accepted, and an empty project gives "... - []]" as the closed window's title.
			return Regex.Escape(step + " [EvraRen x64 ") + @"[0-9.]+ - \[" + Regex.Escape(project) + @"\]\]";
		}

		[OneTimeTearDown]
		public void RemoveHome()
		{
			// Null when the setup stopped before the run was made, for example when no display
			// made ProgramRun ignore the fixture.
			_program?.Dispose();
		}

		[Test]
		public void NewFromImagesCreatesAProjectThroughTheWizard()
		{
			StringAssert.Contains("CAMERA DROPPED 5 images", _newOutput);
			StringAssert.IsMatch(Title("PROJECT CREATED", _project), _newOutput);
			Assert.IsTrue(File.Exists(_project));
			Assert.IsTrue(Directory.Exists(Path.Combine(_program.Home, "projects", "Data_made")));
		}

		[Test]
		public void TheMainWindowOpensWithItsMenuSidePanelsStatusStripAndDiskSpace()
		{
			StringAssert.Contains("MENU File: New, Load project, Save, Save as..., Close, Exit", _tourOutput);
			StringAssert.Contains("MENU Settings: System settings, Presentation settings, Computation settings, Change password", _tourOutput);
			StringAssert.Contains("MENU Help:", _tourOutput);
			StringAssert.Contains("SIDE PANEL Project management", _tourOutput);
			StringAssert.Contains("SIDE PANEL IO services", _tourOutput);
			StringAssert.Contains("SIDE PANEL Value filtering", _tourOutput);
			StringAssert.Contains("STATUS STRIP ToolStripStatusLabel:", _tourOutput);
			StringAssert.IsMatch(@"DISK SPACE [0-9.,]+GB", _tourOutput);
		}

		[Test]
		public void AProjectGivenWithIOpensOnceTheMainWindowShows()
		{
			StringAssert.IsMatch(Title("OPENED WITH /I:", _project), _tourOutput);
		}

		[Test]
		public void StopSeeksBackToTheReferenceFrameWithNothingPlaying()
		{
			StringAssert.Contains("STOPPED AT FRAME 0", _tourOutput);
		}

		[Test]
		public void SaveCloseAndLoadTheProject()
		{
			StringAssert.Contains("SAVED made.mpr", _tourOutput);
			// An empty project name matches the title of a window with no project loaded.
			StringAssert.IsMatch(Title("CLOSED", ""), _tourOutput);
			StringAssert.IsMatch(Title("LOADED", _project), _tourOutput);
		}

		[Test]
		public void ExportGraphDataToCsvWritesAFile()
		{
			// Five images give five frames, plus one header line, which makes six lines.
			StringAssert.Contains("CSV 6 lines", _tourOutput);
			string[] lines = File.ReadAllLines(_csv);
			Assert.AreEqual(6, lines.Length, "a header and one line per frame");
			StringAssert.Contains("Frame Relative Time", lines[0]);
		}

		[Test]
		public void TheSettingsMenusOpenTheirPropertyGrids()
		{
			StringAssert.Contains("SETTINGS _systemSettingsMenuItem grid=SystemSettings", _tourOutput);
			StringAssert.Contains("SETTINGS _presentationSettingsMenuItem grid=PresentationSettings", _tourOutput);
			StringAssert.Contains("SETTINGS _computationSettingsMenuItem grid=ComputationSettings", _tourOutput);
		}

		[Test]
		public void HelpAboutOpens()
		{
			StringAssert.IsMatch(@"ABOUT \[About\] EvraRen x64 Version [0-9.]+ restart=False", _tourOutput);
		}

		[Test]
		public void CtrlShiftRShowsWhatTheProgramUsesOfTheMachine()
		{
			// The figures are the process's own: its working set is the resident size /proc gives it.
			double shown = double.Parse(Regex.Match(_tourOutput, @"RESOURCE Working set = ([0-9]+)").Groups[1].Value);
			// VmRSS is in kB, and dividing by 1024 gives MB. For example, 204800 kB gives 200, so
			// a shown working set from 160 to 240 passes the 20% tolerance.
			double resident = double.Parse(Regex.Match(_tourOutput, @"PROCESS threads=[0-9]+ rss=VmRSS:\s*([0-9]+) kB").Groups[1].Value) / 1024;
			Assert.AreEqual(resident, shown, resident * 0.2, _tourOutput);
			StringAssert.IsMatch(@"RESOURCE Threads = [1-9][0-9]*\r?\n", _tourOutput);
			StringAssert.IsMatch(@"RESOURCE Handles = [1-9][0-9]*\r?\n", _tourOutput);
		}

		[Test]
		public void CtrlShiftTShowsTheTestRigCommunicationWhichSendsNothingWithoutARig()
		{
			// No test rig connects under Mono (README "Left out", 008/009).
			StringAssert.Contains("RIG COMMUNICATIONS [Test rig communication] send enabled=False", _tourOutput);
		}

		[Test]
		public void ExitClosesTheWindowAndSavesTheSystemSettings()
		{
			StringAssert.Contains("MESSAGE [Question] ", _tourOutput);
			// Both counts must reach zero, so every window closed and every scripted step was
			// played.
			StringAssert.Contains("windows=0 steps left=0", _tourOutput);
			StringAssert.DoesNotContain("USER FAILED", _tourOutput);
			// The password set in this session is in the saved system settings.
			StringAssert.Contains("<RequestPassword>true</RequestPassword>", _settingsAfterTour);
		}

		[Test]
		public void ASetPasswordMakesTheStartAskForItAndAWrongOneEndsTheStart()
		{
			StringAssert.Contains("LOGIN [EvraRen]", _loginOutput);
			// The text of the message comes from the program's own resources, so it follows its
			// language.
			StringAssert.Contains("] " + UiStrings.invalidPassword, _loginOutput);
			// No main window title is printed, because the wrong password ends the start before
			// the main window.
			StringAssert.DoesNotContain("MAIN [", _loginOutput);
			StringAssert.Contains("open windows=0", _loginOutput);
		}

		[Test]
		public void MenuItemsGatedByTheLicenceAreHiddenForAViewerLicence()
		{
			// A fresh home, so the tour's password and settings play no part here. Disposing it
			// deletes that home.
			using (var program = new ProgramRun())
			{
				string output = program.Run("gating", "Viewer");

				StringAssert.Contains("ITEM _newProjectMenuItem available=False", output);
				StringAssert.Contains("ITEM _saveMenuItem available=False", output);
				StringAssert.Contains("ITEM _importMainMenuItem available=False", output);
				StringAssert.Contains("ITEM _vibrographyMenuItem available=False", output);
				StringAssert.Contains("GROUP _ioServicesGroup visible=False", output);
				StringAssert.Contains("windows=0 steps left=0", output);
			}
		}
	}
}
