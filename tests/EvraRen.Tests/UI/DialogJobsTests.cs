using System;
using System.IO;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Tests.Domain;
using EvraRen.Tests.Utilities;
using EvraRen.UI.Controls.Properties;
using EvraRen.UI.Properties;
using NUnit.Framework;

namespace EvraRen.Tests.UI
{
	/// <summary>
	/// The dialogs of the main window and its scene windows, each job in a program run of its own
	/// (the users of DialogsHost.cs), behind the licence check, in a copy of a project imported
	/// from made images with a grid area computed over them and a cross section across it ("job").
	/// </summary>
	[TestFixture]
	public class DialogJobsTests
	{
		/// <summary>
		/// Both folders are made once for the fixture and copied for each run, so no test sees
		/// another test's edits.
		/// </summary>
		private string _template;
		private string _example;

		[OneTimeSetUp]
		public void MakeProject()
		{
			// The GUID suffix keeps concurrent or leftover runs from sharing the folder.
			_template = Path.Combine(Path.GetTempPath(), "evraren-dialogs-" + Guid.NewGuid().ToString("N"));
			using (var job = new JobProject(5))
			{
				job.DrawArea(PrimitiveType.GridArea, new DoublePoint(40, 30), new DoublePoint(120, 30), new DoublePoint(120, 90), new DoublePoint(40, 90));
				job.Recompute();
				// A cross section along the area's middle row of grid points, as the results canvas commits one drawn on it.
				var reference = job.Storage.SceneStorages[0].CameraStorages[0].ReferenceData;
				DoublePoint[] grid = reference.GetGridArea().GridPoints;
				// The median Y of the grid points: the sorted Y values indexed at half the count.
				double row = grid.Select(point => point.Y).OrderBy(y => y).ElementAt(grid.Length / 2);
				// The exact == keeps only points whose Y is exactly that median value; they are
				// then ordered left to right.
				var section = grid.Select((point, i) => new { point, i }).Where(item => item.point.Y == row).OrderBy(item => item.point.X)
					.Select(item => (ISelectedPoint)new SelectedPoint(new[] { item.i }, new[] { 1f }));
				reference.ResultingGridModifier.SetSelectedPaths(PrimitiveType.GridArea, new ISelectedPath[] { new SelectedPath(section, "A") });
				// The project is saved and closed before its files are copied, so the copy is
				// complete.
				job.App.ProjectManager.SaveProjectIfAny();
				job.App.ProjectManager.CloseProjectIfAny();
				// Only files starting with "job" and folders whose name contains "job" are taken.
				Copy(job.Folder, _template, "job");
				// An example of the program's version (1.0, as EvraRenHost.cs gives it).
				job.Create("Intro_v1", 3, 10, (n, x, y) => JobProject.Speckle(x - n, y));
				job.App.ProjectManager.CloseProjectIfAny();
				_example = _template + "-example";
				Copy(job.Folder, _example, "Intro_v1");
			}
		}

		[OneTimeTearDown]
		public void RemoveProject()
		{
			Directory.Delete(_template, true);
			Directory.Delete(_example, true);
		}

		/// <summary>Runs the scenario in the program with a copy of the project; gives the user's output.</summary>
		private static string Run(ProgramRun program, string template, params string[] args)
		{
			string folder = Path.Combine(program.Home, "projects");
			// Each run gets its own copy of the template under its home directory.
			Copy(template, folder, "");
			string output = program.Run(args.Concat(new[] { "/I:" + Path.Combine(folder, "job.dit") }).ToArray());
			StringAssert.Contains("MAIN [", output);
			// The run must end with every window closed and every queued step used.
			StringAssert.Contains("windows=0 steps left=0", output);
			StringAssert.DoesNotContain("USER FAILED", output);
			return output;
		}

		/// <summary>
		/// The prefix filters only at the top level. A matching folder is copied whole, because the
		/// recursion passes "". File.Copy throws if a target file already exists.
		/// </summary>
		private static void Copy(string source, string target, string prefix)
		{
			Directory.CreateDirectory(target);
			foreach (string file in Directory.GetFiles(source, prefix + "*"))
				File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
			foreach (string folder in Directory.GetDirectories(source, "*" + prefix + "*"))
				Copy(folder, Path.Combine(target, Path.GetFileName(folder)), "");
		}

		[Test]
		public void HelpExamplesBrowsesDownloadsAndLoadsAServedExample()
		{
			using (var program = new ProgramRun())
			{
				string served = Path.Combine(program.Home, "served");
				string basics = Path.Combine(served, "examples", "Basics");
				Copy(_example, basics, "");
				// The served and local example are both checked under the .mpr name.
				File.Move(Path.Combine(basics, "Intro_v1.dit"), Path.Combine(basics, "Intro_v1.mpr"));
				// This text is the description the browser must show.
				File.WriteAllText(Path.Combine(basics, "Data_Intro_v1", "notes.rtf"), @"{\rtf1\ansi A made example.\par}");
				// Each file takes a second, so the download's progress dialog stays up for the user to see.
				using (var server = new AutoindexServer(served) { FileDelay = TimeSpan.FromSeconds(1) })
				{
					// The trailing slash makes "examples/" resolve below the root rather than
					// replace its last segment.
					string output = Run(program, _template, "examples", new Uri(server.RootUri, "examples/").AbsoluteUri);

					StringAssert.Contains("tree=Basics(Intro)", output);
					StringAssert.Contains("selected=Intro description=A made example.", output);
					StringAssert.Contains("ProgressDialog: ", output);
					string local = Path.Combine(program.Home, "EvraRen", "examples", "Basics");
					StringAssert.Contains("MainForm: [", output);
					StringAssert.Contains("Intro_v1.mpr]", output);
					Assert.IsTrue(File.Exists(Path.Combine(local, "Intro_v1.mpr")));
					// The count matches the 3 given when the example was created.
					Assert.AreEqual(3, Directory.GetFiles(Path.Combine(local, "Data_Intro_v1"), "*.png", SearchOption.AllDirectories).Length);
				}
			}
		}

		[Test]
		public void TheGraphsDialogsSaveACustomSeriesAndAGraphPresetAndRefuseAnEmptyName()
		{
			using (var program = new ProgramRun())
			{
				string output = Run(program, _template, "graphs");

				// The section's strain series, the first hidden in Show or hide series.
				StringAssert.Contains("MainForm: cross sections shown=Area: True Strain 2(A)" + Environment.NewLine, output);
				StringAssert.Contains("CustomSeriesDialog: empty name: close enabled=False", output);
				StringAssert.Contains("CustomSeriesDialog: valid=True", output);
				Assert.IsTrue(File.Exists(Path.Combine(program.Home, "EvraRen", "expressions", "doubled.mxp")));
				StringAssert.Contains("GraphConfiguratorDialog: empty name: close enabled=False", output);
				StringAssert.Contains("GraphConfiguratorDialog: series=1", output);
				Assert.IsTrue(File.Exists(Path.Combine(program.Home, "EvraRen", "graphs", "made graph.mgp")));
				StringAssert.Contains("graph tabs=Area cross sections,made graph", output);
			}
		}

		[Test]
		public void AFunctionClickedInACustomSeriesExpressionWrapsOnlyTheTokenAtTheCaret()
		{
			using (var program = new ProgramRun())
			{
				string output = Run(program, _template, "graphs");

				// -abs(4), not abs(-4): the sign before the token stays outside the call.
				StringAssert.Contains("CustomSeriesDialog: abs at 2 of -4: -abs(4)", output);
				// With the caret at 0 there is no token before it, so an empty call is inserted
				// ahead of the text.
				StringAssert.Contains("CustomSeriesDialog: abs at 0 of -4: abs()-4", output);
			}
		}

		[Test]
		public void AValueFilterAndAnIOServicesOutputAreAddedAndAnEmptyFilterNameIsRefused()
		{
			using (var program = new ProgramRun())
			{
				// 50123 is the port the API service is given.
				string output = Run(program, _template, "results", "50123");

				StringAssert.Contains("ValueFilterSettingsDialog: empty name: result=None error=", output);
				StringAssert.Contains("filters=smooth", output);
				StringAssert.Contains("services=API service (127.0.0.1:50123)", output);
				StringAssert.Contains("OutputValueSettingsDialog: [", output);
			}
		}

		[Test]
		public void CopyProjectRefusesAnEmptyNameAndCopiesAndChangePasswordRefusesAnEmptyPassword()
		{
			using (var program = new ProgramRun())
			{
				string output = Run(program, _template, "project");

				// The name error is formatted with the empty name.
				StringAssert.Contains("] " + string.Format(UiControlsStrings.nameChangedErrorStr, ""), output);
				StringAssert.Contains("CopyProjectDialog: after empty name: visible=True", output);
				Assert.IsTrue(File.Exists(Path.Combine(program.Home, "projects", "copied.mpr")));
				Assert.IsTrue(Directory.Exists(Path.Combine(program.Home, "projects", "Data_copied")));
				StringAssert.Contains("ChangePasswordDialog: empty password: visible=True error=" + UiStrings.passwordEmpty, output);
				StringAssert.Contains("password dialog closed", output);
			}
		}

		[Test]
		public void TheResultsStripsHelpExplainsTheColourOfEachShownResult()
		{
			using (var program = new ProgramRun())
			{
				string output = Run(program, _template, "legend");

				StringAssert.Contains("GraphDataInfoDialog: [Graph data] LimeGreen: Value of a probe or area computed from the images, DarkOrange: ", output);
				StringAssert.Contains("GraphDataInfoDialog: item Area Average Horizontal Displacement [mm] LimeGreen = Value of a probe or area computed from the images", output);
				StringAssert.DoesNotContain("= unexplained", output);
				StringAssert.Contains("graph data info closed", output);
			}
		}

		[Test]
		public void TheSceneSavesAVideoOfTheFramesAndTakesALineMarkerDetector()
		{
			using (var program = new ProgramRun())
			{
				string output = Run(program, _template, "scene");

				StringAssert.Contains("SaveVideoDialog: [Save video] no file: ok enabled=False", output);
				Assert.Greater(new FileInfo(Path.Combine(program.Home, "made.avi")).Length, 0);
				StringAssert.Contains("MarkerDetectorDialog: type=Line line count visible=True", output);
				StringAssert.Contains("marker detector closed", output);
			}
		}
	}
}
