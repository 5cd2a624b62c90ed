// The program start of the ProgramBase tests, compiled by them into UIBaseHost.exe and run in a
// process of its own (ProgramBase ends the process on a corrupt settings file, and sets
// process-wide handlers, filters and settings). HostProgram.Run calls ProgramBase as 011's
// Program.Run does; a WinForms timer plays the user: it answers each dialog of the scenario
// given as the first argument and prints what it sees. Scenario "close"
// closes the licence dialog and then saves the settings, as the program does when it ends.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.LicenseManager;
using EvraRen.UI.Base;
using EvraRen.UI.Base.Dialogs;

public class HostProgram : ProgramBase
{
	public bool Run()
	{
		PrepareDefaults();
		Console.WriteLine("PREPARED");
		return CheckLicenseOrRegister();
	}

	protected override string GetSessionStartString() { return "UIBase host session"; }
	protected override string GetLogFilePath() { return new AppFilePaths(RegistrationManager.Instance.CurrentMapper).LogFile; }
	protected override string GetTesters32bExe() { return string.Empty; }
	protected override ToolStripStatusLabel GetStatusLabelControl() { throw new InvalidOperationException("No main form."); }
	protected override ToolStripProgressBar GetProgressBarControl() { throw new InvalidOperationException("No main form."); }
	protected override void SaveSystemSettings() { EvraRen.UI.Base.Properties.Settings.Default.Save(); }

	[STAThread]
	public static void Main(string[] args)
	{
		var user = new User(args);
		var timer = new Timer { Interval = 100 };
		timer.Tick += (s, e) => user.Act();
		timer.Start();
		var program = new HostProgram();
		bool licensed = program.Run();
		timer.Stop();
		if (args[0] == "close")
		{
			// As the program does when it ends: the user settings file is written.
			program.SaveSystemSettings();
			Console.WriteLine("SETTINGS SAVED");
		}
		Console.WriteLine("RUN RETURNED licensed=" + licensed + " licence=" + (RegistrationManager.Instance.CurrentLicense != null));
		Console.Out.Flush();
	}
}

/// <summary>Answers the dialogs one step at a time; a step waits until its dialog is up.</summary>
class User
{
	private readonly Queue<Func<bool>> _steps = new Queue<Func<bool>>();
	private readonly string _screenshot;

	public User(string[] args)
	{
		string scenario = args[0];
		_screenshot = Environment.GetEnvironmentVariable("UIBASE_SCREENSHOT");
		if (scenario == "close")
		{
			_steps.Enqueue(() => OnTrial(trial => { Report(trial); trial.Close(); }));
		}
		else if (scenario == "settings")
		{
			_steps.Enqueue(() => OnMessage(box => Answer(box, "No")));
		}
		else if (scenario == "licence")
		{
			string requestFile = args[1], notALicence = args[2];
			Form trial = null, request = null;
			_steps.Enqueue(() => OnTrial(t => { trial = t; Report(t); Shoot(); Click(t, "_licenseRequestBtn"); }));
			_steps.Enqueue(() => OnForm<LicenseRequestDialog>(r =>
			{
				request = r;
				Fill(r, "", "ACME", "555 0100", "not-an-address");
				Field<CheckBox>(r, "_agreeCheckBox").Checked = true;
				Click(r, "_requestToFile");
			}));
			_steps.Enqueue(() => OnMessage(box => { ReportErrors(request); Answer(box, "OK"); }));
			_steps.Enqueue(() =>
			{
				Fill(request, "Jane Doe", "ACME", "555 0100", "jane@lab.example");
				ReportErrors(request);
				Click(request, "_requestToFile");
				return true;
			});
			_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(request, "_saveFileDialog"), requestFile));
			_steps.Enqueue(() =>
			{
				if (!File.Exists(requestFile)) return false;
				Console.WriteLine("SAVED " + requestFile);
				request.Close();
				return true;
			});
			_steps.Enqueue(() =>
			{
				if (Application.OpenForms.OfType<LicenseRequestDialog>().Any()) return false;
				Click(trial, "_insertLicenseFile");
				return true;
			});
			_steps.Enqueue(() => OnFileDialog(Field<FileDialog>(trial, "_openFileDialog"), notALicence));
			_steps.Enqueue(() => OnMessage(box => Answer(box, "OK")));
			_steps.Enqueue(() => { Report(trial); Console.WriteLine("CLOSING TRIAL"); trial.Close(); return true; });
		}
	}

	public void Act()
	{
		if (_steps.Count > 0 && _steps.Peek()())
			_steps.Dequeue();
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

	private static bool OnMessage(Action<Form> act)
	{
		Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(item => item.GetType().Name == "MessageBoxForm" && item.Visible);
		if (box == null) return false;
		Console.WriteLine("MESSAGE [" + box.Text + "] " + Field<string>(box, "msgbox_text"));
		act(box);
		return true;
	}

	private static bool OnFileDialog(FileDialog dialog, string path)
	{
		var name = Field<ComboBox>(dialog, "fileNameComboBox", typeof(FileDialog));
		if (name == null || !name.Visible) return false;
		name.Text = path;
		Field<Button>(dialog, "openSaveButton", typeof(FileDialog)).PerformClick();
		return true;
	}

	private static void Answer(Form box, string button)
	{
		Field<Button[]>(box, "buttons").First(item => item != null && item.Text.Replace("&", "") == button).PerformClick();
	}

	private static void Report(Form trial)
	{
		Console.WriteLine("TRIAL [" + trial.Text + "] continue enabled=" + Field<Button>(trial, "_continue").Enabled);
	}

	private static void Fill(Form request, string name, string company, string phone, string mail)
	{
		Field<TextBox>(request, "_customerName").Text = name;
		Field<TextBox>(request, "_companyName").Text = company;
		Field<TextBox>(request, "_phoneNumber").Text = phone;
		Field<TextBox>(request, "_mail").Text = mail;
	}

	private static void ReportErrors(Form request)
	{
		var errors = Field<ErrorProvider>(request, "_errorProvider");
		Console.WriteLine("ERRORS name=[" + errors.GetError(Field<Control>(request, "_customerName")) + "] mail=[" +
			errors.GetError(Field<Control>(request, "_mail")) + "]");
	}

	/// <summary>Clicks after the timer's tick returns: the click may open a modal dialog.</summary>
	private static void Click(Form form, string button)
	{
		var control = Field<Button>(form, button);
		form.BeginInvoke(new Action(control.PerformClick));
	}

	private void Shoot()
	{
		if (string.IsNullOrEmpty(_screenshot)) return;
		Application.DoEvents();
		using (var import = Process.Start("import", "-window root \"" + _screenshot + "\""))
			import.WaitForExit();
	}

	private static T Field<T>(object owner, string name, Type declaring = null)
	{
		FieldInfo field = (declaring ?? owner.GetType()).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		return (T)field.GetValue(owner);
	}
}
