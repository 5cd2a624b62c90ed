using System;
using System.IO;
using System.Linq;
using EvraRen.Domain.Calibrations;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Repository;
using EvraRen.Domain.Repository.Import;
using EvraRen.Domain.Repository.Scenes;
using EvraRen.Domain.Workflow;
using EvraRen.Tests.Domain;
using NUnit.Framework;

namespace EvraRen.Tests.UI
{
	/// <summary>
	/// The tools of the main window, in the program started by its launcher (EvraRenHost.cs with
	/// ToolsUser.cs playing the user, behind the licence check) on a project made from made
	/// images, opened with /I:. The windows need a display (xvfb-run).
	/// </summary>
	[TestFixture]
	public class ToolsTests
	{
		private DomainJobEnvironment _env;
		private ProgramRun _program;

		[SetUp]
		public void MakeHome()
		{
			// A fresh home and domain environment per test, since several tests change the system
			// settings.
			_program = new ProgramRun();
			_env = new DomainJobEnvironment();
		}

		[TearDown]
		public void RemoveHome()
		{
			_env?.Dispose();
			_program?.Dispose();
		}

		[Test]
		public void VibrographyShowsTheSpectrumPeakItsOperatingShapeTheCampbellDiagramAndTheSignalStatistics()
		{
			// A speckle swinging 1.5 px at 12.5 Hz, filmed at 100 fps; a probe and an area on it.
			Func<int, int, int, double> swing = (n, x, y) => DomainJobEnvironment.Speckle(x - 1.5 * Math.Sin(2 * Math.PI * 12.5 * n / 100), y);
			string project = MakeProject("swing", 65, 100, swing, storage =>
			{
				// A probe at (48, 40) inside the grid area 24..72 by 18..62 of the 96x80 frame.
				storage.SceneStorages[0].CameraStorages[0].ReferenceData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, new DoublePoint(48, 40)));
				AddGridArea(storage.SceneStorages[0].CameraStorages[0].ReferenceData, 24, 18, 72, 62);
			});

			string output = _program.Run("vibrography", "/I:" + project);

			StringAssert.Contains("SERIES T1 Displacement [mm]", output);
			// The line counts follow half the samples plus one: 65 frames give 33, windows of 32
			// give 17.
			StringAssert.Contains("SPECTRUM lines=33 peak=12.70 Hz", output);
			StringAssert.Contains("PICKED 12.70 Hz", output);
			StringAssert.Contains("ODS [Vibrography ODS]", output);
			StringAssert.Contains("CAMPBELL subsets=59 lines=3", output);
			StringAssert.Contains("SIGNAL INFO Signal minimum, Signal maximum, Signal peak, Signal peak to peak, Signal root mean square, Signal crest factor", output);
			// Welch's method over windows of 32 of the 65 frames, chosen in the settings: 17 lines.
			StringAssert.Contains("SPECTRUM AFTER SETTINGS lines=17", output);
			StringAssert.Contains("steps left=0", output);
		}

		[Test]
		public void MeasuredDataImportTakesTheCsvColumnThroughTheWizard()
		{
			string project = MakeProject("load", 4, 10, (n, x, y) => DomainJobEnvironment.Speckle(x - n, y), null);
			string csv = Path.Combine(_env.Folder, "sensor.csv");
			// Seven rows, 0.05 s apart, with load = 10 per row: 0 s..0.3 s carrying 0..60 N.
			File.WriteAllLines(csv, new[] { "time;load" }.Concat(Enumerable.Range(0, 7).Select(i => i * 0.05 + ";" + i * 10)));

			string output = _program.Run("import", csv, "/I:" + project);

			StringAssert.Contains("WIZARD [Import measured data]", output);
			StringAssert.Contains("MESSAGE [Import measured data] No data to import", output);
			StringAssert.Contains("QUANTITY Load (N) SEPARATOR Semicolon", output);
			StringAssert.Contains("SERIES Frame Relative Time [s]", output);
			StringAssert.Contains("IMPORTED 0..6", output);
			StringAssert.Contains("Externally measured data imported successfully.", output);
			StringAssert.Contains("steps left=0", output);
			// Checked through the domain services by opening the project the program saved.
			using (var app = _env.StartServices())
			{
				app.ProjectManager.OpenProject(project, app.CameraLibrary);
				var storage = app.ProjectManager.ProjectDomainServicesOrNull.ProjectStorage;
				var load = Enumerable.Range(0, 4).Select(i => storage.GetGraphData(i).GetMeasuredGraphDataUnit(MeasuredQuantityType.TestRigLoadN).DataValue);
				CollectionAssert.AreEqual(new double?[] { 0, 20, 40, 60 }, load, "the frames at 0, 0.1, 0.2 and 0.3 s took the loads sampled then");
				app.ProjectManager.CloseProject();
			}
		}

		[Test]
		public void CadFeaValidationComparesTheSurfaceWithAnStlAndExportsIt()
		{
			string project = MakeStereoPlaneProject();
			// The STL lies 2 mm nearer.
			string stl = Path.Combine(_env.Folder, "plane.stl");
			// Two triangles covering x -50..80 and y -50..50 at z = -298.
			File.WriteAllLines(stl, new[] { "solid plane",
				"facet normal 0 0 1", "outer loop", "vertex -50 -50 -298", "vertex 80 -50 -298", "vertex 80 50 -298", "endloop", "endfacet",
				"facet normal 0 0 1", "outer loop", "vertex -50 -50 -298", "vertex 80 50 -298", "vertex -50 50 -298", "endloop", "endfacet",
				"endsolid plane" });
			string csv = Path.Combine(_env.Folder, "comparison.csv");

			string output = _program.Run("fea", stl, csv, "/I:" + project);

			StringAssert.Contains("COMPARED [Area: Displacement along normal (mm)] 2.000..2.000", output);
			StringAssert.Contains("MESSAGE [Info] Data exported", output);
			Assert.IsTrue(File.Exists(csv), output);
			StringAssert.Contains("steps left=0", output);
		}

		[Test]
		public void CadFeaValidationComparesTheSurfaceAndItsValuesWithACsvModelOfPoints()
		{
			string project = MakeStereoPlaneProject();
			// Points of the plane 2 mm nearer, every 5 mm, each with the value 0.25.
			string model = Path.Combine(_env.Folder, "points.csv");
			// 27 x 21 = 567 points: x from -50 to 80 and y from -50 to 50, 5 apart.
			File.WriteAllLines(model, new[] { "X;Y;Z;dx" }.Concat(Enumerable.Range(0, 27 * 21)
				.Select(i => (-50 + 5 * (i % 27)) + ";" + (-50 + 5 * (i / 27)) + ";-298;0.25")));
			string csv = Path.Combine(_env.Folder, "comparison.csv");

			string output = _program.Run("fea", model, csv, "/I:" + project);

			StringAssert.Contains("CSV MODEL [CSV model] X;Y;Z;dx | -50;-50;-298;0.25", output);
			StringAssert.Contains("IMPORTED [points.csv: dx] 0.250..0.250", output);
			// The area moved 1 mm horizontally, so against the model's 0.25 the difference is
			// 0.750.
			StringAssert.Contains("COMPARED [Area: Horizontal Displacement [mm] (Difference)] 0.750..0.750", output);
			// Geometry checked after values: the values' box is unchecked, the geometry compared.
			StringAssert.Contains("COMPARED [Area: Displacement along normal (mm)] 2.000..2.000", output);
			StringAssert.Contains("MESSAGE [Info] Data exported", output);
			StringAssert.Contains("steps left=0", output);
		}

		/// <summary>A stereo pair 30 mm apart sees a speckled plane at 300 mm, moved 1 px (1 mm) in frame 1.</summary>
		private string MakeStereoPlaneProject()
		{
			// Used both as the baseline in mm and as the pixel shift of the right images: 300 px x
			// 30 mm / 300 mm = 30 px, so the plane lies at 300 mm, where 1 px is 1 mm.
			const double Disparity = 30;
			string calibration = Path.Combine(_env.Folder, "pair.xml");
			// {0} is the camera's x translation: 0 for the left, -30 for the right.
			string camera = "<Camera FocalLengthX=\"300\" FocalLengthY=\"300\" CenterX=\"80\" CenterY=\"60\" K1=\"0\" K2=\"0\" K3=\"0\" Rotation=\"1 0 0 0 1 0 0 0 1\" Translation=\"{0} 0 0\" />";
			File.WriteAllText(calibration, "<CameraCalibration Type=\"Stereo\" ReprojectionError=\"0.05\">" +
				string.Format(camera, 0) + string.Format(camera, -Disparity) + "</CameraCalibration>");
			var left = DomainJobEnvironment.MakeImages(Path.Combine(_env.Folder, "left"), 2, 160, 120, (n, x, y) => DomainJobEnvironment.Speckle(x + 20 - n, y + 20));
			var right = DomainJobEnvironment.MakeImages(Path.Combine(_env.Folder, "right"), 2, 160, 120, (n, x, y) => DomainJobEnvironment.Speckle(x + 20 + Disparity - n, y + 20));
			var group = new SceneGroupConfig(SceneGroupConfigType.Stereo);
			group.AddImportedCamera(string.Join(Environment.NewLine, left));
			group.AddImportedCamera(string.Join(Environment.NewLine, right));
			return MakeProject("stereo", group, 10, storage =>
			{
				var scene = (StereoSceneStorage)storage.SceneStorages[0];
				scene.CameraCalibration = new StereoCameraCalibration(calibration);
				// The area 50..140 by 30..90 of the 160x120 left frame.
				AddGridArea(scene.CameraStorages[0].ReferenceData, 50, 30, 140, 90);
			});
		}

		[Test]
		public void HighSpeedCaptureRecordsABurstOfTheFakeCameraAndDownloadsItIntoANewProject()
		{
			string fake = Path.Combine(_env.Folder, "fake");
			DomainJobEnvironment.MakeImages(fake, 4, 96, 80, (n, x, y) => DomainJobEnvironment.Speckle(x - n, y));
			string project = Path.Combine(_env.Folder, "burst.mpr");

			// The first start switches the high-speed fake on in the system settings; the next one uses it.
			string settings = _program.Run("fake", fake);
			string output = _program.Run("highspeed", project);

			StringAssert.Contains("SET Camera Fake - HighSpeed = True", settings);
			StringAssert.Contains("TOOL [High speed capture tool] cameras=1", output);
			StringAssert.Contains("RECORDED frames 0..2", output);
			StringAssert.Contains("DOWNLOAD [High speed download] frames=3 cameras=1", output);
			StringAssert.Contains("DOWNLOADED", output);
			StringAssert.Contains("steps left=0", output);
			// Three frames were recorded from the four fake images, into Data_burst next to
			// burst.mpr.
			CollectionAssert.AreEqual(new[] { "Frame_000000.bmp", "Frame_000001.bmp", "Frame_000002.bmp" },
				Directory.GetFiles(Path.Combine(_env.Folder, "Data_burst", "cam0")).Select(Path.GetFileName).OrderBy(name => name));
		}

		[Test]
		public void NewRealtimeProjectShowsTheFakeCameraAndRecordsALiveTestFromTheMainWindow()
		{
			string fake = Path.Combine(_env.Folder, "fake");
			DomainJobEnvironment.MakeImages(fake, 4, 96, 80, (n, x, y) => DomainJobEnvironment.Speckle(x - n, y));
			string project = Path.Combine(_env.Folder, "live.mpr");

			// The first start switches the regular fake camera on in the system settings; the next one uses it.
			string settings = _program.Run("fake", fake, "RegularFakeDevices");
			string output = _program.Run("live", project);

			StringAssert.Contains("SET Camera Fake = True", settings);
			StringAssert.Contains("WINDOW MonoSceneForm [Mono camera 0 [CameraFake 0]: Live Frame, 96x80", output);
			StringAssert.Contains("LIVE FRAME SHOWN [Master camera]", output);
			StringAssert.Contains("RUNNING [Stop] checked=True", output);
			StringAssert.Contains("steps left=0", output);
			// 18 characters skip "STOPPED frames 0.."; Trim drops a trailing "\r". Single fails
			// unless exactly one such line was printed.
			int last = int.Parse(output.Split('\n').Single(line => line.StartsWith("STOPPED frames 0..")).Substring(18).Trim());
			Assert.Greater(last, 0, "the live test recorded frames");
			// Frames 0..last make last + 1 files.
			Assert.AreEqual(last + 1, Directory.GetFiles(Path.Combine(_env.Folder, "Data_live", "cam0"), "Frame_*.bmp").Length, output);
		}

		[Test]
		public void ExtensometerCalibrationMeasuresTheFakeCameraBatchesAndSavesTheCalibration()
		{
			string fake = Path.Combine(_env.Folder, "fake");
			DomainJobEnvironment.MakeImages(fake, 4, 96, 80, (n, x, y) => DomainJobEnvironment.Speckle(x - n, y));
			string project = Path.Combine(_env.Folder, "calibration.mpr"), xml = Path.Combine(_env.Folder, "calibration.xml");

			_program.Run("fake", fake, "RegularFakeDevices");
			string output = _program.Run("extensometer", project, xml);

			StringAssert.Contains("CALIBRATION GROUP enabled=True visible=True RUN [Run in snap mode]", output);
			StringAssert.Contains("ROW 0: 0 | 0 |  | 0", output);
			StringAssert.IsMatch("ROW 1: 1 \\| -?[0-9.]+ \\|", output, "the second batch's measured displacement");
			StringAssert.Contains("REFERENCE 1.5", output);
			StringAssert.Contains("CALIBRATION SAVED=True", output);
			StringAssert.Contains("steps left=0", output);
			StringAssert.Contains("<Axis>X</Axis>", File.ReadAllText(xml));
		}

		private string MakeProject(string name, int images, double fps, Func<int, int, int, double> pixel, Action<ProjectStorage> edit)
		{
			var group = new SceneGroupConfig(SceneGroupConfigType.Mono);
			group.AddImportedCamera(string.Join(Environment.NewLine, DomainJobEnvironment.MakeImages(Path.Combine(_env.Folder, name), images, 96, 80, pixel)));
			// Wrapped so that a null edit is allowed.
			return MakeProject(name, group, fps, storage => edit?.Invoke(storage));
		}

		/// <summary>Creates the project from the made images, lets edit set it up, computes and saves it.</summary>
		private string MakeProject(string name, SceneGroupConfig group, double fps, Action<ProjectStorage> edit)
		{
			string path = Path.Combine(_env.Folder, name + ".mpr");
			using (var app = _env.StartServices())
			{
				app.ProjectManager.CreateImportedProject(path, _env.PresentationSettings, _env.ComputationSettings,
					new SceneSetup(new[] { group }), new FpsTimestampProvider(fps), true, false);
				var project = app.ProjectManager.ProjectDomainServicesOrNull;
				// The edit comes before the recompute so that added probes and areas are computed,
				// and the save before the close.
				edit(project.ProjectStorage);
				RecomputeTests.Recompute(project);
				app.ProjectManager.SaveProjectIfAny();
				app.ProjectManager.CloseProject();
			}
			return path;
		}

		/// <summary>
		/// Each corner is reached by moving the last vertex onto it and adding one there; the
		/// surplus vertex left at the end is moved to the first corner and removed, leaving four
		/// corners.
		/// </summary>
		internal static void AddGridArea(ReferenceTrackedData reference, double left, double top, double right, double bottom)
		{
			var areas = reference.PolygonalAreaModifier;
			var corners = new[] { new DoublePoint(left, top), new DoublePoint(right, top), new DoublePoint(right, bottom), new DoublePoint(left, bottom) };
			areas.AddPolygonComponent(PrimitiveType.GridArea, corners[0]);
			foreach (var corner in corners.Skip(1))
			{
				areas.MoveVertex(PrimitiveType.GridArea, -1, -1, corner);
				areas.AddVertex(PrimitiveType.GridArea, -1, corner);
			}
			areas.MoveVertex(PrimitiveType.GridArea, -1, -1, corners[0]);
			areas.RemoveVertex(PrimitiveType.GridArea, -1, -1);
		}
	}
}
