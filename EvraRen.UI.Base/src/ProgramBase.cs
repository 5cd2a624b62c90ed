using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Services;
using EvraRen.Presenter.Base.Services.IO;
using EvraRen.UI.Base.Dialogs;
using EvraRen.UI.Base.Services;
using EvraRen.UI.Controls;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using log4net;
using log4net.Config;

namespace EvraRen.UI.Base {
    /// <summary>
    /// Provides basic functionality for Main method implementation of EvraRen application.
    /// </summary>
    public abstract class ProgramBase : SingleInstanceClass<ProgramBase> {
        /// <summary>
        /// An instance of logger.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Application-level services.
        /// </summary>
        protected ApplicationUiServices _appServices;

        /// <summary>
        /// Form used as application window.
        /// </summary>
        protected Form _mainForm;

        #region Ctors and Configuration

        /// <summary>
        /// Constructor, that prepares needed services to basic operation.
        /// </summary>
        protected ProgramBase() {
            // Global error handling
            Application.ThreadException += ApplicationThreadException;
            // Both handlers are installed before any other startup work, so failures during
            // registration and log setup are reported too.
            AppDomain.CurrentDomain.UnhandledException += UnhandledDomainException;

            RegistrationManager.CreateInstance();
            var paths = new AppFilePaths(RegistrationManager.Instance.CurrentMapper);
            paths.PrepareFolders();
            // The LogPath property must be set before XmlConfigurator.Configure, because the
            // log4net configuration reads it when it is applied.
            GlobalContext.Properties["LogPath"] = GetLogFilePath();
            XmlConfigurator.Configure();
        }

        /// <summary>
        /// Prepared default states for application, its paths and settings.
        /// </summary>
        protected void PrepareDefaults() {
            // This entry is written to the log file configured in the constructor, which must
            // therefore have already run.
            _log.Info(GetSessionStartString());
            
            // Initialize registration and MRT functionalities
            RegistrationManager.Instance.LoadApplicableLicense();
            
            // Enable borderless form naturally when possible
            Application.EnableVisualStyles();
            // SetCompatibleTextRenderingDefault must be called before the first window is created,
            // or Windows Forms throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.AddMessageFilter(new FormMessagesRedirector());

            // Upgrade to the new settigs, if required
            SystemSettings sysSettings;
            try {
                // A null SystemParameters means no values exist for this version, so the settings
                // of the previous version are migrated once and then saved.
                if (Properties.Settings.Default.SystemParameters == null) {
                    Properties.Settings.Default.Upgrade();
                    Properties.Settings.Default.Save();
                }
            } catch (System.Configuration.ConfigurationErrorsException ex) {
                // The filename of the unreadable configuration file is carried by the inner
                // exception on .NET, by the exception itself on Mono.
                string configPath = ((ex.InnerException as System.Configuration.ConfigurationErrorsException) ?? ex).Filename;
                var result = MessageBox.Show(Properties.UIBaseResources.corruptSettingsMessage,
                                             Properties.UIBaseResources.corruptSettingsHeader,
                                             MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                if (result == DialogResult.Yes) {
                    // The corrupt file is deleted only with the user's consent. In every case the
                    // current process is killed, because it cannot go on with unreadable settings.
                    File.Delete(configPath);
                    Application.Restart();
                }
                Process.GetCurrentProcess().Kill();
            }

            // Each settings group falls back to a fresh instance when it is missing, so later code
            // can assume none of them is null.
            sysSettings = Properties.Settings.Default.SystemParameters ?? new SystemSettings();
            
            Properties.Settings.Default.SystemParameters = sysSettings;
            Properties.Settings.Default.DefaultPresentationParameters = Properties.Settings.Default.DefaultPresentationParameters ?? new PresentationSettings();
            Properties.Settings.Default.DefaultComputationParameters = Properties.Settings.Default.DefaultComputationParameters ?? new ComputationSettings();
            
            SettingsLocator.Instance.RegisterSettings(sysSettings);
            // This restores the ID counters from the saved settings so that newly issued unique
            // IDs continue from the persisted values.
            UniqueIdService.Instance.SystemIdProvider.SetUniqueIdTypeCounter(sysSettings.HiddenSystemInfo.UniqueIdCounters);

            //Set our language
            CultureInfo.DefaultThreadCurrentUICulture = sysSettings.ApplicationParameters.CultureInfo;
        }

        /// <summary>
        /// Check if the license is expired and ask users to enter a new license key or go to AOS.
        /// </summary>
        protected bool CheckLicenseOrRegister() {
            var mgr = RegistrationManager.Instance;
            var license = mgr.CurrentLicense;
            // A DateTime.MaxValue expiration marks a permanent license. A missing license or one
            // with any other expiration shows the registration dialog.
            if (license == null || license.ExpirationDate != DateTime.MaxValue) {
                // Ask user for license key
                using (var splashRegDlg = new SplashScreenTrialDialog(mgr)) {
                    if (splashRegDlg.ShowDialog() != DialogResult.OK) {
                        return false;
                    }
                }
            }

            // Install periodic license check for trial or time limited licenses
            if (license != null && license.ExpirationDate != DateTime.MaxValue) {
                // Expiry is polled every 30 seconds, which is 30000 ms.
                var licenseCheckTimer = new System.Windows.Forms.Timer() { Interval = 30000 };
                licenseCheckTimer.Tick += (s, e) => {
                                              if (license.RemainingDays == 0) { /* trial expired */
                                                  // The timer stops while the dialog is open so that
                                                  // further ticks cannot stack up more dialogs. It
                                                  // restarts only after a successful registration.
                                                  licenseCheckTimer.Stop();
                                                  using (var splashRegDlg = new SplashScreenTrialDialog(mgr)) {
                                                      if (splashRegDlg.ShowDialog() != DialogResult.OK) {
                                                          // If the user declines to register after expiry, the
                                                          // process ends immediately, without cleanup or
                                                          // saving settings.
                                                          Environment.FailFast("License expired!");
                                                      }
                                                  }
                                                  licenseCheckTimer.Start();
                                              }
                                          };
                licenseCheckTimer.Start();
            }

            // License Key cannot be unplugged while MS running
            RegistrationManager.Instance.LicenseKeyRemoved += (s, e) => _mainForm.InvokeIfRequired(() =>
                          DealWithUnhandledException("Error", "License Key Problem", 
                                                     new InvalidOperationException("License key cannot be disconnected while the application is running!")));
            return true;
        }

        /// <summary>
        /// If Camera Library selection dialog is not switched off, it is shown.
        /// </summary>
        protected void SelectCameraLibraries() {
            SystemSettings sysSettings = Properties.Settings.Default.SystemParameters;
            if (!sysSettings.DebuggingParameters.DoNotShowCameraLibrarySelectionDialog) {
                // Ask user to select camera library modules
                using (var cameraLibSelector = new CameraLibrarySelectionDialog(RegistrationManager.Instance, sysSettings)) {
                    cameraLibSelector.ShowDialog();
                }
                // The dialog is shown only once. The flag is persisted right away, so later starts
                // skip it.
                sysSettings.DebuggingParameters.DoNotShowCameraLibrarySelectionDialog = true;
                SettingsLocator.Instance.CommitChangesInSettings<SystemSettings>();
            }
        }

        /// <summary>
        /// Shows a splash screen to user until loading of application is completed.
        /// </summary>
        protected void ShowSplashScreen() {
            _splashScreen = new SplashScreen();
            // The splash screen runs its own modal loop on a worker thread, which is why it is
            // always closed through Invoke.
            var task = new Task(() => _splashScreen.ShowDialog());
            task.Start();
        }

        #endregion

        /// <summary>
        /// Overriden to provide session start string for reporter. 
        /// </summary>
        protected abstract string GetSessionStartString();

        /// <summary>
        /// Overriden to provide base log file path for reporter. 
        /// </summary>
        protected abstract string GetLogFilePath();

        /// <summary>
        /// Overriden to provide path and name of 32-bit testers EXE file.
        /// </summary>
        protected abstract string GetTesters32bExe();

        /// <summary>
        /// Overriden to return status label for MessageReporter.
        /// </summary>
        protected abstract ToolStripStatusLabel GetStatusLabelControl();

        /// <summary>
        /// Overriden to return progress bar to be updated by MessageReporter.
        /// </summary>
        protected abstract ToolStripProgressBar GetProgressBarControl();

        /// <summary>
        /// Main routine for module. Called from application specific Main method in program.cs.
        /// </summary>
        /// <typeparam name="T">A root Window to be shown.</typeparam>
        /// <param name="uiAssembly">An assembly containing forms for application.</param>
        /// <param name="useIOServices">Flags that IO services should be supported.</param>
        /// <param name="uipmFactory"></param>
        protected void RunApplication<T>(Assembly uiAssembly, bool useIOServices, IUiProjectManagerFactory uipmFactory)
                                        where T : class, IWindowView {
            MessageReporter messageReporter = null;
            try {
                // Interconnect services
                var sharedRoot = new SingleObjectContainer<ApplicationUiServices>();
                messageReporter = new MessageReporter(GetSessionStartString(), GetLogFilePath());
                var viewFact = new WindowManager(uiAssembly, sharedRoot);
                // When useIOServices is false, a null is passed and the services are created
                // without IO settings.
                IOServiceParameters ioSettings = useIOServices ? Properties.Settings.Default.IOServiceParameters : null;
                _appServices = new ApplicationUiServices(viewFact, messageReporter, GetTesters32bExe(), ioSettings, uipmFactory);
                // The window manager was given the container before the services existed.
                // Registering here completes that two-way link before any window is created.
                sharedRoot.Register(_appServices);

                // Create and run the selected user interface
                WindowId id = WindowId.CreateDefaultByType<IWindowView>();
                _mainForm = (Form)(object)viewFact.CreateWindow<T>(id);
                // Reporting targets are set only once the main form exists, because the status
                // label and progress bar belong to it.
                messageReporter.SetReportingObjects(_mainForm, GetStatusLabelControl(), GetProgressBarControl());
                _mainForm.Shown += OnMainFormShown;
                Application.Run(_mainForm);

                // This runs only after the message loop has ended normally. If it throws, the
                // cleanup still happens but the final log line is skipped.
                InstanceChecker.Instance.CheckAndThrowOnError();
            }
            finally {
                if (_mainForm != null) {
                    _mainForm.Dispose();
                    _mainForm = null;
                }

                // Settings are saved after the form is disposed but before the services are torn
                // down. This also happens when startup throws.
                SaveSystemSettings();

                // Perform cleanup, in case of exception
                if (_appServices != null) {
                    _appServices.Dispose();
                    _appServices = null;
                }
                if (messageReporter != null) {
                    messageReporter.Dispose();
                }

                // The registration manager is disposed last, after everything that may still query
                // the license.
                RegistrationManager.DisposeInstance();
            }

            // This line is reached only if nothing threw, so it marks a clean shutdown.
            _log.Info("Program finished without errors.");
        }

        private SplashScreen _splashScreen;
        /// <summary>
        /// Overrideable method, called after main form is shown to user - by default it shows warnings about unplugged devices. 
        /// </summary>
        /// <param name="sender"> Form emmitting event. </param>
        /// <param name="e"> Event params. </param>
        protected virtual void OnMainFormShown(object sender, EventArgs e) {
            // user interface is up switch from splash screen back to Window
            if (_splashScreen != null)
                _splashScreen.Invoke(new Action(_splashScreen.Close));
            var window = ((IWindowView)sender);
            window.Activate(); // Make sure the window is on top
            _appServices.ReportInitializationErrorsIfAny(); // Report status to user
            using (Graphics g = ((Form)sender).CreateGraphics()) {
                // A DPI above the standard 96 on either axis triggers a layout warning.
                if (g.DpiX > 96.0f || g.DpiY > 96.0f)
                    _appServices.MessageReporter.ReportWarning(Properties.UIBaseResources.dpiIncompatibleWarning);
            }
        }

        /// <summary>
        /// Save system settings when program is stopped.
        /// </summary>
        protected abstract void SaveSystemSettings();

        /// <summary>
        /// Deal with unhandled exception that can possibly terminate the UI
        /// </summary>
        /// <param name="errorHeader"></param>
        /// <param name="errorMessage"></param>
        /// <param name="ex"></param>
        void DealWithUnhandledException(string errorHeader, string errorMessage, Exception ex) {
            // The splash screen is closed first so that the error dialog is not hidden behind it.
            if (_splashScreen != null && _splashScreen.Visible)
                _splashScreen.Invoke(new Action(_splashScreen.Close));
            var msg = MessageReporter.IdentifyNotoriousExceptions(ex, Properties.UIBaseResources.genericCritialError)
                    + Environment.NewLine + Environment.NewLine + Properties.UIBaseResources.applicationShutdown;
            
            // Create error report
            try {
                _log.Fatal(errorMessage, ex);
                // Ofered to send it via corporate email address
                CustomErrorReportingBox.Show(errorHeader, msg, GetLogFilePath(), GetSessionStartString(), true);
            }
            catch {
                MessageBox.Show(msg, errorHeader, MessageBoxButtons.OK, MessageBoxIcon.Error);
                string allErrors = String.Concat(msg, Environment.NewLine, Environment.NewLine, ex);
                using (var evtLog = new EventLog("Application")) {
                    evtLog.Source = "Application";
                    evtLog.WriteEntry(allErrors, EventLogEntryType.Error);
                }
            }
            finally {
                // The process is always killed, whichever reporting path succeeded, so the
                // application never continues after an unhandled exception.
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Deal with unhandled exception from the application thrad.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ApplicationThreadException(object sender, ThreadExceptionEventArgs e) {
            DealWithUnhandledException(Properties.UIBaseResources.fatalThreadErrorHeader, 
                        "Unhandled exception on application thread.", e.Exception);
        }

        /// <summary>
        /// Deal with unhandled exception from the domain thread.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void UnhandledDomainException(object sender, UnhandledExceptionEventArgs e) {
            DealWithUnhandledException(Properties.UIBaseResources.applicationUIErrorHeader,
                           "Unhandled exception on domain thread.", (Exception)e.ExceptionObject);
        }
    }
}
