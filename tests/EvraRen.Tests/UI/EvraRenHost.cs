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
		Assembly launcher = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EvraRen.exe"));
		launcher.EntryPoint.Invoke(null, new object[] { args });
		timer.Stop();
		Console.WriteLine("RUN RETURNED open windows=" + Application.OpenForms.Count + " steps left=" + user.StepsLeft);
		Console.Out.Flush();
	}
}

/// <summary>Answers the windows one step at a time; a step waits until its window is up.</summary>
partial class User
{
	private readonly Queue<Func<bool>> _steps = new Queue<Func<bool>>();
	private readonly string _screenshot = Environment.GetEnvironmentVariable("EVRAREN_SCREENSHOT");

	/// <summary>The scenarios of the tools (ToolsUser.cs, when compiled with this file).</summary>
	partial void PlayTool(string[] args);

	public User(string[] args)
	{
		PlayTool(args);
		string scenario = args[0];
		if (scenario == "close")
		{
			_steps.Enqueue(() => OnTrial(trial => { Report(trial); trial.Close(); }));
		}
		else if (scenario == "window")
		{
			EnterBehindTheCheck();
			_steps.Enqueue(() => OnMain(main =>
			{
				Console.WriteLine("MAIN [" + main.Text + "] visible=" + main.Visible);
				Shoot();
				Menu(main, "_exitMenuItem");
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
				if (!main.Text.Contains(Path.GetFileNameWithoutExtension(project))) throw new InvalidOperationException("no project");
				Console.WriteLine("MAIN [" + main.Text + "]");
				Shoot();
				Menu(main, "_exitMenuItem");
			}));
			_steps.Enqueue(() => OnQuestion("Yes"));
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

	private static void NextOrFinish(Form wizard)
	{
		var control = Field<Control>(wizard, "wizardControl1");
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
			if (_steps.Count > 0 && _steps.Peek()())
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

	/// <summary>
	/// At the trial dialog: hands in a permanent licence for this version, lets the dialog see it
	/// and continues; closes the camera library dialog shown at the first start.
	/// </summary>
	private void EnterBehindTheCheck()
	{
		_steps.Enqueue(() => OnTrial(trial =>
		{
			Report(trial);
			var license = (LicenseInfo)Activator.CreateInstance(typeof(LicenseInfo), true);
			Set(license, "AppLicenseType", AppLicenseType.Full);
			Set(license, "ModuleLicenseTypes", (ModuleLicenseType)Enum.GetValues(typeof(ModuleLicenseType)).Cast<int>().Aggregate(0, (a, b) => a | b));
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
		}) || MainForm != null);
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
