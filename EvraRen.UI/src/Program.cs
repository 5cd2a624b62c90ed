/*
 * Starts the desktop application and supplies the hooks its base class calls. Run holds a
 * machine-wide named mutex for the whole session, so a second launch only shows a message. It then
 * prepares defaults, checks the license, asks for a password if needed, selects camera libraries,
 * shows the splash screen and hands control to RunApplication. The overrides give the base class
 * the log path, the session banner, the helper executable and the status bar controls. On shutdown
 * they save I/O service state and id counters to settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.IO;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Base.Services.IO;
using EvraRen.Presenter.Services;
using EvraRen.Presenter.Windows.Views;
using EvraRen.UI.Base;
using EvraRen.UI.Base.Properties;
using EvraRen.UI.Windows;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.UI
{
	/// <summary>
	///     Localized attribute string for UI element descriptions (property grids)
	/// </summary>
	class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		/// <summary>
		/// The description text is whatever the UI resource manager returns for the given key.
		/// </summary>
		public LocalizedDescriptionAttribute(string key)
			: base(Properties.UiStrings.ResourceManager.GetString(key))
		{
		}
	}

	/// <summary>
	/// The entry point for the EvraRen product.
	/// </summary>
	public class Program : ProgramBase, IMercuryProgram
	{
		/// <summary>
		/// The global unique identified for this application. Used by the program
		/// to determine whether is already running.
		/// </summary>
		static readonly string _appGuid = "0f863d08-8b57-4778-ad8e-4b584b4d9bd9";

		/// <summary>
		/// Set by Run and read once the main form is shown; null means no project is opened at
		/// startup.
		/// </summary>
		private string _startProjectFile;

		/// <summary>
		/// The actual program entry point, which startes the program.
		/// </summary>
		public void Run(string startProjectFile = null)
		{
			_startProjectFile = startProjectFile;

			// Make sure only one instance of the UI is running at a given moment
			using (Mutex mutex = new Mutex(false, "Global\\" + _appGuid))
			{
				// A timeout of 0 makes WaitOne return at once; false means another process owns
				// the mutex. The "Global\\" prefix makes the name shared across sessions. The
				// mutex stays owned until the using block ends, so RunApplication must stay inside
				// it.
				if (!mutex.WaitOne(0, false))
				{
					MessageBox.Show(string.Format(UIBaseResources.instanceAlreadyRunning, RegistrationManager.Instance.CurrentMapper.ProductName));
					return;
				}

				PrepareDefaults();

				// A failed license check or registration ends Run before any window opens.
				if (!CheckLicenseOrRegister())
				{
					return;
				}

				// Here all permissions have been acquired.

				SystemSettings systemSettings = SettingsLocator.Instance.GetSettings<SystemSettings>();
				// If the stored hash matches an empty password, the password request is turned off
				// and saved, so the login form is skipped from then on.
				if (systemSettings.ApplicationParameters.RequestPassword)
				{
					// Test Empty Password
					if (PasswordHash.ValidatePassword(string.Empty, systemSettings.ApplicationParameters.HashedPassword))
					{
						// reset
						systemSettings.ApplicationParameters.RequestPassword = false;
						SettingsLocator.Instance.CommitChangesInSettings<SystemSettings>();
					}
					else
					{
						using (LoginForm loginForm = new LoginForm())
						{
							loginForm.ShowDialog();
							// Closing the login dialog without a valid password ends Run.
							if (!loginForm.PasswordValid)
							{
								return;
							}
						}
					}
				}

				// These steps must run after the license and password checks and before
				// RunApplication.
				SelectCameraLibraries();

				ShowSplashScreen();

				RunApplication<IApplicationMainWindowView>(Assembly.GetAssembly(GetType()), true, new EvraRenUiProjectManager.Factory());
			}
		}

		protected override string GetSessionStartString()
		{
			Version v = Assembly.GetExecutingAssembly().GetName().Version;
			string productName = RegistrationManager.Instance.CurrentMapper.ProductName;
			return String.Format(Environment.NewLine + "===============================================================================" + Environment.NewLine + "Started {0} {1}, Version {2}.{3}.{4}, SVN Revision {5}" + Environment.NewLine + "===============================================================================", productName, "x64", v.Major, v.Minor, v.Build, v.Revision);
		}

		protected override string GetLogFilePath()
		{
			AppFilePaths filePath = new AppFilePaths(RegistrationManager.Instance.CurrentMapper);
			return filePath.LogFile;
		}

		protected override string GetTesters32bExe()
		{
			string currentFolder = Path.GetDirectoryName(Application.ExecutablePath);
			AppFilePaths filePath = new AppFilePaths(RegistrationManager.Instance.CurrentMapper);
			// The helper executable is looked up next to the running executable.
			return Path.Combine(currentFolder, filePath.Testers32bProcessExeName);
		}

		protected override ToolStripProgressBar GetProgressBarControl()
		{
			// _mainForm is null until RunApplication creates it; the cast assumes the main form is
			// a MainForm.
			if (_mainForm == null)
				throw new InvalidOperationException("RunApplication() must be called first.");

			return ((MainForm)_mainForm).ProgressBar;
		}

		protected override ToolStripStatusLabel GetStatusLabelControl()
		{
			if (_mainForm == null)
				throw new InvalidOperationException("RunApplication() must be called first.");

			return ((MainForm)_mainForm).StatusLabel;
		}

		protected override void OnMainFormShown(object sender, EventArgs e)
		{
			base.OnMainFormShown(sender, e);
			// The project is opened only after the form is visible, so its windows have a parent
			// to attach to.
			if (_startProjectFile != null)
			{
				_appServices.ProjectManager.LoadExistingProject(_startProjectFile, false);
			}
		}

		protected override void SaveSystemSettings()
		{
			// This must run before Save so that the I/O parameters are included. The cast assumes
			// the manager implements IIOServiceStorage.
			SaveIOServiceParameters(((IIOServiceStorage)_appServices.IOServiceManager).Services);

			SystemSettings systemSettings = Settings.Default.SystemParameters;
			Dictionary<SystemUniqueIdType, int> uniqueIdCounters = UniqueIdService.Instance.SystemIdProvider.GetUniqueIdTypeCounter();
			systemSettings.HiddenSystemInfo.UniqueIdCounters = new SerializableDictionary(uniqueIdCounters);

			Settings.Default.Save();
		}

		private void SaveIOServiceParameters(IReadOnlyList<IService> services)
		{
			IOServiceParameters ioServices = new IOServiceParameters();

			foreach (IService service in services)
			{
				// Records whether each service was running at close, so the next start can tell
				// which services ran before.
				service.ServiceParameters.RanBeforeAppClosing = service.IsRunning;
				ioServices.ServiceParametersList.Add(service.ServiceParameters);
			}

			Settings.Default.IOServiceParameters = ioServices;
		}
	}
}
