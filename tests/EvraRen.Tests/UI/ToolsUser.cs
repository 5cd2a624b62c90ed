// The tools of the main window's Tools and Import menus, played by EvraRenHost.cs's user behind
// the licence check on the project the launcher opens (/I:). Compiled with EvraRenHost.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

partial class User
{
	partial void PlayTool(string[] args)
	{
		string tool;
		switch (args[0])
		{
			case "vibrography": EnterBehindTheCheck(); tool = Vibrography(); break;
			case "import": EnterBehindTheCheck(); tool = ImportMeasuredData(args[1]); break;
			case "fea": EnterBehindTheCheck(); tool = CadFeaValidation(args[1], args[2]); break;
			case "fake": EnterBehindTheCheck(); tool = UseFakeCamera(args[1], args.Length > 2 ? args[2] : "HighspeedFakeDevices"); break;
			case "live": EnterBehindTheCheck(); tool = LiveTest(args[1]); break;
			case "extensometer": EnterBehindTheCheck(); tool = ExtensometerCalibration(args[1], args[2]); break;
			case "highspeed": EnterBehindTheCheck(); tool = HighSpeedCapture(args[1]); break;
			default: return;
		}
		Step(() => MainForm != null && Window(tool) == null && NoMessage(), () => Menu(MainForm, "_exitMenuItem"));
		_steps.Enqueue(() => OnQuestion("Yes"));
	}

	/// <summary>Acts once ready holds.</summary>
	private void Step(Func<bool> ready, Action act)
	{
		_steps.Enqueue(() =>
		{
			if (!ready()) return false;
			act();
			return true;
		});
	}

	private static Form Window(string typeName)
	{
		return Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name == typeName && form.Visible);
	}

	private static bool NoMessage()
	{
		return Window("MessageBoxForm") == null && Window("CustomMessageBox") == null;
	}

	private static void OpenTool(string menuItem)
	{
		Form main = MainForm;
		Console.WriteLine("MAIN [" + main.Text + "]");
		Menu(main, menuItem);
	}

	private static bool MenuReady(string menuItem)
	{
		return MainForm != null && Field<ToolStripItem>(MainForm, menuItem).Enabled;
	}

	/// <summary>
	/// Tools > Vibrography: the spectrum of the area's horizontal displacement, its peak picked
	/// for the ODS dialog, the Campbell diagram and the signal statistics of the subsets.
	/// </summary>
	private string Vibrography()
	{
		Control graphs = null;
		double[] spectrum = null;
		Step(() => MenuReady("_vibrographyMenuItem"), () => OpenTool("_vibrographyMenuItem"));
		Step(() => Window("VibrographyTool") != null, () =>
		{
			Form tool = Window("VibrographyTool");
			graphs = Field<Control>(tool, "_vibrographyGraphs");
			var selector = Field<ComboBox>(graphs, "_seriesSelector");
			foreach (object item in selector.Items) Console.WriteLine("SERIES " + item);
			selector.SelectedIndex = selector.Items.Cast<object>().ToList().FindIndex(item => item.ToString().Contains("Area Average Horizontal"));
		});
		Step(() => Field<double[]>(graphs, "_amplitudeValues") != null, () =>
		{
			Form tool = Window("VibrographyTool");
			double[] frequencies = Field<double[]>(graphs, "_frequencyValues"), amplitudes = Field<double[]>(graphs, "_amplitudeValues");
			int peak = Enumerable.Range(1, amplitudes.Length - 1).OrderByDescending(i => amplitudes[i]).First();
			Console.WriteLine("SPECTRUM lines=" + frequencies.Length + " peak=" + frequencies[peak].ToString("0.00") + " Hz");
			// The picker's first position is the first line above 0 Hz.
			Field<TrackBar>(graphs, "_frequencyPicker").Value = peak - 1;
			Console.WriteLine("PICKED " + ((double)graphs.GetType().GetProperty("Frequency").GetValue(graphs)).ToString("0.00") + " Hz");
			Click(tool, "_displayOdsBtn");
		});
		Step(() => Window("VibrographyOdsDialog") != null, () =>
		{
			Form ods = Window("VibrographyOdsDialog");
			Console.WriteLine("ODS [" + ods.Text + "]");
			ods.Close();
		});
		Step(() => Window("VibrographyOdsDialog") == null, () =>
		{
			Shoot();
			Field<CheckBox>(Window("VibrographyTool"), "_subsetChb").Checked = true;
			Field<TabControl>(graphs, "_tabControl").SelectedTab = Field<TabPage>(graphs, "_campbellDiagramTab");
		});
		Step(() => Field<double[,]>(Field<Control>(Field<Control>(graphs, "_campbellDiagram"), "_chart"), "_originalData") != null, () =>
		{
			double[,] map = Field<double[,]>(Field<Control>(Field<Control>(graphs, "_campbellDiagram"), "_chart"), "_originalData");
			Console.WriteLine("CAMPBELL subsets=" + map.GetLength(0) + " lines=" + map.GetLength(1));
			Field<TabControl>(graphs, "_tabControl").SelectedTab = Field<TabPage>(graphs, "_signalInfoTab");
		});
		Step(() => true, () =>
		{
			object model = Field<object>(Field<Control>(Field<Control>(graphs, "_signalInfoGraph"), "_chart"), "_plotModel");
			var series = ((System.Collections.IEnumerable)model.GetType().GetProperty("Series").GetValue(model)).Cast<object>();
			Console.WriteLine("SIGNAL INFO " + string.Join(", ", series.Select(item => item.GetType().GetProperty("Title").GetValue(item))));
			Field<CheckBox>(Window("VibrographyTool"), "_subsetChb").Checked = false;
			Click(Window("VibrographyTool"), "_settingsBtn");
		});
		// The settings: Welch's method over windows of 32 frames; the whole signal's spectrum is computed again.
		Step(() => Window("VibrographySettingsDialog") != null, () =>
		{
			Form settings = Window("VibrographySettingsDialog");
			var method = Field<ComboBox>(settings, "_methodCmb");
			Console.WriteLine("SETTINGS [" + settings.Text + "] method=" + method.SelectedItem + " window size enabled=" + Field<NumericUpDown>(settings, "_windowSizeNum").Enabled);
			method.SelectedItem = Enum.Parse(method.SelectedItem.GetType(), "WelchsMethod");
			Field<NumericUpDown>(settings, "_windowSizeNum").Value = 32;
			Console.WriteLine("SETTINGS method=" + method.SelectedItem + " window size=" + Field<NumericUpDown>(settings, "_windowSizeNum").Value);
			ShootAs("vibrographysettings");
			spectrum = Field<double[]>(graphs, "_frequencyValues");
			Click(settings, "_acceptBtn");
		});
		Step(() => Window("VibrographySettingsDialog") == null && Field<double[]>(graphs, "_frequencyValues") != null && Field<double[]>(graphs, "_frequencyValues") != spectrum, () =>
		{
			Console.WriteLine("SPECTRUM AFTER SETTINGS lines=" + Field<double[]>(graphs, "_frequencyValues").Length);
			ShootAs("vibrographyafter");
			Window("VibrographyTool").Close();
		});
		return "VibrographyTool";
	}

	/// <summary>
	/// Import > Measured data: the wizard refuses an empty file name, takes the CSV's second
	/// column as the test rig's load, the import tool adds it to the project, which is saved.
	/// </summary>
	private string ImportMeasuredData(string csv)
	{
		Step(() => MenuReady("_importMeasuredDataMenuItem"), () => OpenTool("_importMeasuredDataMenuItem"));
		Step(() => Window("ImportWizard") != null, () =>
		{
			Form wizard = Window("ImportWizard");
			Console.WriteLine("WIZARD [" + wizard.Text + "]");
			wizard.BeginInvoke(new Action(((Button)wizard.AcceptButton).PerformClick));
		});
		_steps.Enqueue(() => OnQuestion("OK"));
		Step(() => Window("ImportWizard") != null && NoMessage(), () =>
		{
			Form wizard = Window("ImportWizard");
			Field<TextBox>(wizard, "_fileTxt").Text = csv;
			Field<NumericUpDown>(wizard, "_column").Value = 1;
			var quantity = Field<ComboBox>(wizard, "_quantityCmb");
			quantity.SelectedIndex = quantity.Items.Cast<object>().ToList().FindIndex(item => quantity.GetItemText(item).StartsWith("Load"));
			Console.WriteLine("QUANTITY " + quantity.Text + " SEPARATOR " + Field<ComboBox>(wizard, "_separatorCmb").SelectedItem);
			wizard.BeginInvoke(new Action(((Button)wizard.AcceptButton).PerformClick));
		});
		Step(() => Window("MeasuredDataImportTool") != null, () =>
		{
			Form tool = Window("MeasuredDataImportTool");
			foreach (object item in Field<ComboBox>(tool, "_seriesSelectorCmb").Items) Console.WriteLine("SERIES " + item);
			Console.WriteLine("IMPORTED " + Field<NumericUpDown>(tool, "_importedDataStartNum").Value + ".." + Field<NumericUpDown>(tool, "_importedDataEndNum").Value);
			Click(tool, "_proceedBtn");
		});
		// The import reports its success in the status strip once it has run.
		Step(() => Window("MeasuredDataImportTool") == null && NoMessage()
			&& AllOf(MainForm).OfType<StatusStrip>().Single().Items.Cast<ToolStripItem>().Any(item => (item.Text ?? "").Contains("imported")), () =>
		{
			StatusStrip status = AllOf(MainForm).OfType<StatusStrip>().Single();
			Console.WriteLine("STATUS " + string.Join(" | ", status.Items.Cast<ToolStripItem>().Select(item => item.Text)));
			Menu(MainForm, "_saveMenuItem");
		});
		return "MeasuredDataImportTool";
	}

	/// <summary>
	/// Tools > CAD/FEA validation on the marked frame: imports the STL (or the CSV model of points
	/// with values, whose values it compares too), compares the geometry and exports the comparison.
	/// </summary>
	private string CadFeaValidation(string model, string csv)
	{
		// The tool compares the frame marked in the seek panel: the user marks the computed frame 1.
		Control seek = null, seeker = null;
		Func<string, int?> slider = property => (int?)seeker.GetType().GetProperty(property).GetValue(seeker);
		Step(() => MenuReady("_cadFeaMenuItem"), () =>
		{
			seek = Field<Control>(MainForm, "_seekPanel");
			seeker = Field<Control>(seek, "_frameSeeker");
			Console.WriteLine("FRAME " + slider("Value"));
			if (slider("Value") != 1) MainForm.BeginInvoke(new Action(Field<ToolStripItem>(seek, "_playerNextFrame").PerformClick));
		});
		Step(() => slider("Value") == 1, () => Click(MainForm, seek, "_setTimeSliceMark"));
		Step(() => slider("SliderMark") == 1, () => OpenTool("_cadFeaMenuItem"));
		Step(() => Window("CadFeaValidationTool") != null, () =>
		{
			Console.WriteLine("TOOL [" + Window("CadFeaValidationTool").Text + "]");
			Click(Window("CadFeaValidationTool"), "_importBtn");
		});
		_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(Window("CadFeaValidationTool"), "_loadModelDialog"), model));
		// A CSV model of points: its settings dialog shows the file's first lines and takes the
		// columns of X, Y, Z and of the values.
		if (model.EndsWith(".csv"))
			Step(() => Window("CsvModelSettingsDialog") != null, () =>
			{
				Form dialog = Window("CsvModelSettingsDialog");
				Console.WriteLine("CSV MODEL [" + dialog.Text + "] " + string.Join(" | ", Field<TextBox>(dialog, "_preview").Lines.Take(2)));
				Field<NumericUpDown>(dialog, "_positionColumn").Value = 0;
				Field<NumericUpDown>(dialog, "_valuesColumn").Value = 3;
				Shoot();
				dialog.BeginInvoke(new Action(((Button)dialog.AcceptButton).PerformClick));
			});
		string[] comparisons = model.EndsWith(".csv") ? new[] { "_compareValuesChb", "_compareGeometryChb" } : new[] { "_compareGeometryChb" };
		foreach (string comparison in comparisons)
		{
			Step(() => Window("CadFeaValidationTool") != null && NoMessage() && Field<CheckBox>(Window("CadFeaValidationTool"), comparison).Enabled,
				() => Field<CheckBox>(Window("CadFeaValidationTool"), comparison).Checked = true);
			Step(() => true, () =>
			{
				Form tool = Window("CadFeaValidationTool");
				foreach (string name in new[] { "_importedColorScaleHud", "_computedColorScaleHud" })
				{
					object hud = Field<object>(tool, name);
					Console.WriteLine((name == "_computedColorScaleHud" ? "COMPARED [" : "IMPORTED [") + hud.GetType().GetProperty("Title").GetValue(hud) + "] " +
						Convert.ToDouble(hud.GetType().GetProperty("MinValue").GetValue(hud)).ToString("0.000") + ".." +
						Convert.ToDouble(hud.GetType().GetProperty("MaxValue").GetValue(hud)).ToString("0.000"));
				}
			});
		}
		Step(() => true, () => Click(Window("CadFeaValidationTool"), "_exportComparisonBtn"));
		_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(Window("CadFeaValidationTool"), "_exportFileDialog"), csv));
		_steps.Enqueue(() => OnQuestion("OK"));
		Step(() => NoMessage(), () => Window("CadFeaValidationTool").Close());
		return "CadFeaValidationTool";
	}

	/// <summary>
	/// Settings > System, as a user: the [+] of Cameras, the fake camera image folder typed into its
	/// value and Enter; the [+] of Active Camera Devices, a double click on the (high-speed, else the
	/// given) fake cameras, which switches them on; Close (the camera library reads them at the next start).
	/// </summary>
	private string UseFakeCamera(string folder, string devices)
	{
		PropertyGrid grid = null;
		Step(() => MainForm != null, () => Menu(MainForm, "_systemSettingsMenuItem"));
		Step(() => Window("SettingsDialog") != null && Plus(grid = AllOf(Window("SettingsDialog")).OfType<PropertyGrid>().First(item => item.SelectedObject != null), "CameraParameters") != null, () =>
		{
			ShootAs("systemsections");
			ClickGrid(grid, Plus(grid, "CameraParameters").Value, 1);
		});
		Step(() => Row(grid, "FakeCameraImageFolder") != null, () => ClickGrid(grid, new Point(grid.Width * 3 / 4, RowY(grid, "FakeCameraImageFolder")), 1));
		Step(() => grid.SelectedGridItem == Row(grid, "FakeCameraImageFolder") && AllOf(grid).OfType<TextBox>().Any(box => box.Visible), () =>
		{
			TextBox box = AllOf(grid).OfType<TextBox>().First(item => item.Visible);
			box.Text = folder;
			typeof(Control).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { Keys.Enter });
		});
		Step(() => folder.Equals(Row(grid, "FakeCameraImageFolder").Value) && Plus(grid, "ActiveCameraDevices") != null, () =>
		{
			Console.WriteLine("SET " + Row(grid, "FakeCameraImageFolder").Label + " = " + Row(grid, "FakeCameraImageFolder").Value);
			ShootAs("systemcameras");
			ClickGrid(grid, Plus(grid, "ActiveCameraDevices").Value, 1);
		});
		Step(() => Row(grid, devices) != null, () => ClickGrid(grid, new Point(grid.Width / 4, RowY(grid, devices)), 2));
		Step(() => true.Equals(Row(grid, devices).Value), () =>
		{
			Console.WriteLine("SET " + Row(grid, devices).Label + " = " + Row(grid, devices).Value);
			ShootAs("systemsettings");
			Click(Window("SettingsDialog"), "_close");
		});
		return "SettingsDialog";
	}

	/// <summary>The grid's row of the property of that name, if shown (the rows of an expanded row follow it).</summary>
	private static GridItem Row(PropertyGrid grid, string property)
	{
		return Rows(grid).FirstOrDefault(item => item.PropertyDescriptor != null && item.PropertyDescriptor.Name == property);
	}

	private static List<GridItem> Rows(PropertyGrid grid)
	{
		var rows = new List<GridItem>();
		Action<GridItemCollection> add = null;
		add = items => { foreach (GridItem item in items) { rows.Add(item); if (item.Expandable && item.Expanded) add(item.GridItems); } };
		add(((GridItem)grid.GetType().GetProperty("RootGridItem", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(grid)).GridItems);
		return rows;
	}

	/// <summary>The middle of the row's line in the grid's view.</summary>
	private static int RowY(PropertyGrid grid, string property)
	{
		Control view = AllOf(grid).First(control => control.GetType().Name == "PropertyGridView");
		return (Rows(grid).IndexOf(Row(grid, property)) - Field<ScrollBar>(view, "vbar").Value) * Field<int>(view, "row_height") + Field<int>(view, "row_height") / 2;
	}

	/// <summary>The middle of the [+] drawn before the collapsed row, or null while none is drawn.</summary>
	private static Point? Plus(PropertyGrid grid, string property)
	{
		GridItem row = Row(grid, property);
		var bounds = row == null || !row.Expandable || row.Expanded ? Rectangle.Empty : (Rectangle)row.GetType().GetProperty("PlusMinusBounds", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(row);
		return bounds.IsEmpty ? (Point?)null : new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
	}

	/// <summary>A click, or a double click, of the mouse at the point of the grid's view.</summary>
	private static void ClickGrid(PropertyGrid grid, Point at, int clicks)
	{
		Control view = AllOf(grid).First(control => control.GetType().Name == "PropertyGridView");
		Action<string, EventArgs> on = (handler, args) => typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null).Invoke(view, new object[] { args });
		for (int click = 1; click <= clicks; click++)
		{
			var mouse = new MouseEventArgs(MouseButtons.Left, click, at.X, at.Y, 0);
			on("OnMouseDown", mouse);
			on("OnMouseUp", mouse);
			on(click == 1 ? "OnMouseClick" : "OnMouseDoubleClick", mouse);
		}
		if (clicks == 2) on("OnDoubleClick", EventArgs.Empty);
	}

	/// <summary>
	/// File > New > the given live project: its file, the first available (fake) camera dropped
	/// onto the mono unit, Next through the wizard's pages.
	/// </summary>
	private void NewLiveProject(string menuItem, string project)
	{
		Form wizard = null;
		Step(() => MainForm != null, () => Menu(MainForm, menuItem));
		_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(MainForm, "_newProjectDialog"), project));
		Step(() => Window("NewProjectWizard") != null && Field<Control>(Field<Control>(Window("NewProjectWizard"), "_cameraLayoutSelector"), "_flowAvailableCameras").Controls.Count > 0, () =>
		{
			wizard = Window("NewProjectWizard");
			Control selector = Field<Control>(wizard, "_cameraLayoutSelector");
			Control preview = Field<Control>(selector, "_flowAvailableCameras").Controls[0];
			Control mono = Field<System.Collections.IEnumerable>(selector, "_camerasUnits").Cast<Control>().First(unit => unit.GetType().Name == "CamerasUnitMono");
			var drop = new DragEventArgs(new DataObject(preview), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
			mono.GetType().BaseType.GetMethod("PreviewPanel_DragDrop", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.Invoke(mono, new object[] { Field<Control>(mono, "_flowPreviewPanel"), drop });
		});
		for (int page = 0; page < 4; page++)
			Step(() => true, () =>
			{
				if (Window("NewProjectWizard") == null) return;
				Control control = Field<Control>(wizard, "wizardControl1");
				Console.WriteLine("PAGE " + ((Control)control.GetType().GetProperty("SelectedPage").GetValue(control)).Name);
				var next = (IButtonControl)control.GetType().GetProperty("NextButton").GetValue(control);
				wizard.BeginInvoke(new Action(next.PerformClick));
			});
	}

	/// <summary>
	/// New project of the high-speed fake camera, whose capture tool (camera synchronization
	/// panel) records a burst, shows it and downloads it into the project.
	/// </summary>
	private string HighSpeedCapture(string project)
	{
		NewLiveProject("_newRealtimeProjectMenuItem", project);
		Step(() => Window("NewProjectWizard") == null && MainForm != null, () =>
		{
			Console.WriteLine("MAIN [" + MainForm.Text + "]");
			// The user opens the camera synchronization group.
			Field<CheckBox>(Field<Control>(MainForm, "_cameraSyncGroup"), "_checkBox").Checked = true;
		});
		Step(() => Field<Button>(Field<Control>(MainForm, "_cameraSyncPanel"), "_captureToolBtn").CanSelect, () =>
			Click(MainForm, Field<Control>(MainForm, "_cameraSyncPanel"), "_captureToolBtn"));
		// A burst of three frames: ready, trigger, look at the recorded frames, download them.
		Step(() => Window("HighSpeedCaptureTool") != null, () =>
		{
			Form tool = Window("HighSpeedCaptureTool");
			Console.WriteLine("TOOL [" + tool.Text + "] cameras=" + Field<ComboBox>(tool, "_cameraCmbbox").Items.Count + " unit=" + Field<ComboBox>(tool, "_sequenceLengthUnitCmb").Text);
			Field<NumericUpDown>(tool, "_sequenceLengthNum").Value = 3;
			Field<CheckBox>(tool, "_readyChb").Checked = true;
		});
		Step(() => Field<CheckBox>(Window("HighSpeedCaptureTool"), "_triggerChb").Enabled, () => Field<CheckBox>(Window("HighSpeedCaptureTool"), "_triggerChb").Checked = true);
		Step(() => Field<Button>(Window("HighSpeedCaptureTool"), "_downloadBtn").Enabled, () =>
		{
			Form tool = Window("HighSpeedCaptureTool");
			Control slider = Field<Control>(tool, "_rangeSlider");
			Console.WriteLine("RECORDED frames " + slider.GetType().GetProperty("Min").GetValue(slider) + ".." + slider.GetType().GetProperty("Max").GetValue(slider));
			Shoot();
			Click(tool, "_downloadBtn");
		});
		_steps.Enqueue(() => OnQuestion("Yes") || Window("HighSpeedDownloadDialog") != null);
		Step(() => Window("HighSpeedDownloadDialog") != null, () =>
		{
			Form download = Window("HighSpeedDownloadDialog");
			Console.WriteLine("DOWNLOAD [" + download.Text + "] frames=" + Field<TextBox>(download, "_selectedFramesTxt").Text + " cameras=" + Field<TextBox>(download, "_cameraCountTxt").Text);
			Click(download, "_proceedBtn");
		});
		Step(() => Window("HighSpeedDownloadDialog") == null && Window("HighSpeedCaptureTool") == null, () =>
		{
			Console.WriteLine("DOWNLOADED");
			Menu(MainForm, "_saveMenuItem");
		});
		return "HighSpeedCaptureTool";
	}

	/// <summary>
	/// New > Realtime measurement project on the regular fake camera: the scene's live canvas shows
	/// its frames, the measurement panel's Run starts a live test and Stop ends it, the project is saved.
	/// </summary>
	private string LiveTest(string project)
	{
		NewLiveProject("_newRealtimeProjectMenuItem", project);
		Form canvas = null;
		// The scene window's title shows the frame size once the first live frame has set it.
		Step(() => Window("NewProjectWizard") == null && MainForm != null && MainForm.Text.Contains(project) && Window("SceneCanvasForm") != null
			&& Window("MonoSceneForm") != null && !Window("MonoSceneForm").Text.Contains(", 0x0 "), () =>
		{
			Console.WriteLine("MAIN [" + MainForm.Text + "]");
			foreach (Form form in Application.OpenForms.Cast<Form>().Where(item => item.Visible))
				Console.WriteLine("WINDOW " + form.GetType().Name + " [" + form.Text + "]");
			canvas = Window("SceneCanvasForm");
		});
		Step(() => FrameShown(canvas), () =>
		{
			Console.WriteLine("LIVE FRAME SHOWN [" + canvas.Text + "]");
			Shoot();
			Control measurement = Field<Control>(MainForm, "_measurementPanel");
			var run = Field<CheckBox>(measurement, "_runTest");
			Console.WriteLine("RUN [" + run.Text + "] enabled=" + run.Enabled + " frames saved=" + Field<CheckBox>(measurement, "_framesSaved").Checked);
			// After the tick returns, as a click: a message that Run or Stop shows is modal.
			MainForm.BeginInvoke(new Action(() => run.Checked = true));
		});
		DateTime started = DateTime.MaxValue;
		Step(() => Field<CheckBox>(Field<Control>(MainForm, "_measurementPanel"), "_runTest").Text != "Run and not append", () =>
		{
			var run = Field<CheckBox>(Field<Control>(MainForm, "_measurementPanel"), "_runTest");
			Console.WriteLine("RUNNING [" + run.Text + "] checked=" + run.Checked + " [" + MainForm.Text + "]");
			started = DateTime.Now;
		});
		Step(() => DateTime.Now > started.AddSeconds(2), () =>
		{
			Shoot();
			var run = Field<CheckBox>(Field<Control>(MainForm, "_measurementPanel"), "_runTest");
			MainForm.BeginInvoke(new Action(() => run.Checked = false));
		});
		// The seeker is enabled with the length of the recorded frames once the test has stopped.
		Step(() => Field<CheckBox>(Field<Control>(MainForm, "_measurementPanel"), "_runTest").Text == "Run and not append"
			&& Field<Control>(Field<Control>(MainForm, "_seekPanel"), "_frameSeeker").Enabled, () =>
		{
			Control seeker = Field<Control>(Field<Control>(MainForm, "_seekPanel"), "_frameSeeker");
			Console.WriteLine("STOPPED frames 0.." + seeker.GetType().GetProperty("Max").GetValue(seeker));
			Menu(MainForm, "_saveMenuItem");
		});
		return "SceneForm";
	}

	/// <summary>
	/// New > Extensometer calibration on the regular fake camera: Run takes a batch (snap mode)
	/// and Snap the next, each a row of the calibration panel; the second row's reference
	/// displacement typed in, Stop, and the calibration saved to a file.
	/// </summary>
	private string ExtensometerCalibration(string project, string xml)
	{
		NewLiveProject("_newExtensometerCalibMenuItem", project);
		Func<Control> measurement = () => Field<Control>(MainForm, "_measurementPanel");
		Func<Control> calibration = () => Field<Control>(MainForm, "_extensometerCalibrationPanel");
		Func<DataGridView> grid = () => Field<DataGridView>(calibration(), "_grid");
		Step(() => Window("NewProjectWizard") == null && MainForm != null && MainForm.Text.Contains(project) && Window("SceneCanvasForm") != null
			&& FrameShown(Window("SceneCanvasForm")), () =>
		{
			Console.WriteLine("MAIN [" + MainForm.Text + "]");
			foreach (Form form in Application.OpenForms.Cast<Form>().Where(item => item.Visible))
				Console.WriteLine("WINDOW " + form.GetType().Name + " [" + form.Text + "]");
			Control group = Field<Control>(MainForm, "_extensometerCalibrationGroup");
			var run = Field<CheckBox>(measurement(), "_runTest");
			Console.WriteLine("CALIBRATION GROUP enabled=" + group.Enabled + " visible=" + group.Visible + " RUN [" + run.Text + "] batch=" + Field<NumericUpDown>(measurement(), "_batchSize").Value);
			Field<CheckBox>(group, "_checkBox").Checked = true;
			run.Checked = true;
		});
		Step(() => grid().Rows.Count == 1 && Field<Control>(measurement(), "_snapFrames").Enabled, () =>
		{
			Console.WriteLine("ROW 0: " + string.Join(" | ", grid().Rows[0].Cells.Cast<DataGridViewCell>().Select(cell => cell.Value)));
			Click(MainForm, measurement(), "_snapFrames");
		});
		Step(() => grid().Rows.Count == 2, () =>
		{
			Console.WriteLine("ROW 1: " + string.Join(" | ", grid().Rows[1].Cells.Cast<DataGridViewCell>().Select(cell => cell.Value)));
			DataGridView table = grid();
			table.CurrentCell = table.Rows[1].Cells[3];
			table.BeginEdit(true);
			table.EditingControl.Text = "1.5";
			table.EndEdit();
			Console.WriteLine("REFERENCE " + table.Rows[1].Cells[3].Value);
			Shoot();
			Field<CheckBox>(measurement(), "_runTest").Checked = false;
		});
		Step(() => Field<Button>(calibration(), "_saveBtn").Enabled && !Field<CheckBox>(measurement(), "_runTest").Checked, () =>
		{
			Console.WriteLine("STOPPED rows=" + grid().Rows.Count);
			Click(MainForm, calibration(), "_saveBtn");
		});
		// A calibration without measured values is refused with a warning instead of the dialog.
		_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(calibration(), "_saveDialog"), xml) || OnQuestion("OK"));
		int ticks = 0;
		Step(() => File.Exists(xml) || ++ticks > 100, () =>
		{
			Console.WriteLine("CALIBRATION SAVED=" + File.Exists(xml));
			Menu(MainForm, "_saveMenuItem");
		});
		return "SceneForm";
	}

	private static IEnumerable<Control> AllOf(Control control)
	{
		foreach (Control child in control.Controls)
		{
			yield return child;
			foreach (Control grandChild in AllOf(child))
				yield return grandChild;
		}
	}
}
