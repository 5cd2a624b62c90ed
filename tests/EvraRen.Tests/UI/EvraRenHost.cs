// The program start of the EvraRen tests, compiled by them into EvraRenHost.exe (version 1.0, as
// the program) and run in a process of its own: it starts the launcher's own Main (EvraRen.exe)
// while a WinForms timer plays the user. The user answers each window of the scenario given as
// the first argument and prints what it sees; the launcher reads only the /I: argument. Behind
// the licence check the user hands the program a licence built in memory at the trial dialog
// (shared/CONVENTIONS.md "Licence"), which enables Continue.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvraRen.LicenseManager;
using EvraRen.UI.Base.Dialogs;

[assembly: AssemblyVersion("1.0.0.0")]

public static class EvraRenHost
{
	[STAThread]
	public static void Main(string[] args)
	{
		// As the launcher's Main does before the program's first window; here the user's timer
		// makes the first one.
		Environment.SetEnvironmentVariable("MONO_WINFORMS_XIM_STYLE", "disabled");
		var user = new User(args);
		var timer = new Timer { Interval = 100 };
		timer.Tick += (s, e) => user.Act();
		timer.Start();
		// Under Mono the UI thread's message loop now and then keeps waiting once the main window
		// has closed (a nested loop took its quit message): with every step done and no window
		// left for 20 s, the run is ended and says so.
		new System.Threading.Thread(() =>
		{
			for (int idle = 0; idle < 20; idle = user.StepsLeft == 0 && !AnyWindowShown() ? idle + 1 : 0)
				System.Threading.Thread.Sleep(1000);
			Console.WriteLine("LOOP LEFT WAITING shown windows=0 steps left=0");
			Console.Out.Flush();
			Environment.Exit(0);
		}) { IsBackground = true }.Start();
		Assembly launcher = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EvraRen.exe"));
		launcher.EntryPoint.Invoke(null, new object[] { args });
		timer.Stop();
		Console.WriteLine("RUN RETURNED open windows=" + Application.OpenForms.Count + " steps left=" + user.StepsLeft);
		Console.Out.Flush();
	}

	private static bool AnyWindowShown()
	{
		try { return Application.OpenForms.Cast<Form>().Any(form => form.Visible && !form.IsDisposed); }
		catch (InvalidOperationException) { return true; }
	}
}

/// <summary>Answers the windows one step at a time; a step waits until its window is up.</summary>
partial class User
{
	private readonly Queue<Func<bool>> _steps = new Queue<Func<bool>>();
	private readonly string _screenshot = Environment.GetEnvironmentVariable("EVRAREN_SCREENSHOT");

	/// <summary>The scenarios of the tools (ToolsUser.cs, when compiled with this file).</summary>
	partial void PlayTool(string[] args);

	/// <summary>The scenarios of the scene and calibration windows (SceneUser.cs).</summary>
	partial void PlayScene(string[] args);

	public User(string[] args)
	{
		PlayTool(args);
		PlayScene(args);
		string scenario = args[0];
		if (scenario == "close")
		{
			_steps.Enqueue(() => OnTrial(trial => { Report(trial); trial.Close(); }));
		}
		else if (scenario == "licence")
		{
			// licence <request file> <not a licence>: no licence, as a user meets the program.
			string requestFile = args[1], notALicence = args[2];
			Form trial = null, request = null;
			_steps.Enqueue(() => OnTrial(t => { trial = t; Report(t); Shoot(); Click(t, "_licenseRequestBtn"); }));
			_steps.Enqueue(() => OnFormNamed("LicenseRequestDialog", r =>
			{
				request = r;
				Field<TextBox>(r, "_customerName").Text = "Jane Doe";
				Field<TextBox>(r, "_companyName").Text = "ACME";
				Field<TextBox>(r, "_phoneNumber").Text = "555 0100";
				Field<TextBox>(r, "_mail").Text = "jane@lab.example";
				Field<CheckBox>(r, "_agreeCheckBox").Checked = true;
				Click(r, "_requestToFile");
			}));
			_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(request, "_saveFileDialog"), requestFile));
			_steps.Enqueue(() =>
			{
				if (!File.Exists(requestFile)) return false;
				Console.WriteLine("REQUEST SAVED " + requestFile);
				request.Close();
				return true;
			});
			_steps.Enqueue(() =>
			{
				if (Application.OpenForms.Cast<Form>().Any(form => form.GetType().Name == "LicenseRequestDialog")) return false;
				Click(trial, "_insertLicenseFile");
				return true;
			});
			_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(trial, "_openFileDialog"), notALicence));
			_steps.Enqueue(() => OnQuestion("OK"));
			_steps.Enqueue(() => { Report(trial); Console.WriteLine("CLOSING TRIAL"); trial.Close(); return true; });
		}
		else if (scenario == "hold")
		{
			// hold <flag file>: stays at the trial dialog until the flag file exists.
			string flag = args[1];
			_steps.Enqueue(() => OnTrial(trial => { Report(trial); Console.Out.Flush(); }));
			_steps.Enqueue(() => OnTrial(trial => { if (File.Exists(flag)) trial.Close(); else throw new Retry(); }));
		}
		else if (scenario == "gating")
		{
			// gating <licence type>: the main window as a licence of that type without modules shows it.
			EnterBehindTheCheck((AppLicenseType)Enum.Parse(typeof(AppLicenseType), args[1]), ModuleLicenseType.None);
			_steps.Enqueue(() => OnMain(main =>
			{
				foreach (string item in new[] { "_newProjectMenuItem", "_saveMenuItem", "_importMainMenuItem", "_vibrographyMenuItem", "_cadFeaMenuItem", "_flcFldMenuItem", "_exportStlModelMenuItem" })
					Console.WriteLine("ITEM " + item + " available=" + Field<ToolStripItem>(main, item).Available);
				foreach (string group in new[] { "_ioServicesGroup", "_extensometerCalibrationGroup" })
					Console.WriteLine("GROUP " + group + " visible=" + Field<Control>(main, group).Visible);
				Exit(main);
			}));
			_steps.Enqueue(() => OnQuestion("Yes"));
		}
		else if (scenario == "new")
		{
			// new <project file> <image folder>: New > From images, then Exit.
			string project = args[1], images = args[2];
			EnterBehindTheCheck();
			_steps.Enqueue(() => OnMain(main => Menu(main, "_newFromExistingImagesMenuItem")));
			_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(MainForm, "_newProjectDialog"), project));
			NewProjectFromImages(images);
			_steps.Enqueue(() => OnMain(main =>
			{
				WaitFor(main.Text.Contains(project));
				Console.WriteLine("PROJECT CREATED [" + main.Text + "]");
				Shoot();
				Exit(main);
			}));
			_steps.Enqueue(() => OnQuestion("Yes"));
		}
		else if (scenario == "tour")
		{
			// tour <project file> <csv file> <password> /I:<project file>: the main window's jobs.
			string project = args[1], csv = args[2], password = args[3];
			EnterBehindTheCheck();
			// The project given with /I: opens once the window shows.
			_steps.Enqueue(() => OnMain(main =>
			{
				WaitFor(main.Text.Contains(project));
				Console.WriteLine("OPENED WITH /I: [" + main.Text + "]");
				ReportWindow(main);
				Shoot();
			}));
			// The seeker moved to a later frame; Stop, with nothing playing, goes back to the reference.
			Control seeker = null;
			PropertyInfo seekerValue = null;
			_steps.Enqueue(() => OnMain(main =>
			{
				Control seekPanel = AllControls(main).First(control => control.GetType().Name == "SeekPanel");
				seeker = Field<Control>(seekPanel, "_frameSeeker");
				seekerValue = seeker.GetType().GetProperty("Value");
				seekerValue.SetValue(seeker, 3);
				main.BeginInvoke(new Action(Field<ToolStripItem>(seekPanel, "_playerStop").PerformClick));
			}));
			_steps.Enqueue(() => OnMain(main =>
			{
				WaitFor((int)seekerValue.GetValue(seeker) != 3);
				Console.WriteLine("STOPPED AT FRAME " + seekerValue.GetValue(seeker));
			}));
			DateTime saved = DateTime.MinValue;
			_steps.Enqueue(() => OnMain(main => { saved = File.GetLastWriteTimeUtc(project); Menu(main, "_saveMenuItem"); }));
			_steps.Enqueue(() => OnMain(main =>
			{
				WaitFor(File.GetLastWriteTimeUtc(project) > saved);
				Console.WriteLine("SAVED " + Path.GetFileName(project));
				Menu(main, "_closeMenuItem");
			}));
			_steps.Enqueue(() => OnQuestion("No") || OnMain(main => WaitFor(!main.Text.Contains(project))));
			_steps.Enqueue(() => OnMain(main =>
			{
				WaitFor(!main.Text.Contains(project));
				Console.WriteLine("CLOSED [" + main.Text + "]");
				Menu(main, "_loadProjectMenuItem");
			}));
			_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(MainForm, "_loadProjectDialog"), project));
			_steps.Enqueue(() => OnMain(main =>
			{
				WaitFor(main.Text.Contains(project));
				Console.WriteLine("LOADED [" + main.Text + "]");
				Menu(main, "_exportGraphDataMenuItem");
			}));
			ExportGraphDataToCsv(csv);
			foreach (string settings in new[] { "_systemSettingsMenuItem", "_presentationSettingsMenuItem", "_computationSettingsMenuItem" })
			{
				string item = settings;
				_steps.Enqueue(() => OnMain(main => Menu(main, item)));
				_steps.Enqueue(() => OnFormNamed("SettingsDialog", dialog =>
				{
					foreach (PropertyGrid grid in AllControls(dialog).OfType<PropertyGrid>().Where(grid => grid.SelectedObject != null))
						Console.WriteLine("SETTINGS " + item + " grid=" + grid.SelectedObject.GetType().Name + " properties=" +
							System.ComponentModel.TypeDescriptor.GetProperties(grid.SelectedObject).Count + " shown=" + grid.Visible);
					Click(dialog, "_close");
				}));
			}
			_steps.Enqueue(() => OnMain(main => Menu(main, "_aboutMenuItem")));
			_steps.Enqueue(() => OnFormNamed("AboutDialog", about =>
			{
				Console.WriteLine("ABOUT [" + about.Text + "] " + Field<Label>(about, "_productName").Text + " " + Field<Label>(about, "_version").Text + " restart=" + Field<Label>(about, "_pleaseRestartLbl").Visible);
				about.Close();
			}));
			// Ctrl+Shift+R and Ctrl+Shift+T, which have no menu item.
			_steps.Enqueue(() => OnMain(main => Press(main, Keys.Control | Keys.Shift | Keys.R)));
			_steps.Enqueue(() => OnFormNamed("SystemResourcesDialog", dialog =>
			{
				var rows = AllControls(dialog).OfType<ListView>().Single().Items.Cast<ListViewItem>().ToArray();
				WaitFor(rows.Length > 0);
				foreach (ListViewItem row in rows) Console.WriteLine("RESOURCE " + row.Text + " = " + row.SubItems[1].Text);
				using (Process process = Process.GetCurrentProcess())
					Console.WriteLine("PROCESS threads=" + process.Threads.Count + " rss=" + File.ReadAllLines("/proc/self/status").First(line => line.StartsWith("VmRSS")));
				ShootAs("systemresources");
				dialog.Close();
			}));
			_steps.Enqueue(() => OnMain(main => Press(main, Keys.Control | Keys.Shift | Keys.T)));
			_steps.Enqueue(() => OnFormNamed("TestRigCommunicationsDialog", dialog =>
			{
				Console.WriteLine("RIG COMMUNICATIONS [" + dialog.Text + "] send enabled=" + Field<Button>(dialog, "_send").Enabled + " log=" + Field<TextBox>(dialog, "_log").Text.Length);
				ShootAs("rigcommunications");
				dialog.Close();
			}));
			_steps.Enqueue(() => OnMain(main => Menu(main, "_changePasswordMenuItem")));
			_steps.Enqueue(() => OnFormNamed("ChangePasswordDialog", dialog =>
			{
				var boxes = AllControls(dialog).OfType<TextBox>().ToArray();
				boxes[0].Text = boxes[1].Text = password;
				dialog.BeginInvoke(new Action(((Button)dialog.AcceptButton).PerformClick));
				Console.WriteLine("PASSWORD SET");
			}));
			// The password is applied once the dialog's ShowModal has returned (Mono may run a tick
			// while the closed dialog is still on the stack).
			_steps.Enqueue(() => OnMain(main => { WaitFor(EvraRen.Utilities.DomainTools.SettingsLocator.Instance.GetSettings<EvraRen.Domain.DataTypes.Settings.SystemSettings>().ApplicationParameters.RequestPassword); Exit(main); }));
			_steps.Enqueue(() => OnQuestion("Yes"));
		}
		else if (scenario == "login")
		{
			// login <password>: the start asks for the password before the main window.
			string password = args[1];
			EnterBehindTheCheck();
			_steps.Enqueue(() => OnFormNamed("LoginForm", login =>
			{
				Console.WriteLine("LOGIN [" + login.Text + "]");
				Shoot();
				AllControls(login).OfType<TextBox>().Single().Text = password;
				login.BeginInvoke(new Action(((Button)login.AcceptButton).PerformClick));
			}));
			_steps.Enqueue(() => OnQuestion("OK") || OnMain(main => { Console.WriteLine("MAIN [" + main.Text + "]"); Exit(main); }));
			_steps.Enqueue(() => OnQuestion("Yes") || MainForm == null);
		}
		else if (DialogScenarios.Contains(scenario))
		{
			DialogJobs(scenario, args);
		}
	}

	/// <summary>
	/// In the new project wizard: browses the image files of the folder, drops the imported camera
	/// onto the first mono unit (as a drag from the available cameras does), goes on to the
	/// timestamp page and finishes.
	/// </summary>
	private void NewProjectFromImages(string folder)
	{
		Form wizard = null;
		Control selector = null;
		_steps.Enqueue(() => OnFormNamed("NewProjectWizard", form =>
		{
			wizard = form;
			selector = Field<Control>(form, "_cameraLayoutSelector");
			Console.WriteLine("WIZARD [" + form.Text + "]");
			Click(form, Field<Control>(selector, "_importCameraPanel"), "_browseImportedData");
		}));
		_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(Field<Control>(selector, "_importCameraPanel"), "_inputImageFilesDialog"),
			string.Join(" ", Directory.GetFiles(folder).OrderBy(item => item).Select(item => "\"" + item + "\""))));
		_steps.Enqueue(() =>
		{
			var previews = Field<Control>(selector, "_flowAvailableCameras").Controls;
			if (previews.Count == 0) return false;
			Control preview = previews[0];
			var units = Field<System.Collections.IEnumerable>(selector, "_camerasUnits").Cast<Control>();
			Control mono = units.First(unit => unit.GetType().Name == "CamerasUnitMono");
			Control panel = Field<Control>(mono, "_flowPreviewPanel");
			var drop = new DragEventArgs(new DataObject(preview), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
			mono.GetType().BaseType.GetMethod("PreviewPanel_DragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(mono, new object[] { panel, drop });
			Console.WriteLine("CAMERA DROPPED " + Field<string>(preview, "<ImportedImageOrVideoFile>k__BackingField").Split('\n').Length + " images");
			Shoot();
			NextOrFinish(wizard);
			return true;
		});
		_steps.Enqueue(() =>
		{
			var control = Field<Control>(wizard, "wizardControl1");
			var page = (Control)control.GetType().GetProperty("SelectedPage").GetValue(control);
			if (page.Name != "_timestampPage") return false;
			Console.WriteLine("TIMESTAMP PAGE");
			NextOrFinish(wizard);
			return true;
		});
	}

	private static void NextOrFinish(Form wizard, string controlName = "wizardControl1")
	{
		var control = Field<Control>(wizard, controlName);
		var next = (IButtonControl)control.GetType().GetProperty("NextButton").GetValue(control);
		wizard.BeginInvoke(new Action(next.PerformClick));
	}

	private static bool OnFormNamed(string typeName, Action<Form> act)
	{
		Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(item => item.GetType().Name == typeName && item.Visible);
		if (form == null) return false;
		act(form);
		return true;
	}

	/// <summary>Types the name into the file dialog when it shows and presses its Open/Save button.</summary>
	private static bool OnFileDialog(FileDialog dialog, string name)
	{
		var box = Field<ComboBox>(dialog, "fileNameComboBox", typeof(FileDialog));
		if (box == null || !box.Visible) return false;
		box.Text = name;
		Console.WriteLine("FILE DIALOG " + name);
		var button = Field<Button>(dialog, "openSaveButton", typeof(FileDialog));
		button.BeginInvoke(new Action(button.PerformClick));
		return true;
	}

	public int StepsLeft { get { return _steps.Count; } }

	private int _idleTicks;

	public void Act()
	{
		try
		{
			bool done;
			try
			{
				done = _steps.Count > 0 && _steps.Peek()();
			}
			catch (Retry)
			{
				done = false;
			}
			if (done)
			{
				_steps.Dequeue();
				_idleTicks = 0;
			}
			else if (++_idleTicks % 100 == 0)
			{
				// Tells what is on the screen when the scenario waits for long.
				foreach (Form form in Application.OpenForms.Cast<Form>().Where(item => item.Visible))
					Console.WriteLine("WAITING: " + form.GetType().Name + " [" + form.Text + "]" +
						(form.GetType().Name == "MessageBoxForm" ? " " + Field<string>(form, "msgbox_text") : ""));
			}
		}
		catch (Exception ex)
		{
			Console.WriteLine("USER FAILED " + ex);
			_steps.Clear();
		}
	}

	/// <summary>Thrown by a step whose window is up but not yet in the state it waits for.</summary>
	private class Retry : Exception
	{
	}

	private static void WaitFor(bool condition)
	{
		if (!condition) throw new Retry();
	}

	/// <summary>
	/// At the trial dialog: hands in a permanent licence for this version, lets the dialog see it
	/// and continues; closes the camera library dialog shown at the first start.
	/// </summary>
	private void EnterBehindTheCheck(AppLicenseType type = AppLicenseType.Full, ModuleLicenseType modules = (ModuleLicenseType)(-1))
	{
		_steps.Enqueue(() => OnTrial(trial =>
		{
			Report(trial);
			var license = (LicenseInfo)Activator.CreateInstance(typeof(LicenseInfo), true);
			Set(license, "AppLicenseType", type);
			Set(license, "ModuleLicenseTypes", modules == (ModuleLicenseType)(-1)
				? (ModuleLicenseType)Enum.GetValues(typeof(ModuleLicenseType)).Cast<int>().Aggregate(0, (a, b) => a | b) : modules);
			Set(license, "LicenseDesignation", LicenseDesignation.Commercial);
			Set(license, "AppVersion", new Version(1, 0));
			Set(license, "ExpirationDate", DateTime.MaxValue);
			Set(RegistrationManager.Instance, "CurrentLicense", license);
			trial.GetType().GetMethod("UpdateUiControls", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(trial, null);
			Report(trial);
			Click(trial, "_continue");
		}));
		_steps.Enqueue(() => OnForm<CameraLibrarySelectionDialog>(dialog =>
		{
			Console.WriteLine("CAMERA LIBRARIES");
			dialog.AcceptButton.PerformClick();
		}) || MainForm != null || Application.OpenForms.Cast<Form>().Any(form => form.GetType().Name == "LoginForm"));
	}

	private static void ReportWindow(Form main)
	{
		var menu = Field<MenuStrip>(main, "_menuStrip");
		foreach (ToolStripMenuItem top in menu.Items.OfType<ToolStripMenuItem>().Where(item => item.Available))
			Console.WriteLine("MENU " + top.Text.Replace("&", "") + ": " + string.Join(", ", top.DropDownItems.OfType<ToolStripMenuItem>()
				.Where(item => item.Available).Select(item => item.Text.Replace("&", "") + (item.Enabled ? "" : " (disabled)"))));
		foreach (var group in AllControls(main).Where(control => control.GetType().Name == "CollapsibleGroupControl" && control.Visible))
			Console.WriteLine("SIDE PANEL " + group.GetType().GetProperty("Caption").GetValue(group) + (group.Enabled ? "" : " (disabled)"));
		var strip = AllControls(main).OfType<StatusStrip>().Single();
		Console.WriteLine("STATUS STRIP " + string.Join(" | ", strip.Items.Cast<ToolStripItem>().Where(item => item.Available).Select(item => item.GetType().Name + ":" + item.Text)));
		var disk = Field<object>(main, "_diskSpaceStatusViewer");
		var viewer = (Control)disk.GetType().GetProperty("DiskSpaceStatusViewerControl").GetValue(disk);
		Console.WriteLine("DISK SPACE " + viewer.Text);
	}

	/// <summary>Export > Graph data: all series, the CSV file chosen in the save dialog, Finish.</summary>
	private void ExportGraphDataToCsv(string csv)
	{
		Form wizard = null;
		_steps.Enqueue(() => OnFormNamed("ExportWizard", form =>
		{
			wizard = form;
			var control = Field<Control>(form, "WizardControl");
			var page = (Control)control.GetType().GetProperty("SelectedPage").GetValue(control);
			Console.WriteLine("EXPORT WIZARD [" + form.Text + "] page " + page.Name);
			if (page.Name == "_seriesSelectorPage")
			{
				Field<Button>(Field<Control>(form, "_selectExportedDataPanel"), "_addAllAvailable").PerformClick();
				NextOrFinish(form, "WizardControl");
			}
		}));
		_steps.Enqueue(() =>
		{
			var control = Field<Control>(wizard, "WizardControl");
			var page = (Control)control.GetType().GetProperty("SelectedPage").GetValue(control);
			if (page.Name != "_fileFormatPage") return false;
			Click(wizard, "_chooseFile");
			return true;
		});
		_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(wizard, "_saveCsvFileDialog"), csv));
		_steps.Enqueue(() =>
		{
			if (Field<TextBox>(wizard, "_exportedFilePath").Text != csv) return false;
			NextOrFinish(wizard, "WizardControl");
			return true;
		});
		_steps.Enqueue(() =>
		{
			if (!File.Exists(csv) || Application.OpenForms.Cast<Form>().Any(form => form.GetType().Name == "ExportWizard")) return false;
			System.Threading.Thread.Sleep(500);
			string[] lines = File.ReadAllLines(csv);
			Console.WriteLine("CSV " + lines.Length + " lines, first: " + lines.FirstOrDefault());
			return true;
		});
		_steps.Enqueue(() => OnQuestion("OK"));
	}

	private static IEnumerable<Control> AllControls(Control control)
	{
		foreach (Control child in control.Controls)
		{
			yield return child;
			foreach (Control grandChild in AllControls(child))
				yield return grandChild;
		}
	}

	private static void Exit(Form main)
	{
		Menu(main, "_exitMenuItem");
	}

	private static Form MainForm
	{
		get { return Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().FullName == "EvraRen.UI.Windows.MainForm" && form.Visible); }
	}

	private static bool OnMain(Action<Form> act)
	{
		Form main = MainForm;
		if (main == null) return false;
		act(main);
		return true;
	}

	private static bool OnForm<T>(Action<T> act) where T : Form
	{
		T form = Application.OpenForms.OfType<T>().FirstOrDefault(item => item.Visible);
		if (form == null) return false;
		act(form);
		return true;
	}

	private static bool OnTrial(Action<Form> act)
	{
		return OnForm<SplashScreenTrialDialog>(act);
	}

	/// <summary>
	/// Answers the message shown (the framework's message box, or the program's own with its
	/// "do not show again" box) with the button of the given text, and prints the message.
	/// </summary>
	private static bool OnQuestion(string answer)
	{
		Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(item => item.Visible &&
			(item.GetType().Name == "MessageBoxForm" || item.GetType().Name == "CustomMessageBox"));
		if (box == null) return false;
		bool own = box.GetType().Name == "CustomMessageBox";
		Console.WriteLine("MESSAGE [" + box.Text + "] " + (own ? Field<Label>(box, "_messageLabel").Text : Field<string>(box, "msgbox_text")));
		IEnumerable<Button> buttons = own ? Field<FlowLayoutPanel>(box, "_buttonPanel").Controls.OfType<Button>() : Field<Button[]>(box, "buttons").Where(item => item != null);
		Button button = buttons.First(item => item.Text.Replace("&", "") == answer);
		box.BeginInvoke(new Action(button.PerformClick));
		return true;
	}

	private static void Report(Form trial)
	{
		Console.WriteLine("TRIAL [" + trial.Text + "] continue enabled=" + Field<Button>(trial, "_continue").Enabled);
	}

	/// <summary>Clicks after the timer's tick returns: the click may open a modal dialog.</summary>
	private static void Click(Form form, string button)
	{
		Click(form, form, button);
	}

	private static void Click(Form form, object owner, string button)
	{
		var control = Field<Button>(owner, button);
		form.BeginInvoke(new Action(control.PerformClick));
	}

	/// <summary>Presses the keys in the form, as its KeyPreview passes them on from the focused control.</summary>
	private static void Press(Form form, Keys keys)
	{
		MethodInfo keyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
		form.BeginInvoke(new Action(() => keyDown.Invoke(form, new object[] { new KeyEventArgs(keys) })));
	}

	private static void Menu(Form form, string item)
	{
		var menuItem = Field<ToolStripItem>(form, item);
		form.BeginInvoke(new Action(menuItem.PerformClick));
	}

	private void Shoot()
	{
		if (string.IsNullOrEmpty(_screenshot)) return;
		Application.DoEvents();
		using (var import = Process.Start("import", "-window root \"" + _screenshot + "\""))
			import.WaitForExit();
	}

	private static void Set(object owner, string property, object value)
	{
		owner.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
	}

	private static T Field<T>(object owner, string name, Type declaring = null)
	{
		for (Type type = declaring ?? owner.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			if (field != null)
				return (T)field.GetValue(owner);
		}
		throw new MissingFieldException(owner.GetType().Name, name);
	}
}
