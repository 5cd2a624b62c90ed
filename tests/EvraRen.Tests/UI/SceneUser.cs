// The scene and calibration jobs of the tests' user (EvraRenHost.cs), compiled with it into
// EvraRenHost.exe. A project is made from the made images as the new project wizard ends (the main
// presenter imports them); then the user works in the windows the project opens and prints what
// they show. Screenshots go to the folder EVRAREN_SHOTS names, when it is set.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Import;
using EvraRen.Presenter.Windows;

partial class User
{
	private static readonly string Shots = Environment.GetEnvironmentVariable("EVRAREN_SHOTS");

	/// <summary>
	/// scenes &lt;folder&gt; &lt;mono images&gt; &lt;left images&gt; &lt;right images&gt;: a mono, a stereo and a
	/// stitched project one after another; in the mono scene a point probe and an area are drawn
	/// and the canvas tools used.
	/// calib &lt;folder&gt; &lt;chessboards&gt; &lt;chessboard pairs&gt;: camera and coordinate-system
	/// calibration of a mono project of chessboard images, then stereo calibration of a stereo
	/// project from the pairs (file names sorting left before right); then a stereo project of
	/// the left and right images given is calibrated for large objects from the two mono
	/// calibration files and the probes given ("u,v,X,Y,Z;...": left pixel, millimetres).
	/// </summary>
	partial void PlayScene(string[] args)
	{
		string scenario = args[0], folder = args.Length > 1 ? args[1] : null;
		if (scenario != "scenes" && scenario != "calib") return;
		EnterBehindTheCheck();
		if (scenario == "scenes")
		{
			OpenScene(Path.Combine(folder, "mono.mpr"), SceneGroupConfigType.Mono, "MonoSceneForm", args[2]);
			DrawProbeAndAreaAndUseTools();
			OpenScene(Path.Combine(folder, "stereo.mpr"), SceneGroupConfigType.Stereo, "StereoSceneForm", args[3], args[4]);
			OpenScene(Path.Combine(folder, "stitched.mpr"), SceneGroupConfigType.StitchedMono, "StitchedMonoSceneForm", args[3], args[4]);
		}
		else
		{
			string[] chessboards = Directory.GetFiles(args[2]).OrderBy(item => item).ToArray();
			string[] pairs = Directory.GetFiles(args[3]).OrderBy(item => item).ToArray();
			OpenScene(Path.Combine(folder, "mono.mpr"), SceneGroupConfigType.Mono, "MonoSceneForm", args[2]);
			CalibrateCamera("MonoSceneForm", "_monoSceneSetupPanel", "_cameraCalibration", chessboards, true);
			CalibrateCoordinateSystem();
			OpenScene(Path.Combine(folder, "stereo.mpr"), SceneGroupConfigType.Stereo, "StereoSceneForm",
				pairs.Where((item, i) => i % 2 == 0).ToArray(), pairs.Where((item, i) => i % 2 == 1).ToArray());
			CalibrateCamera("StereoSceneForm", "_stereoSceneSetupPanel", "_stereoCameraCalibration", pairs, false);
			CoordinatesFromProbes();
			OpenScene(Path.Combine(folder, "large.mpr"), SceneGroupConfigType.Stereo, "StereoSceneForm", args[4], args[5]);
			CalibrateForLargeObjects(args[6], args[7], args[8]);
		}
		_steps.Enqueue(() => OnMain(main => { Console.WriteLine("EXIT"); Exit(main); }));
		_steps.Enqueue(() => OnQuestion("Yes"));
	}

	private void OpenScene(string project, SceneGroupConfigType type, string sceneForm, params string[] imageFolders)
	{
		OpenScene(project, type, sceneForm, imageFolders.Select(item => Directory.GetFiles(item).OrderBy(file => file).ToArray()).ToArray());
	}

	/// <summary>
	/// Makes the project from the images (a camera each), answers No to saving the project before
	/// and waits until the scene window and a canvas window per camera show the first frame.
	/// </summary>
	private void OpenScene(string project, SceneGroupConfigType type, string sceneForm, params string[][] cameraImages)
	{
		_steps.Enqueue(() => OnMain(main => main.BeginInvoke(new Action(() =>
		{
			var group = new SceneGroupConfig(type);
			foreach (string[] images in cameraImages)
				group.AddImportedCamera(string.Join(Environment.NewLine, images));
			var presentation = (PresentationSettings)Static(main, "GetDefaultPresentationSettings");
			var computation = (ComputationSettings)Static(main, "GetDefaultComputationSettings");
			MainPresenter presenter = ((Lazy<MainPresenter>)Field<object>(main, "Presenter")).Value;
			presenter.ImportFilesOrVideo(project, presentation, computation, new SceneSetup(new[] { group }), new FpsTimestampProvider(10), true, false);
		}))));
		Form[] canvases = null;
		_steps.Enqueue(() =>
		{
			if (OnQuestion("No")) return false;
			Form main = MainForm, scene = Visible(sceneForm).FirstOrDefault();
			canvases = Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == "SceneCanvasForm").ToArray();
			WaitFor(main != null && main.Text.Contains(project) && scene != null && canvases.Length == cameraImages.Length);
			Console.WriteLine("SCENE " + type + " " + scene.GetType().Name + " [" + scene.Text + "] canvases=" + canvases.Length);
			foreach (Form form in Visible("MergedStitchingSceneForm").Concat(Visible("Stereo3dGraphForm")))
				Console.WriteLine("ALSO " + form.GetType().Name + " [" + form.Text + "]");
			return true;
		});
		for (int camera = 0; camera < cameraImages.Length; camera++)
		{
			int index = camera;
			// A canvas docked behind another is brought to the front first, as by its tab.
			_steps.Enqueue(() =>
			{
				Form canvas = canvases[index];
				if (!canvas.Visible)
				{
					object tab = Property(canvas, "DockHandler");
					tab.GetType().GetMethod("Activate").Invoke(tab, null);
				}
				WaitFor(canvas.Visible && FrameShown(canvas));
				Console.WriteLine("CANVAS [" + canvas.Text + "] frame shown");
				Shoot("scene-" + type + "-" + index + ".png");
				return true;
			});
		}
	}

	/// <summary>
	/// In the mono scene: a point probe clicked onto the canvas, a grid area of four clicks closed
	/// on its first corner, then the canvas toolbar's flip, rotate, caliper and 1:1 zoom.
	/// </summary>
	private void DrawProbeAndAreaAndUseTools()
	{
		Form scene = null;
		Control panel = null, canvas = null;
		var probe = new Point(80, 60);
		var area = new[] { new Point(180, 120), new Point(280, 120), new Point(280, 200), new Point(180, 200), new Point(180, 120) };
		_steps.Enqueue(() =>
		{
			scene = Visible("MonoSceneForm").First();
			panel = Field<Control>(Visible("SceneCanvasForm").First(), "_canvasPanel");
			canvas = Field<Control>(panel, "_openGLCanvas");
			Field<ToolStripItem>(Field<Control>(scene, "_probesAndMarkersPanel"), "_pointProbe").PerformClick();
			ClickImage(canvas, probe);
			return true;
		});
		_steps.Enqueue(() =>
		{
			WaitFor(Marked(panel, canvas, probe));
			Console.WriteLine("PROBE DRAWN at " + probe);
			Field<ToolStripItem>(Field<Control>(scene, "_probesAndMarkersPanel"), "_surface").PerformClick();
			foreach (Point corner in area)
				ClickImage(canvas, corner);
			return true;
		});
		_steps.Enqueue(() =>
		{
			WaitFor(Marked(panel, canvas, area[0]) && Marked(panel, canvas, area[2]));
			Console.WriteLine("AREA DRAWN from " + area[0] + " to " + area[2]);
			Shoot("probe-Mono.png");
			return true;
		});
		foreach (string tool in new[] { "_flipHorizontally", "_rotateLeft", "_caliperTool", "_zoomOneToOne" })
		{
			_steps.Enqueue(() =>
			{
				Field<ToolStripItem>(panel, tool).PerformClick();
				return true;
			});
			_steps.Enqueue(() =>
			{
				object overlay = Field<object>(panel, "_caliperToolOverlay");
				object settings = Property(Property(canvas, "NativeWindow"), "RenderingSettings");
				Console.WriteLine("TOOL " + tool + ": flipped=" + Property(canvas, "FlipHorizontally") + " rotated left=" + Property(canvas, "RotateLeft")
					+ " caliper=" + Property(overlay, "Visible") + " zoom=" + settings.GetType().GetField("ZoomFactor").GetValue(settings));
				Shoot("tool" + tool + ".png");
				return true;
			});
		}
	}

	/// <summary>
	/// The scene setup panel's calibration button, a new calibration (the grid dialog: a chessboard
	/// of 8 x 6 corners 8 mm apart; its QR button and an empty spacing tried first when tryGrid),
	/// the images loaded from disk, computed and applied.
	/// </summary>
	private void CalibrateCamera(string sceneForm, string setupPanel, string button, string[] images, bool tryGrid)
	{
		Form calibration = null;
		_steps.Enqueue(() =>
		{
			Form scene = Visible(sceneForm).First();
			var item = Field<ToolStripItem>(Field<Control>(scene, setupPanel), button);
			scene.BeginInvoke(new Action(item.PerformClick));
			return true;
		});
		_steps.Enqueue(() => OnFormNamed("CameraCalibrationForm", form =>
		{
			calibration = form;
			Console.WriteLine("CALIBRATION WINDOW [" + form.Text + "]");
			var item = Field<ToolStripItem>(form, "_startNewCalibration");
			form.BeginInvoke(new Action(item.PerformClick));
		}));
		Func<Form> grid = AnswerGrid(true, tryGrid);
		_steps.Enqueue(() =>
		{
			WaitFor(!grid().Visible);
			Console.WriteLine("GRID DIALOG CLOSED " + grid().DialogResult);
			var item = Field<ToolStripItem>(calibration, "_loadImagesFromDisk");
			calibration.BeginInvoke(new Action(item.PerformClick));
			return true;
		});
		_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(calibration, "_openFileDialog"), string.Join(" ", images.Select(item => "\"" + item + "\""))));
		_steps.Enqueue(() =>
		{
			var list = Field<ListView>(calibration, "_frameListView");
			WaitFor(list.Items.Count == images.Length);
			Console.WriteLine("CALIBRATION IMAGES " + list.Items.Count);
			var item = Field<ToolStripItem>(calibration, "_computeCalibration");
			calibration.BeginInvoke(new Action(item.PerformClick));
			return true;
		});
		_steps.Enqueue(() =>
		{
			string error = Field<Label>(calibration, "_averageErrorpx").Text;
			WaitFor(error != "N/A" && Field<Button>(calibration, "_applyBtn").Enabled);
			Console.WriteLine("CALIBRATED error px=" + error + " [" + Field<Label>(calibration, "_calibrationResultLabel").Text.Replace(Environment.NewLine, " ") + "]");
			Shoot("calibration-" + sceneForm + ".png");
			Click(calibration, "_applyBtn");
			return true;
		});
		_steps.Enqueue(() =>
		{
			WaitFor(!calibration.Visible);
			Form scene = Visible(sceneForm).First();
			Console.WriteLine("APPLIED status [" + Field<ToolStripItem>(scene, "_cameraCalibrationStatus").Text + "]");
			return true;
		});
	}

	/// <summary>
	/// The grid dialog, a click a step as the user gives them: when tried, QR detection on the
	/// shown frame and OK with the spacing empty (refused); when filled, a chessboard of 8 x 6 inner
	/// corners 8 mm apart; then OK. Gives the dialog once it is up.
	/// </summary>
	private Func<Form> AnswerGrid(bool fill, bool tried)
	{
		Form dialog = null;
		_steps.Enqueue(() => OnFormNamed("CalibrationParametersDialog", form =>
		{
			dialog = form;
			Console.WriteLine("GRID DIALOG [" + form.Text + "]");
		}));
		if (tried)
		{
			_steps.Enqueue(() =>
			{
				Button qr = dialog.Controls[0].Controls.OfType<Button>().First(button => button.Text == "QR code");
				dialog.BeginInvoke(new Action(qr.PerformClick));
				return true;
			});
			_steps.Enqueue(() =>
			{
				string result = Field<Label>(dialog, "_qrResult").Text;
				WaitFor(result != "");
				Console.WriteLine("QR [" + result + "]");
				Field<TextBox>(dialog, "_unitDistanceMm").Text = "";
				var ok = (Button)dialog.AcceptButton;
				dialog.BeginInvoke(new Action(ok.PerformClick));
				return true;
			});
			_steps.Enqueue(() =>
			{
				string error = Field<ErrorProvider>(dialog, "_errorProvider").GetError(Field<TextBox>(dialog, "_unitDistanceMm"));
				WaitFor(error != "");
				Console.WriteLine("EMPTY SPACING open=" + dialog.Visible + " [" + error + "]");
				return true;
			});
		}
		_steps.Enqueue(() =>
		{
			var spacing = Field<TextBox>(dialog, "_unitDistanceMm");
			if (fill)
			{
				Field<ComboBox>(dialog, "_gridType").SelectedItem = CalibrationGridType.Chessboard;
				Field<NumericUpDown>(dialog, "_gridWidth").Value = 8;
				Field<NumericUpDown>(dialog, "_gridHeight").Value = 6;
				Field<ComboBox>(dialog, "_detectionMethod").SelectedItem = CalibrationGridDetectionMethod.AccurateSimple;
				spacing.Text = "8";
				Shoot("grid-dialog.png");
			}
			Console.WriteLine("GRID " + Field<ComboBox>(dialog, "_gridType").SelectedItem + " " + Field<NumericUpDown>(dialog, "_gridWidth").Value + "x"
				+ Field<NumericUpDown>(dialog, "_gridHeight").Value + " " + spacing.Text + " mm");
			var ok = (Button)dialog.AcceptButton;
			dialog.BeginInvoke(new Action(ok.PerformClick));
			return true;
		});
		return () => dialog;
	}

	/// <summary>
	/// The mono scene's coordinate system window, opened after the grid dialog (confirmed as it
	/// was left): a point added by a click, then the chessboard detected on the shown frame (which
	/// replaces it) and applied.
	/// </summary>
	private void CalibrateCoordinateSystem()
	{
		Form window = null;
		_steps.Enqueue(() =>
		{
			Form scene = Visible("MonoSceneForm").First();
			var item = Field<ToolStripItem>(Field<Control>(scene, "_monoSceneSetupPanel"), "_coordinateSystem");
			scene.BeginInvoke(new Action(item.PerformClick));
			return true;
		});
		AnswerGrid(false, false);
		_steps.Enqueue(() => OnFormNamed("CoordinateSystemForm", form =>
		{
			window = form;
			Console.WriteLine("COORDINATE SYSTEM WINDOW [" + form.Text + "]");
			var add = Field<ToolStripButton>(form, "_addPoint");
			add.Checked = true;
			ClickImage(Field<Control>(form, "_openGLCanvas"), new Point(40, 30));
			add.Checked = false;
			var added = (System.Collections.IList)Property(Field<System.Collections.IList>(form, "_markersOverlays")[0], "CompositeMarkers");
			var position = (PointF)Property(added[added.Count - 1], "Position");
			Console.WriteLine("POINT ADDED AT " + Math.Round(position.X) + " " + Math.Round(position.Y));
			var item = Field<ToolStripItem>(form, "_detectGrid");
			form.BeginInvoke(new Action(item.PerformClick));
		}));
		_steps.Enqueue(() =>
		{
			var markers = (System.Collections.IList)Property(Field<System.Collections.IList>(window, "_markersOverlays")[0], "CompositeMarkers");
			WaitFor(markers.Count > 0);
			Console.WriteLine("KEYPOINTS " + markers.Count + ": " + string.Join(" | ", markers.Cast<object>().Take(3).Select(marker => Property(marker, "Name") + " " + Property(marker, "Info"))));
			Shoot("coordinate-system.png");
			Click(window, "_applyBtn");
			return true;
		});
		_steps.Enqueue(() =>
		{
			WaitFor(!window.Visible);
			Console.WriteLine("COORDINATE SYSTEM APPLIED");
			return true;
		});
	}

	/// <summary>
	/// In the calibrated stereo scene: four point probes clicked onto the left canvas, their
	/// coordinates typed into the group operations' probe coordinates dialog (a 10 mm square).
	/// </summary>
	private void CoordinatesFromProbes()
	{
		Form scene = null;
		Control canvas = null;
		var corners = new[] { new Point(130, 100), new Point(190, 100), new Point(130, 140), new Point(190, 140) };
		_steps.Enqueue(() =>
		{
			scene = Visible("StereoSceneForm").First();
			Form left = Application.OpenForms.Cast<Form>().First(form => form.GetType().Name == "SceneCanvasForm" && form.Text.Contains("left"));
			object tab = Property(left, "DockHandler");
			tab.GetType().GetMethod("Activate").Invoke(tab, null);
			WaitFor(left.Visible);
			canvas = Field<Control>(Field<Control>(left, "_canvasPanel"), "_openGLCanvas");
			Field<ToolStripItem>(Field<Control>(scene, "_probesAndMarkersPanel"), "_pointProbe").PerformClick();
			foreach (Point corner in corners)
				ClickImage(canvas, corner);
			var item = Field<ToolStripItem>(Field<Control>(scene, "_groupOperationsPanel"), "_specifyProbeCoords");
			scene.BeginInvoke(new Action(item.PerformClick));
			return true;
		});
		Form dialog = null;
		_steps.Enqueue(() => OnFormNamed("ProbeCoordinatesDialog", form =>
		{
			dialog = form;
			var grid = (DataGridView)form.Controls.OfType<DataGridView>().Single();
			double[][] mm = { new double[] { 0, 0, 0 }, new double[] { 10, 0, 0 }, new double[] { 0, 10, 0 }, new double[] { 10, 10, 0 } };
			for (int row = 0; row < grid.Rows.Count && row < mm.Length; row++)
				for (int column = 1; column <= 3; column++)
					grid.Rows[row].Cells[column].Value = mm[row][column - 1].ToString();
			Console.WriteLine("PROBE COORDINATES [" + form.Text + "] " + string.Join(" | ", grid.Rows.Cast<DataGridViewRow>().Select(row =>
				string.Join(" ", row.Cells.Cast<DataGridViewCell>().Select(cell => cell.Value)))));
			Shoot("probe-coordinates.png");
			var ok = (Button)form.AcceptButton;
			form.BeginInvoke(new Action(ok.PerformClick));
		}));
		_steps.Enqueue(() =>
		{
			if (OnQuestion("OK")) return false;
			WaitFor(!dialog.Visible);
			Console.WriteLine("PROBE COORDINATES CLOSED " + dialog.DialogResult + " custom system=" + ((ToolStripButton)Field<ToolStripItem>(Field<Control>(scene, "_stereoSceneSetupPanel"), "_customCoordSystem")).Checked);
			return true;
		});
	}

	/// <summary>
	/// The stereo scene's calibration for large objects: Apply with nothing given and the probe
	/// coordinates with no probe (both refused), the left mono calibration loaded, a point probe
	/// clicked onto the left canvas at each pixel given (the right canvas finds it by
	/// correlation), their positions typed into the probe coordinates dialog, Apply with one
	/// calibration (refused), the right calibration loaded and Apply; the saved file is printed.
	/// </summary>
	private void CalibrateForLargeObjects(string leftFile, string rightFile, string probes)
	{
		double[][] given = probes.Split(';').Select(probe => probe.Split(',').Select(value => double.Parse(value, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToArray();
		Form window = null, dialog = null;
		Control left = null, right = null;
		_steps.Enqueue(() =>
		{
			Form scene = Visible("StereoSceneForm").First();
			var item = Field<ToolStripItem>(Field<Control>(scene, "_stereoSceneSetupPanel"), "_stereoCameraCalibrationForLargeObjects");
			scene.BeginInvoke(new Action(item.PerformClick));
			return true;
		});
		_steps.Enqueue(() => OnFormNamed("StereoCalibrationForLargeObjectForm", form =>
		{
			window = form;
			left = Field<Control>(form, "_leftCanvasPanel");
			right = Field<Control>(form, "_rightCanvasPanel");
			Console.WriteLine("LARGE OBJECT WINDOW [" + form.Text + "]");
			Click(form, "_applyBtn");
		}));
		_steps.Enqueue(() => OnQuestion("OK"));
		_steps.Enqueue(() =>
		{
			Click(window, "_specifyProbe3dPositions");
			return true;
		});
		_steps.Enqueue(() => OnQuestion("OK"));
		_steps.Enqueue(() =>
		{
			Click(window, "_loadLeftCalibrationBtn");
			return true;
		});
		_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(window, "_openFileDialog"), leftFile));
		_steps.Enqueue(() =>
		{
			WaitFor(left.BackColor == Color.YellowGreen);
			Console.WriteLine("LEFT CALIBRATION LOADED");
			Field<ToolStripItem>(window, "_addPointBtn").PerformClick();
			foreach (double[] probe in given)
				ClickImage(Field<Control>(left, "_glCanvas"), new Point((int)probe[0], (int)probe[1]));
			return true;
		});
		_steps.Enqueue(() =>
		{
			var placed = (System.Collections.IList)left.GetType().GetMethod("GetMarkerNameCoordinatePairs").Invoke(left, null);
			var found = (System.Collections.IList)right.GetType().GetMethod("GetMarkerNameCoordinatePairs").Invoke(right, null);
			WaitFor(placed.Count == given.Length && found.Count == given.Length);
			Console.WriteLine("LARGE PROBES " + placed.Count + " left: " + string.Join(" | ", placed.Cast<object>().Select(pair => Property(pair, "Coordinates")))
				+ " right: " + string.Join(" | ", found.Cast<object>().Select(pair => Property(pair, "Coordinates"))));
			Shoot("large-object-calibration.png");
			Click(window, "_specifyProbe3dPositions");
			return true;
		});
		_steps.Enqueue(() => OnFormNamed("ProbeCoordinatesDialog", form =>
		{
			dialog = form;
			var grid = (DataGridView)form.Controls.OfType<DataGridView>().Single();
			for (int row = 0; row < grid.Rows.Count && row < given.Length; row++)
				for (int column = 1; column <= 3; column++)
					grid.Rows[row].Cells[column].Value = given[row][column + 1].ToString(System.Globalization.CultureInfo.CurrentCulture);
			Console.WriteLine("LARGE PROBE COORDINATES rows=" + grid.Rows.Count);
			form.BeginInvoke(new Action(((Button)form.AcceptButton).PerformClick));
		}));
		_steps.Enqueue(() =>
		{
			WaitFor(!dialog.Visible);
			Click(window, "_applyBtn");
			return true;
		});
		_steps.Enqueue(() => OnQuestion("OK"));
		_steps.Enqueue(() =>
		{
			Click(window, "_loadRigthCalibrationBtn");
			return true;
		});
		_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(window, "_openFileDialog"), rightFile));
		_steps.Enqueue(() =>
		{
			WaitFor(right.BackColor == Color.YellowGreen);
			Console.WriteLine("RIGHT CALIBRATION LOADED");
			Click(window, "_applyBtn");
			return true;
		});
		_steps.Enqueue(() =>
		{
			WaitFor(!window.Visible);
			Form scene = Visible("StereoSceneForm").First();
			string status = Field<ToolStripItem>(MainForm, "StatusLabel").Text;
			Console.WriteLine("LARGE APPLIED " + window.DialogResult + " status [" + Field<ToolStripItem>(scene, "_cameraCalibrationStatus").Text + "] [" + status + "]");
			string saved = status.Substring(status.IndexOf(" file ") + 6).TrimEnd('.');
			Console.WriteLine("LARGE SAVED " + string.Join(" ", File.ReadAllLines(saved).Select(line => line.Trim())));
			return true;
		});
	}

	private static IEnumerable<Form> Visible(string typeName)
	{
		return Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == typeName && form.Visible);
	}

	/// <summary>True when the canvas window's displayed image holds a frame (dark and light pixels).</summary>
	private static bool FrameShown(Form canvasForm)
	{
		var panel = Field<Control>(canvasForm, "_canvasPanel");
		using (var image = (Bitmap)panel.GetType().GetMethod("AcquireDisplayedImage").Invoke(panel, new object[] { false }))
		{
			if (image == null) return false;
			int darkest = 255, lightest = 0;
			for (int y = image.Height / 4; y < image.Height * 3 / 4; y += 2)
				for (int x = image.Width / 4; x < image.Width * 3 / 4; x += 2)
				{
					int level = image.GetPixel(x, y).G;
					darkest = Math.Min(darkest, level);
					lightest = Math.Max(lightest, level);
				}
			return lightest - darkest > 100;
		}
	}

	/// <summary>True when the canvas draws in colour (an overlay) near the image point.</summary>
	private static bool Marked(Control panel, Control canvas, Point imagePoint)
	{
		Point at = ScreenPoint(canvas, imagePoint);
		using (var image = (Bitmap)panel.GetType().GetMethod("AcquireDisplayedImage").Invoke(panel, new object[] { false }))
		{
			if (image == null) return false;
			for (int y = Math.Max(0, at.Y - 6); y < Math.Min(image.Height, at.Y + 7); y++)
				for (int x = Math.Max(0, at.X - 6); x < Math.Min(image.Width, at.X + 7); x++)
				{
					Color pixel = image.GetPixel(x, y);
					if (Math.Max(Math.Abs(pixel.R - pixel.G), Math.Abs(pixel.G - pixel.B)) > 60) return true;
				}
		}
		return false;
	}

	private static Point ScreenPoint(Control canvas, Point imagePoint)
	{
		return (Point)canvas.GetType().GetMethod("ConvertImageToScreenPoint", new[] { typeof(int), typeof(int) }).Invoke(canvas, new object[] { imagePoint.X, imagePoint.Y });
	}

	/// <summary>A left click of the mouse on the canvas at the image point.</summary>
	private static void ClickImage(Control canvas, Point imagePoint)
	{
		Point at = ScreenPoint(canvas, imagePoint);
		foreach (string handler in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp", "OnMouseClick" })
			canvas.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(MouseEventArgs) }, null)
				.Invoke(canvas, new object[] { new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0) });
	}

	private static object Static(Form form, string method)
	{
		return form.GetType().GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, null);
	}

	private static object Property(object owner, string name)
	{
		return owner.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
	}

	private static void Shoot(string name)
	{
		if (string.IsNullOrEmpty(Shots)) return;
		Application.DoEvents();
		using (var import = Process.Start("import", "-window root \"" + Path.Combine(Shots, name) + "\""))
			import.WaitForExit();
	}
}
