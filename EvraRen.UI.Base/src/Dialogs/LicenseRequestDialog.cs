/*
 * Collects customer details and a license designation, validates them, and turns them into a
 * LicenseRequest that is either put on the clipboard while a mailto link opens, or saved to a
 * file. The constructor fills the controls from the registration manager's current mapper and
 * license, then wires the handlers. Each edit re-runs validation quietly so error icons update as
 * the user types. Both buttons validate again with a message box, then build the request from the
 * current control values. The selected designation decides whether the project ID field is shown,
 * validated and included.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using EvraRen.Domain.DataTypes;
using EvraRen.LicenseManager;
using EvraRen.UI.Base.Properties;
using EvraRen.Utilities;

namespace EvraRen.UI.Base.Dialogs
{
	public partial class LicenseRequestDialog : Form
	{
		/// <summary>
		/// One logger for this type, used only to record failed mail launches and failed saves.
		/// </summary>
		private static readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		// data Members -------------------------------------------------------

		private readonly RegistrationManager _registrationManager;

		// ctor ---------------------------------------------------------------

		public LicenseRequestDialog(RegistrationManager registrationManager)
		{
			// Must run first, because every following line uses controls that it creates.
			InitializeComponent();
			Icon = registrationManager.CurrentMapper.MainWindowIcon;

			_registrationManager = registrationManager;

			// Default name and filter come from the mapper's paths; for example, extension "req"
			// and name "request" give the filter "License Request File |*.req" and the file name
			// "request.req".
			var paths = new AppFilePaths(registrationManager.CurrentMapper);
			_saveFileDialog.DefaultExt = paths.LicenseRequestFileExtension;
			_saveFileDialog.Filter = "License Request File |*." + paths.LicenseRequestFileExtension;
			_saveFileDialog.FileName = paths.LicenseRequestFileName + "." + paths.LicenseRequestFileExtension;
			// Fields are filled before any TextChanged handler is attached, so prefilled values
			// raise no validation errors when the dialog opens.
			PopulatesDesignationTypes();
			PupulateCustomerInfo();

			_contactEmail.Text = registrationManager.CurrentMapper.LicenseRequestMailAddress;
			_contactEmail.ContextMenu = new ContextMenu(); //prevents copy from this textbox

			_requestByMail.Click += SendRequestByMail_Click;
			_requestToFile.Click += SaveRequestToFile;
			_licenseDesignation.SelectedIndexChanged += LicenseDesignation_SelectedIndexChanged;
			// _notes is not wired because it is never validated.
			_customerName.TextChanged += (s, e) => ValidateForm(false);
			_companyName.TextChanged += (s, e) => ValidateForm(false);
			_phoneCode.TextChanged += (s, e) => ValidateForm(false);
			_phoneNumber.TextChanged += (s, e) => ValidateForm(false);
			_mail.TextChanged += (s, e) => ValidateForm(false);
			_projectId.TextChanged += (s, e) => ValidateForm(false);
			_agreeCheckBox.CheckedChanged += (s, e) => ValidateForm(false);
		}

		// functions ----------------------------------------------------------

		#region Constructor Helpers

		private void PupulateCustomerInfo()
		{
			// Without a license or its customer info, the controls keep their designer defaults.
			LicenseInfo license = _registrationManager.CurrentLicense;
			if (license != null && license.CustomerInfo != null)
			{
				CustomerInfo customerInfo = license.CustomerInfo;
				_customerName.Text = customerInfo.CustomerName;
				_companyName.Text = customerInfo.CompanyName;
				_phoneCode.Text = customerInfo.PhoneCode;
				_phoneNumber.Text = customerInfo.PhoneNumber;
				_mail.Text = customerInfo.Email;
				// A null project ID leaves the box empty.
				_projectId.Text = (license.ProjectId.HasValue ? license.ProjectId.ToString() : null);
				_notes.Text = customerInfo.Notes;
			}
		}

		private void PopulatesDesignationTypes()
		{
			_licenseDesignation.DataSource = Enum.GetValues(typeof(LicenseDesignation));
			if (_registrationManager.CurrentLicense != null)
				_licenseDesignation.SelectedItem = _registrationManager.CurrentLicense.LicenseDesignation;

			//where the selected designation is set, the Event of _licenseDesignation.SelectedIndexChanged is called
			//and LicenseDesignation_SelectedIndexChanged set trial label to visible/invisible
			//but in the program is designed to show trial label only if data collecting (eval version) is requested
			//so overwrite it here again:
			var licenseDesignation = (LicenseDesignation) _licenseDesignation.SelectedItem;
			_trialLabel.Visible = (licenseDesignation == LicenseDesignation.Trial);

			// Only the two "for_project" designations show the project ID; Trial and the rest hide
			// it.
			bool projectIdRequested = (licenseDesignation == LicenseDesignation.Eval_for_project || licenseDesignation == LicenseDesignation.Complete_for_project);
			_projectIdLbl.Visible = _projectId.Visible = projectIdRequested;
		}

		#endregion

		private void SetError(Control control, string msg)
		{
			_errorProvider.SetError(control, msg);
		}

		private bool ValidateForm(bool showMessageBoxOnError)
		{
			CustomerInfo customerInfo = GetCustomerInfo();
			// An empty string clears that control's error icon, and a resource message sets it.
			SetError(_customerName, (customerInfo.IsCustomerNameValid()) ? "" : UIBaseResources.fillRequiredField);
			SetError(_companyName, (customerInfo.IsCompanyNameValid()) ? "" : UIBaseResources.fillRequiredField);
			SetError(_phoneNumber, (customerInfo.IsPhoneNumberValid()) ? "" : UIBaseResources.fillRequiredField);
			SetError(_mail, (customerInfo.IsEmailValid()) ? "" : UIBaseResources.fillEmailAddr);
			SetError(_agreeCheckBox, (_agreeCheckBox.Checked) ? "" : UIBaseResources.agreeWithDataCollecting);

			uint projectId;
			// Parsed even when hidden, but it only counts when visible: "42" passes, while "",
			// "-5" and "12a" fail a uint parse.
			bool success_projectId = uint.TryParse(_projectId.Text, out projectId);
			if (_projectId.Visible)
				SetError(_projectId, (success_projectId) ? "" : UIBaseResources.fillProjectId);

			// All three must hold: the customer info is valid, a visible project ID parses, and
			// the agreement box is checked.
			bool formValidated = (customerInfo.IsValid()) && (!_projectId.Visible || success_projectId) && (_agreeCheckBox.Checked);

			if (!formValidated && showMessageBoxOnError)
				MessageBox.Show(UIBaseResources.licenseRequestNotCompletelyFilled);

			return formValidated;
		}

		/// <summary>
		/// Built fresh from the text boxes on each call; Notes is carried but never checked, and
		/// the project ID is not part of it.
		/// </summary>
		private CustomerInfo GetCustomerInfo()
		{
			return new CustomerInfo
			{
				CustomerName = _customerName.Text,
				CompanyName = _companyName.Text,
				PhoneCode = _phoneCode.Text,
				PhoneNumber = _phoneNumber.Text,
				Email = _mail.Text,
				Notes = _notes.Text
			};
		}

		private LicenseRequest GetLicenseRequest()
		{
			var customerInfo = GetCustomerInfo();
			var designation = (LicenseDesignation) _licenseDesignation.SelectedItem;
			var hardInfo = new ComputerHardwareInfo();
			// Version of the assembly holding this dialog's code, sent with the request and used
			// in the mail subject.
			Version version = Assembly.GetExecutingAssembly().GetName().Version;

			// Only reached after validation, so a visible ID has already parsed as a uint; a
			// hidden field yields null.
			uint? projId = (_projectId.Visible)
				? _projectId.Text.ConvertTo<uint>()
				: (uint?) null;

			return new LicenseRequest(designation, customerInfo, hardInfo, version, projId);
		}

		/// <summary>
		/// Keeps the trial label and project ID visibility in step with the user's choice.
		/// </summary>
		private void LicenseDesignation_SelectedIndexChanged(object sender, EventArgs e)
		{
			var licenseDesignation = (LicenseDesignation) _licenseDesignation.SelectedItem;
			_trialLabel.Visible = (licenseDesignation == LicenseDesignation.Trial);

			bool projectIdRequested = (licenseDesignation == LicenseDesignation.Eval_for_project || licenseDesignation == LicenseDesignation.Complete_for_project);
			_projectIdLbl.Visible = _projectId.Visible = projectIdRequested;
		}

		private void SendRequestByMail_Click(object sender, EventArgs e)
		{
			if (!ValidateForm(true))
				return;

			LicenseRequest request = GetLicenseRequest();

			// A mailto link carries no attachment, so the serialized request goes on the clipboard
			// before the mail client opens.
			CopyToClipboard(request);
			StartMailTo(request);
		}

		private void CopyToClipboard(LicenseRequest request)
		{
			Clipboard.SetText(ObjectSerializer<LicenseRequest>.Serialize(request));
		}

		private void StartMailTo(LicenseRequest reqest)
		{
			string version = reqest.AppVersion.Major + "." + reqest.AppVersion.Minor;
			string customer = Uri.EscapeDataString(reqest.CustomerInfo.CompanyName ?? "");
			try
			{
				// Opens the system's mailto handler; any failure is shown and logged instead of
				// leaving this method.
				System.Diagnostics.Process.Start("mailto:" + _registrationManager.CurrentMapper.LicenseRequestMailAddress
					+ "?Subject=License Request " + version + " [" + customer + "]"
					+ "&Body=" + UIBaseResources.sendRequestByMailBody);
			}
			catch (Exception exc)
			{
				MessageBox.Show(UIBaseResources.sendRequestByMailFailed + " " + exc.Message);
				_log.Error("Send request file by e-mail failed!", exc);
			}
		}

		private void SaveRequestToFile(object sender, EventArgs e)
		{
			if (!ValidateForm(true))
				return;

			LicenseRequest request = GetLicenseRequest();

			// The request is built before the dialog opens; if the user cancels, it is discarded.
			if (_saveFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				SaveRequestLicenseFile(request, _saveFileDialog.FileName);
			}
		}

		private void SaveRequestLicenseFile(LicenseRequest request, string fileName)
		{
			try
			{
				// Serialization errors are shown to the user and logged, and the dialog stays
				// open.
				ObjectSerializer<LicenseRequest>.Serialize(fileName, request, false);
			}
			catch (Exception e)
			{
				MessageBox.Show(UIBaseResources.savingError + " " + e.Message);
				_log.Error("Save request license file failed!", e);
			}
		}

	}
}
