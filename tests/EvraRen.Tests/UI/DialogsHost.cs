using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

partial class User
{
	/// <summary>
	/// The dialog scenarios, each in the project given with /I: (its title names "job"): examples
	/// &lt;url&gt;, graphs, results &lt;port&gt;, project, scene, legend.
	/// </summary>
	private static readonly string[] DialogScenarios = { "examples", "graphs", "results", "project", "scene", "legend" };

	/// <summary>
	/// Steps run in queue order. The project check comes first and Exit last, with the scenario's
	/// steps between them.
	/// </summary>
	private void DialogJobs(string scenario, string[] args)
	{
		EnterBehindTheCheck();
		// A title without "job" means the project given with /I: was not opened, and the run fails
		// at once.
		_steps.Enqueue(() => OnMain(main => { if (!main.Text.Contains("job")) throw new Exception("no project: " + main.Text); Console.WriteLine("MAIN [" + main.Text + "]"); }));
		// args[0] is the scenario; args[1] carries its URL or port.
		if (scenario == "examples") Examples(args[1]);
		if (scenario == "graphs") { ShowOrHideSeries(); CustomSeries(); GraphConfigurator(); }
		// int.Parse throws if the port argument is not a number.
		if (scenario == "results") { Filters(); IoOutputs(int.Parse(args[1])); }
		if (scenario == "project") { CopyProject(); ChangePassword(); }
		if (scenario == "scene") { SaveVideo(); MarkerDetector(); }
		if (scenario == "legend") GraphDataInfo();
		_steps.Enqueue(() => OnMain(main => { Shoot(); Menu(main, "_exitMenuItem"); }));
		// Under Mono the click now and then goes unseen after the graph dialogs' nested loops: with
		// no question after 5 s, Exit is clicked again.
		int waited = 0;
		// The step completes only through OnQuestion. Because of the trailing "&& false", a
		// re-click of Exit never completes it. The counter advances only while no question is
		// there; every 50th miss clicks Exit again.
		_steps.Enqueue(() => OnQuestion("Yes") || (++waited % 50 == 0 && OnMain(main => Menu(main, "_exitMenuItem")) && false));
	}

	/// <summary>
	/// The results strip's Help: its info dialog explains the colour box of each result item shown.
	/// </summary>
	private void GraphDataInfo()
	{
		Control strip = null;
		_steps.Enqueue(() => OnMain(main =>
		{
			strip = Field<Control>(main, "scrollableResultsDisplay1");
			// The help is clicked only once the strip has result items to explain.
			WaitFor(Field<Control>(strip, "_panel").Controls.Count > 0);
			Click(main, strip, "_helpBtn");
		}));
		_steps.Enqueue(() => OnDialog("GraphDataInfoDialog", dialog =>
		{
			var table = AllControls(dialog).OfType<TableLayoutPanel>().First();
			// The keys are colours, so two boxes of one colour would make ToDictionary throw. Each
			// text is the cell in column 1 of the box's row.
			var legend = table.Controls.OfType<Panel>().ToDictionary(box => box.BackColor, box => table.GetControlFromPosition(1, table.GetRow(box)).Text);
			Say(dialog, "[" + dialog.Text + "] " + string.Join(", ", legend.Select(item => item.Key.Name + ": " + item.Value)));
			foreach (Control item in Field<Control>(strip, "_panel").Controls)
			{
				var color = (System.Drawing.Color)item.GetType().GetProperty("BoxColor").GetValue(item);
				string text;
				// A colour missing from the legend prints "unexplained", which the test rejects.
				Say(dialog, "item " + item.GetType().GetProperty("Title").GetValue(item) + " " + color.Name + " = " + (legend.TryGetValue(color, out text) ? text : "unexplained"));
			}
			ShootAs("graphdatainfo");
			Click(dialog, (Button)dialog.AcceptButton);
		}));
		_steps.Enqueue(() => Dialog("GraphDataInfoDialog") == null && OnMain(main => Say(main, "graph data info closed")));
	}

	/// <summary>Settings > Change password: an empty password is refused; Cancel keeps the old one.</summary>
	private void ChangePassword()
	{
		_steps.Enqueue(() => OnMain(main => Menu(main, "_changePasswordMenuItem")));
		_steps.Enqueue(() => OnDialog("ChangePasswordDialog", dialog =>
		{
			Say(dialog, "[" + dialog.Text + "]");
			((Button)dialog.AcceptButton).PerformClick();
			Say(dialog, "empty password: visible=" + dialog.Visible + " error=" + Field<Label>(dialog, "_error").Text);
			ShootAs("changepassword");
			Click(dialog, (Button)dialog.CancelButton);
		}));
		_steps.Enqueue(() => Dialog("ChangePasswordDialog") == null && OnMain(main => Say(main, "password dialog closed")));
	}

	private static void Click(Form form, Button button)
	{
		// The click is queued on the form's thread, so a modal dialog it opens doesn't block the
		// step that clicked.
		form.BeginInvoke(new Action(button.PerformClick));
	}

	/// <summary>
	/// Null while no SceneCanvasForm is visible.
	/// </summary>
	private static Form SceneCanvas
	{
		get { return Dialog("SceneCanvasForm"); }
	}

	/// <summary>
	/// The scene canvas toolbar's Save video: OK stays disabled until a video file is chosen; the
	/// video of the chosen file is written.
	/// </summary>
	private void SaveVideo()
	{
		// The test looks for the video under the run's home directory.
		string video = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "made.avi");
		_steps.Enqueue(() => SceneCanvas != null && OnMain(main =>
		{
			var button = Field<ToolStripItem>(Field<Control>(SceneCanvas, "_canvasPanel"), "_saveVideoSequence");
			SceneCanvas.BeginInvoke(new Action(button.PerformClick));
		}));
		_steps.Enqueue(() => OnDialog("SaveVideoDialog", dialog =>
		{
			Say(dialog, "[" + dialog.Text + "] no file: ok enabled=" + Field<Button>(dialog, "_okBtn").Enabled + " fps=" + Field<NumericUpDown>(dialog, "_fpsNum").Value);
			Click(dialog, "_chooseVideoFile");
		}));
		_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(Dialog("SaveVideoDialog"), "_saveVideoDialog"), video));
		// OK is enabled only once a file has been chosen, so this step waits for that.
		_steps.Enqueue(() => Dialog("SaveVideoDialog") != null && Field<Button>(Dialog("SaveVideoDialog"), "_okBtn").Enabled && OnDialog("SaveVideoDialog", dialog =>
		{
			var range = Field<Control>(dialog, "_selectedRangeSlider");
			Say(dialog, "file " + Field<TextBox>(dialog, "_videoFileTxt").Text + ": ok enabled=true range=" + string.Join(",", new[] { "Max", "Value", "RangeStart", "RangeEnd" }.Select(n => n + ":" + range.GetType().GetProperty(n).GetValue(range))) + " length=" + Field<NumericUpDown>(dialog, "_lengthNum").Value);
			ShootAs("savevideo");
			Click(dialog, "_okBtn");
		}));
		// The video is written when its last frame is in: its length stays the same for a second.
		long length = -1;
		int same = 0;
		_steps.Enqueue(() =>
		{
			long now = File.Exists(video) ? new FileInfo(video).Length : 0;
			// A missing, empty or still growing file resets the count; 10 unchanged polls in a row
			// finish the step.
			same = now > 0 && now == length ? same + 1 : 0;
			length = now;
			return same == 10 && OnMain(main => Say(main, "video saved"));
		});
	}

	/// <summary>The scene's group operations: detection settings take a line marker detector.</summary>
	private void MarkerDetector()
	{
		// The computed results lock the reference: the canvas toolbar's lock unlocks it, its data cleared.
		_steps.Enqueue(() => OnMain(main =>
		{
			var button = Field<ToolStripButton>(Field<Control>(SceneCanvas, "_canvasPanel"), "_lockReference");
			Say(SceneCanvas, "reference locked=" + button.Checked);
			SceneCanvas.BeginInvoke(new Action(button.PerformClick));
		}));
		// Unlocking asks a question, which is taken with Yes.
		_steps.Enqueue(() => OnQuestion("Yes"));
		// Waits until the unlock has enabled the group operations panel.
		_steps.Enqueue(() => Field<Control>(Dialog("MonoSceneForm"), "_groupOperationsPanel").Enabled && OnMain(main =>
		{
			Form scene = Dialog("MonoSceneForm");
			Expand(scene, "_groupOperationsGroup");
			var button = Field<ToolStripItem>(Field<Control>(scene, "_groupOperationsPanel"), "_detectionSettings");
			Say(scene, "group operations enabled=" + Field<Control>(scene, "_groupOperationsPanel").Enabled + " detection settings enabled=" + button.Enabled);
			scene.BeginInvoke(new Action(button.PerformClick));
		}));
		_steps.Enqueue(() => OnDialog("MarkerDetectorDialog", dialog =>
		{
			var type = Field<ComboBox>(dialog, "_markerType");
			Say(dialog, "[" + dialog.Text + "] type=" + type.SelectedItem + " line count visible=" + Field<Control>(dialog, "_lineCount").Visible);
			// The combo holds enum values; the member named Line is parsed from the selected
			// item's type.
			type.SelectedItem = Enum.Parse(type.SelectedItem.GetType(), "Line");
			Field<NumericUpDown>(dialog, "_lineCount").Value = 3;
			Say(dialog, "type=" + type.SelectedItem + " line count visible=" + Field<Control>(dialog, "_lineCount").Visible);
			ShootAs("markerdetector");
			Click(dialog, (Button)dialog.AcceptButton);
		}));
		_steps.Enqueue(() => Dialog("MarkerDetectorDialog") == null && OnMain(main => Say(main, "marker detector closed")));
	}

	private static ToolStripItem TaggedItem(ToolStrip menu, string tag)
	{
		// First throws if no item carries the tag.
		return menu.Items.Cast<ToolStripItem>().First(item => item.Tag != null && item.Tag.ToString() == tag);
	}

	/// <summary>Clicks the item of the given tag in the control's context menu.</summary>
	private static void ContextMenuItem(Control owner, string menuField, string tag)
	{
		var menu = Field<ContextMenuStrip>(owner, menuField);
		// As a right click opens it (its Opening handler sets the items) and a click on the item
		// raises ItemClicked; no popup is shown (an X popup left at exit kept the program's message
		// loop from ending under Mono).
		typeof(ToolStripDropDown).GetMethod("OnOpening", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(menu, new object[] { new System.ComponentModel.CancelEventArgs() });
		ToolStripItem item = TaggedItem(menu, tag);
		MethodInfo clicked = typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.Instance | BindingFlags.NonPublic);
		// ItemClicked is queued on the owner's thread, so a dialog the handler opens doesn't block
		// this step.
		owner.BeginInvoke(new Action(() => clicked.Invoke(menu, new object[] { new ToolStripItemClickedEventArgs(item) })));
	}

	private static bool OnDialog(string typeName, Action<Form> act) { return OnFormNamed(typeName, act); }

	/// <summary>
	/// The area cross sections graph's Show or hide series: the first series unchecked, the graph
	/// shows the others.
	/// </summary>
	private void ShowOrHideSeries()
	{
		Func<object[]> series = () =>
		{
			object model = Field<object>(Field<Control>(Field<Control>(Field<Control>(MainForm, "_graphsPanel"), "_areaCrossSectionGraph"), "Chart"), "_plotModel");
			return ((System.Collections.IEnumerable)model.GetType().GetProperty("Series").GetValue(model)).Cast<object>().ToArray();
		};
		Func<string> shown = () => string.Join(",", series().Where(item => (bool)item.GetType().GetProperty("IsVisible").GetValue(item)).Select(item => item.GetType().GetProperty("Title").GetValue(item)));
		_steps.Enqueue(() => OnMain(main =>
		{
			Control panel = Field<Control>(main, "_graphsPanel");
			var tabs = Field<TabControl>(panel, "_graphsTabControl");
			// The tab is selected only after it exists and the graph already has series, so the
			// first listing is not empty.
			WaitFor(tabs.TabPages.Contains(Field<TabPage>(panel, "_areaCrossSectionTabPage")) && series().Length > 0);
			tabs.SelectedTab = Field<TabPage>(panel, "_areaCrossSectionTabPage");
			Say(main, "cross sections shown=" + shown());
			var menu = Field<ContextMenuStrip>(panel, "_aggregatedContextMenu");
			Say(main, "show or hide series available=" + TaggedItem(menu, "ShowOrHideGraphSeries").Available);
			ContextMenuItem(panel, "_aggregatedContextMenu", "ShowOrHideGraphSeries");
		}));
		_steps.Enqueue(() => OnDialog("ShowOrHideGraphSeriesDialog", dialog =>
		{
			var list = Field<CheckedListBox>(dialog, "_seriesList");
			Say(dialog, "[" + dialog.Text + "] " + string.Join(",", list.Items.Cast<object>().Select((item, i) => item + "=" + list.GetItemChecked(i))));
			// Unchecks the first series.
			list.SetItemChecked(0, false);
			ShootAs("showorhideseries");
			Click(dialog, "_ok");
		}));
		// The dialog's flags are applied once its modal loop has returned.
		_steps.Enqueue(() => Dialog("ShowOrHideGraphSeriesDialog") == null);
		_steps.Enqueue(() => OnMain(main => { Say(main, "cross sections shown=" + shown()); ShootAs("crosssections"); }));
	}

	private void CustomSeries()
	{
		_steps.Enqueue(() => OnMain(main =>
		{
			ContextMenuItem(Field<Control>(main, "_graphsPanel"), "_aggregatedContextMenu", "ConfigureCustomSeries");
		}));
		_steps.Enqueue(() => OnDialog("CustomSeriesDialog", dialog =>
		{
			Say(dialog, "[" + dialog.Text + "] series=" + Field<ListBox>(dialog, "_activeSeriesList").Items.Count);
			Click(dialog, "_createBtn");
		}));
		_steps.Enqueue(() => OnDialog("CustomSeriesDialog", dialog =>
		{
			Say(dialog, "created series=" + Field<ListBox>(dialog, "_activeSeriesList").Items.Count);
			// The abs button wraps the token at the caret: the 4 after "-", nothing before the "-".
			var expression = Field<TextBox>(dialog, "_expressionTxt");
			// Caret 2 is after "-4"; caret 0 is before it.
			foreach (int caret in new[] { 2, 0 })
			{
				expression.Text = "-4";
				expression.Select(caret, 0);
				// A left click is raised on the abs control directly, through its protected
				// OnMouseClick.
				typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field<Control>(Field<Control>(dialog, "_calculatorPanel"), "_abs"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
				Say(dialog, "abs at " + caret + " of -4: " + expression.Text);
			}
			// An empty name must disable Close.
			Field<TextBox>(dialog, "_nameTxt").Text = "";
			Say(dialog, "empty name: close enabled=" + Field<Button>(dialog, "_closeBtn").Enabled);
			Field<TextBox>(dialog, "_nameTxt").Text = "doubled";
			Field<TextBox>(dialog, "_expressionTxt").Text = "2*3";
			Shoot();
			Click(dialog, "_validateAndSaveBtn");
		}));
		_steps.Enqueue(() => OnDialog("CustomSeriesDialog", dialog =>
		{
			Say(dialog, "valid=" + Field<Control>(dialog, "_validCheckMark").Visible);
			Click(dialog, "_closeBtn");
		}));
	}

	private void ShootAs(string name)
	{
		// Screenshots are taken only when a screenshot path is set.
		if (string.IsNullOrEmpty(_screenshot)) return;
		// Pending paints run first, so the capture shows the current state.
		Application.DoEvents();
		// The extension is dropped and the name appended: "/tmp/shot.png" with "scene" gives
		// "/tmp/shot-scene.png".
		using (var import = Process.Start("import", "-window root \"" + Path.ChangeExtension(_screenshot, null) + "-" + name + ".png\""))
			import.WaitForExit();
	}

	private static void Say(Form dialog, string what) { Console.WriteLine(dialog.GetType().Name + ": " + what); }

	private static Form Dialog(string typeName)
	{
		// Only visible forms count, so a dialog that has closed or is hidden reads as null.
		return Application.OpenForms.Cast<Form>().FirstOrDefault(item => item.GetType().Name == typeName && item.Visible);
	}

	/// <summary>
	/// Holds the series dialog, so its result can be read after it has closed.
	/// </summary>
	private Form _select;
	private void GraphConfigurator()
	{
		int before = -1;
		_steps.Enqueue(() => OnMain(main => ContextMenuItem(Field<Control>(main, "_graphsPanel"), "_aggregatedContextMenu", "GraphConfigurator")));
		_steps.Enqueue(() => OnDialog("GraphConfiguratorDialog", dialog =>
		{
			before = Field<ListBox>(dialog, "_activeGraphs").Items.Count;
			Say(dialog, "[" + dialog.Text + "] presets=" + before);
			Click(dialog, "_createNewGraphBtn");
		}));
		// Either a question comes up and is met with No, or the list has grown past the count
		// taken before.
		_steps.Enqueue(() => OnQuestion("No") || Field<ListBox>(Dialog("GraphConfiguratorDialog"), "_activeGraphs").Items.Count > before);
		_steps.Enqueue(() => OnDialog("GraphConfiguratorDialog", dialog =>
		{
			Say(dialog, "presets=" + Field<ListBox>(dialog, "_activeGraphs").Items.Count + " add enabled=" + Field<Button>(dialog, "_addSeriesBtn").Enabled);
			var name = Field<TextBox>(dialog, "_graphName");
			name.Text = "";
			Say(dialog, "empty name: close enabled=" + Field<Button>(dialog, "_closeBtn").Enabled);
			name.Text = "made graph";
			// Displacement versus displacement: the project has no force values.
			Field<ComboBox>(dialog, "_yAxisUnit").SelectedItem = Field<ComboBox>(dialog, "_xAxisUnit").SelectedItem;
			Say(dialog, "name: close enabled=" + Field<Button>(dialog, "_closeBtn").Enabled);
			Click(dialog, "_addSeriesBtn");
		}));
		_steps.Enqueue(() => OnDialog("SelectSeriesDialog", dialog =>
		{
			var x = Field<ComboBox>(dialog, "_xAvailableValues");
			var y = Field<ComboBox>(dialog, "_yAvailableValues");
			Say(dialog, "x=" + x.Items.Count + " y=" + y.Items.Count);
			// Index 1 needs at least two x values.
			x.SelectedIndex = 1; y.SelectedIndex = 0;
			Say(dialog, x.Text + " / " + y.Text);
			ShootAs("selectseries");
			_select = dialog;
			dialog.BeginInvoke(new Action(((Button)dialog.AcceptButton).PerformClick));
		}));
		// Waits until the series dialog has closed and its series is in the list.
		_steps.Enqueue(() => Dialog("SelectSeriesDialog") == null && Field<ListBox>(Dialog("GraphConfiguratorDialog"), "_selectedSeries").Items.Count > 0);
		_steps.Enqueue(() => OnDialog("GraphConfiguratorDialog", dialog =>
		{
			Say(dialog, "select result=" + _select.DialogResult + " def=" + _select.GetType().GetMethod("GetSeriesDefinition").Invoke(_select, null)); Say(dialog, "series=" + Field<ListBox>(dialog, "_selectedSeries").Items.Count + " active=" + Field<System.Collections.IList>(dialog, "_activeSelectedSeries").Count + " preset=" + Field<object>(dialog, "_selectedPreset"));
			ShootAs("graphconfigurator");
			Click(dialog, "_closeBtn");
		}));
		// Closing with a new preset asks a question, which is taken with Yes.
		_steps.Enqueue(() => OnQuestion("Yes"));
		_steps.Enqueue(() => Dialog("GraphConfiguratorDialog") == null && GraphTabs().Contains("made graph") && OnMain(main => Say(main, "graph tabs=" + string.Join(",", GraphTabs()))));
	}

	private static string[] GraphTabs()
	{
		var tabs = Field<TabControl>(Field<Control>(MainForm, "_graphsPanel"), "_graphsTabControl");
		return ((IEnumerable<TabPage>)tabs.GetType().GetMethod("GetAllTabPages").Invoke(tabs, null)).Select(t => t.Text).ToArray();
	}

	private void Filters()
	{
		_steps.Enqueue(() => OnMain(main =>
		{
			var group = Field<Control>(main, "_valueFilteringGroup");
			group.GetType().GetProperty("Collapsed").SetValue(group, false);
			Click(main, Field<Control>(main, "valueFilteringPanel1"), "_add");
		}));
		_steps.Enqueue(() => OnDialog("ValueFilterSettingsDialog", dialog =>
		{
			var available = Field<ListBox>(dialog, "_availableValuesList");
			Say(dialog, "[" + dialog.Text + "] available=" + available.Items.Count + " functions=" + Field<ComboBox>(dialog, "_functionCmb").Items.Count);
			Field<TextBox>(dialog, "_nameTxt").Text = "";
			// Accepting runs here, so DialogResult and the error read next belong to the empty
			// name.
			Field<Button>(dialog, "_acceptBtn").PerformClick();
			Say(dialog, "empty name: result=" + dialog.DialogResult + " error=" + Field<ErrorProvider>(dialog, "_errorProvider").GetError(Field<TextBox>(dialog, "_nameTxt")));
			Field<TextBox>(dialog, "_nameTxt").Text = "smooth";
			// A value is selected only if any are available.
			if (available.Items.Count > 0) available.SetSelected(0, true);
			Field<Button>(dialog, "_selectBtn").PerformClick();
			ShootAs("filters");
			Click(dialog, "_acceptBtn");
		}));
		// The "|| true" completes the step whether or not the dialog is still open after accept.
		_steps.Enqueue(() => OnDialog("ValueFilterSettingsDialog", dialog => Say(dialog, "after accept: result=" + dialog.DialogResult + " error=" + Field<ErrorProvider>(dialog, "_errorProvider").GetError(Field<TextBox>(dialog, "_nameTxt")) + " taken=" + string.Join(",", Field<List<string>>(dialog, "_takenNames")))) || true);
		_steps.Enqueue(() => Dialog("ValueFilterSettingsDialog") == null && OnMain(main => Say(main, "filters=" + string.Join(",", Field<ListBox>(Field<Control>(main, "valueFilteringPanel1"), "_activeFilters").Items.Cast<object>()))));
	}

	/// <summary>Help > Examples with the examples URL set to the given server: opens the served example (downloading it first).</summary>
	private void Examples(string url)
	{
		_steps.Enqueue(() => OnMain(main =>
		{
			var settings = EvraRen.Utilities.DomainTools.SettingsLocator.Instance.GetSettings<EvraRen.Domain.DataTypes.Settings.SystemSettings>();
			settings.ExamplesSettings.Url = url;
			Menu(main, "_examplesMenuItem");
		}));
		_steps.Enqueue(() => OnDialog("ExamplesBrowser", dialog =>
		{
			var tree = Field<TreeView>(dialog, "_exampleList");
			if (tree.Nodes.Count == 0) throw new Exception("no examples");
			Say(dialog, "[" + dialog.Text + "] remote=" + Field<TextBox>(dialog, "_remoteSource").Text + " tree=" + Describe(tree.Nodes));
			// The first child node without a Tag, one level below the roots.
			TreeNode example = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => n.Tag == null);
			tree.SelectedNode = example;
			Say(dialog, "selected=" + Field<Control>(dialog, "_selectedExampleName").Text + " description=" + Field<RichTextBox>(dialog, "_descriptionRTF").Text.Trim() + " button=" + Field<Button>(dialog, "_downloadBtn").Text);
			ShootAs("browser");
			Click(dialog, "_openSelectedBtn");
		}));
		_steps.Enqueue(() => OnQuestion("Yes"));
		// The progress dialog is logged if it is caught; otherwise the step passes once the
		// browser has closed, as when the download ends between polls.
		_steps.Enqueue(() => OnDialog("ProgressDialog", dialog => { Say(dialog, Field<Label>(dialog, "<MainLabel>k__BackingField").Text); ShootAs("progress"); }) || Dialog("ExamplesBrowser") == null);
		_steps.Enqueue(() => OnQuestion("No"));
		_steps.Enqueue(() => Dialog("ExamplesBrowser") == null && OnMain(main =>
		{
			// Nothing is printed until the title names Intro. main_has_intro keeps the step
			// pending until it does.
			if (!main.Text.Contains("Intro")) return;
			Say(main, "[" + main.Text + "]");
			foreach (var f in Directory.GetFiles(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "EvraRen", "examples"), "*", SearchOption.AllDirectories)) Console.WriteLine("LOCAL " + f);
		}) && main_has_intro());
	}

	private static bool main_has_intro() { return MainForm.Text.Contains("Intro"); }

	private static string Describe(TreeNodeCollection nodes)
	{
		return string.Join(",", nodes.Cast<TreeNode>().Select(n => n.Text + (n.Nodes.Count > 0 ? "(" + Describe(n.Nodes) + ")" : "")));
	}

	private static void Expand(Form main, string group)
	{
		var control = Field<Control>(main, group);
		control.GetType().GetProperty("Collapsed").SetValue(control, false);
	}

	/// <summary>Project management > Copy project: an empty name is refused, a new name makes the copy.</summary>
	private void CopyProject()
	{
		_steps.Enqueue(() => OnMain(main =>
		{
			Expand(main, "_projectManagementGroup");
			Click(main, Field<Control>(main, "_projectManagementPanel"), "_copyProjectBtn");
		}));
		_steps.Enqueue(() => OnDialog("CopyProjectDialog", dialog =>
		{
			Say(dialog, "[" + dialog.Text + "] name=" + Field<TextBox>(dialog, "_nameTxt").Text + " folder=" + Field<TextBox>(dialog, "_projectFolderTxt").Text);
			Field<TextBox>(dialog, "_nameTxt").Text = "";
			Click(dialog, "_okBtn");
		}));
		// The empty name brings up a message, which is taken with OK.
		_steps.Enqueue(() => OnQuestion("OK"));
		_steps.Enqueue(() => OnDialog("CopyProjectDialog", dialog =>
		{
			Say(dialog, "after empty name: visible=" + dialog.Visible);
			Field<TextBox>(dialog, "_nameTxt").Text = "copied";
			ShootAs("copyproject");
			Click(dialog, "_okBtn");
		}));
		_steps.Enqueue(() => Dialog("CopyProjectDialog") == null && OnMain(main =>
		{
			Say(main, "[" + main.Text + "]");
			// The path is taken from the title after '[' with the trailing ']' trimmed. For "job
			// [/h/p/job.mpr]" the folder /h/p is searched for copied*.
			foreach (var f in Directory.GetFiles(Path.GetDirectoryName(main.Text.Substring(main.Text.IndexOf('[') + 1).TrimEnd(']')), "copied*")) Console.WriteLine("COPY " + f);
		}));
	}

	/// <summary>IO services > Add: an API service on the given port; then the results strip's IO button opens the output values.</summary>
	private void IoOutputs(int port)
	{
		_steps.Enqueue(() => OnMain(main =>
		{
			Expand(main, "_ioServicesGroup");
			Click(main, Field<Control>(main, "_ioServicesPanel"), "_addService");
		}));
		_steps.Enqueue(() => OnDialog("ServiceWizard", wizard =>
		{
			Field<RadioButton>(wizard, "_mercuryAPI").Checked = true;
			Say(wizard, "[" + wizard.Text + "]");
			NextOrFinishOf(wizard, "_wizard");
		}));
		_steps.Enqueue(() => OnDialog("ServiceWizard", wizard =>
		{
			// Fails if Next did not reach the connection page.
			if (!Field<Control>(wizard, "_apiConnectionPage").Visible) throw new Exception("no connection page");
			Field<RadioButton>(wizard, "_tcpBtn").Checked = true;
			NextOrFinishOf(wizard, "_wizard");
		}));
		_steps.Enqueue(() => OnDialog("ServiceWizard", wizard =>
		{
			var grid = Field<PropertyGrid>(wizard, "_servicePropertyGrid");
			object parameters = grid.SelectedObject;
			object connection = parameters.GetType().GetProperty("ConnectionParameters").GetValue(parameters);
			// The port is set on the object the grid shows, through reflection.
			connection.GetType().GetProperty("PortNumber").SetValue(connection, port);
			Say(wizard, "parameters " + parameters + " port " + port);
			ShootAs("servicewizard");
			NextOrFinishOf(wizard, "_wizard");
		}));
		_steps.Enqueue(() => Dialog("ServiceWizard") == null && Field<ListBox>(Field<Control>(MainForm, "_ioServicesPanel"), "_serviceListBox").Items.Count > 0 && OnMain(main =>
		{
			var services = Field<ListBox>(Field<Control>(main, "_ioServicesPanel"), "_serviceListBox");
			Say(main, "services=" + string.Join(",", services.Items.Cast<object>()));
			var results = Field<Control>(Field<Control>(main, "scrollableResultsDisplay1"), "_panel");
			// First throws if the results strip has no items.
			Control item = results.Controls.Cast<Control>().First();
			item.BeginInvoke(new Action(Field<Button>(item, "_ioBtn").PerformClick));
		}));
		_steps.Enqueue(() => OnDialog("OutputValueSettingsDialog", dialog =>
		{
			var grid = Field<PropertyGrid>(dialog, "_propertyGrid");
			Say(dialog, "[" + dialog.Text + "] services=" + Field<ListBox>(dialog, "_serviceListBox").Items.Count + " values=" + grid.SelectedObject);
			grid.SelectedObject.GetType().GetProperty("SendAll").SetValue(grid.SelectedObject, true);
			// Refresh makes the grid show the SendAll value set behind it.
			grid.Refresh();
			ShootAs("ioout");
			Click(dialog, "_close");
		}));
		_steps.Enqueue(() => Dialog("OutputValueSettingsDialog") == null && OnMain(main => Say(main, "closed")));
	}

	private static void NextOrFinishOf(Form wizard, string controlField)
	{
		var control = Field<Control>(wizard, controlField);
		var next = (Button)control.GetType().GetProperty("NextButton").GetValue(control);
		// The wizard's NextButton is clicked through a queued call on the wizard's thread.
		wizard.BeginInvoke(new Action(next.PerformClick));
	}
}
