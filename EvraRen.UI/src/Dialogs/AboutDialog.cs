using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.LicenseManager;
using EvraRen.Presenter.Services;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.UI.Dialogs
{
    /// <summary>
    /// Represents the "About" screen
    /// </summary>
    internal partial class AboutDialog : Form
    {
        /// <summary>
        /// Set once in the constructor, true only when the mapper has a non-blank product version
        /// page; when false, update controls stay hidden and version-check results are ignored.
        /// </summary>
        private readonly bool _updatesEnabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="AboutDialog"/> class.
        /// </summary>
        public AboutDialog(RegistrationManager registrationManager)
        {
            InitializeComponent();

            // drawing product logo
            Icon = registrationManager.CurrentMapper.MainWindowIcon;
            _productName.Text = registrationManager.CurrentMapper.ProductName + " x64";
            _pictureBox.Image = registrationManager.CurrentMapper.LargeLogo;

            _vendorLabel.Text = registrationManager.CurrentMapper.ProductVendor;
            _oemLabel.Visible = registrationManager.CurrentMapper.IsOemSoftware;

            // drawing copyright info
            var filePath = Assembly.GetEntryAssembly().Location;
            if (!string.IsNullOrEmpty(filePath))
            {
                var legalCopyright = FileVersionInfo.GetVersionInfo(filePath).LegalCopyright;
                _copyrightLabel.Text = legalCopyright.Replace("(c)", "©");
            }

            _updatesEnabled = !string.IsNullOrWhiteSpace(registrationManager.CurrentMapper.ProductVersionPage);

            if (!_updatesEnabled)
            {
                // UpdateNewVersionInfoInUI returns early while updates are disabled, so these
                // controls never become visible again.
                _updateBtn.Visible = _updateAvailableLbl.Visible = false;
            }

            var version = Assembly.GetExecutingAssembly().GetName().Version;

            var versionChecker = OnlineVersionChecker.Instance;
            versionChecker.VersionCheckFinished += VersionChecker_VersionCheckFinished;
            // Removing the handler on close stops the shared checker from keeping a reference to
            // this dialog and calling into it after it closes.
            FormClosing += delegate { versionChecker.VersionCheckFinished -= VersionChecker_VersionCheckFinished; };

            // A zero build number is dropped: 3.2.0.1234 shows "Version 3.2", while 3.2.5.1234
            // shows "Version 3.2.5"; the revision goes to its own label.
            _version.Text = version.Build > 0
                ? string.Format("Version {0}.{1}.{2}", version.Major, version.Minor, version.Build)
                : string.Format("Version {0}.{1}", version.Major, version.Minor);
            _revision.Text = string.Format("SVN Revision {0}", version.Revision);

            // update DIC API revision label
            _dicRevision.Text = string.Format("DIC Revision {0}", DigitalImageCorrelation.DigitalImageCorrelation.GetVersion().Revision);

            _homePage.Text = registrationManager.CurrentMapper.ProductHomePage;
            _homePage.LinkClicked += (s, e) => Process.Start(registrationManager.CurrentMapper.ProductHomePage);
            _updateBtn.Click += (s, e) => Process.Start(registrationManager.CurrentMapper.ProductDownloadsPage);

            _applyChangesBtn.Click += (s, e) =>
            {
                var appLicense = (AppLicenseType)_licenseType.SelectedItem;
                var modLicense = ModuleLicenseType.None;
                foreach (var mod in _modulesLicenses.CheckedIndices)
                {
                    // Checked item index i becomes flag bit 1 << i, which relies on
                    // UpdateLicenseTypes adding module items in enum order with None skipped;
                    // checked indices 0 and 2 give the value 5.
                    modLicense |= (ModuleLicenseType)(1 << (int)mod);
                }
                registrationManager.ChangeLicenseTypesAndSave(appLicense, modLicense);
                // The dialog's license fields are not refreshed here; only the restart notice is
                // shown.
                _pleaseRestartLbl.Visible = true;
            };

            UpdateLicenseInfoInUI(registrationManager.CurrentLicense);
            UpdateNewVersionInfoInUI(version);
        }

        private void VersionChecker_VersionCheckFinished(object sender, VersionCheckEventArgs e)
        {
            if (!_updatesEnabled)
                return;

            var version = Assembly.GetExecutingAssembly().GetName().Version;
            // The event may arrive on a worker thread, and controls may only be touched on the
            // thread that created them, so Invoke marshals the update there and waits for it.
            if (InvokeRequired)
            {
                Invoke(new Action(() => UpdateNewVersionInfoInUI(version)));
            }
            else
            {
                UpdateNewVersionInfoInUI(version);
            }
        }

        private void UpdateNewVersionInfoInUI(Version currentVersion)
        {
            if (!_updatesEnabled)
                return;

            var hiddenInfo = SettingsLocator.Instance.GetSettings<SystemSettings>().HiddenSystemInfo;
            var versionNewer = hiddenInfo.NewestMajorVersion > currentVersion.Major ||
                (hiddenInfo.NewestMajorVersion == currentVersion.Major && hiddenInfo.NewestMinorVersion > currentVersion.Minor) ||
                (hiddenInfo.NewestMajorVersion == currentVersion.Major && hiddenInfo.NewestMinorVersion == currentVersion.Minor &&
                (hiddenInfo.NewestBuild > currentVersion.Build ||
                (hiddenInfo.NewestBuild == currentVersion.Build && hiddenInfo.NewestRevision > currentVersion.Revision)));
            _updateBtn.Visible = _updateAvailableLbl.Visible = versionNewer;
        }

        private void UpdateLicenseInfoInUI(LicenseInfo licenseInfo)
        {
            var hasCustomerInfo = licenseInfo.CustomerInfo != null;
            _companyLbl.Visible = _company.Visible = hasCustomerInfo;

            _company.Text = hasCustomerInfo ? licenseInfo.CustomerInfo.CompanyName : string.Empty;
            _serialNumber.Text = licenseInfo.SerialNumber.ToString();
            _projectId.Text = licenseInfo.ProjectId != null ? licenseInfo.ProjectId.ToString() : null;
            // Editing license types is offered only for TestingOnly licenses, matching the enabled
            // state set in UpdateLicenseTypes.
            _applyChangesBtn.Visible = licenseInfo.LicenseDesignation == LicenseDesignation.TestingOnly;
            UpdateLicenseTypes(licenseInfo.AppLicenseType, licenseInfo.ModuleLicenseTypes, licenseInfo.LicenseDesignation, licenseInfo.BoundHWType);
        }

        private void UpdateLicenseTypes(AppLicenseType licenseType, ModuleLicenseType modules,
            LicenseDesignation designation, LicenseBoundHardwareType boundHardware)
        {
            // app license types
            _licenseType.Items.Clear();
            // None is left out, so a license type of None finds no matching item and the combo
            // shows no selection.
            foreach (AppLicenseType logicLicType in Enum.GetValues(typeof(AppLicenseType)))
            {
                if (logicLicType != AppLicenseType.None)
                {
                    _licenseType.Items.Add(logicLicType);
                }
            }
            _licenseType.SelectedItem = licenseType;
            _licenseType.Enabled = designation == LicenseDesignation.TestingOnly;

            // module license types
            _modulesLicenses.Items.Clear();
            // Items hold description text rather than enum values, so only their positions tie
            // them back to flag bits when changes are applied.
            foreach (ModuleLicenseType phyLicType in Enum.GetValues(typeof(ModuleLicenseType)))
            {
                if (phyLicType != ModuleLicenseType.None)
                {
                    var i = _modulesLicenses.Items.Add(phyLicType.GetDescription());
                    _modulesLicenses.SetItemChecked(i, modules.HasFlag(phyLicType));
                }
            }
            // SelectionMode.None keeps the user from toggling the check boxes; One lets
            // TestingOnly licenses change them.
            _modulesLicenses.SelectionMode = designation == LicenseDesignation.TestingOnly
                ? SelectionMode.One
                : SelectionMode.None;

            // license designation
            _licenseDesignation.Items.Clear();
            // Unlike the lists above, every designation value is added, with no value skipped.
            foreach (var desType in Enum.GetValues(typeof(LicenseDesignation)))
            {
                _licenseDesignation.Items.Add(desType);
            }
            _licenseDesignation.SelectedItem = designation;

            // Hardware binding
            _boundHardware.Items.Clear();
            foreach (var item in Enum.GetValues(typeof(LicenseBoundHardwareType)))
            {
                _boundHardware.Items.Add(item);
            }
            _boundHardware.SelectedItem = boundHardware;
        }
    }
}
