/*
 * Collects the parameters for a new service through three pages: pick the service type, pick a TCP
 * or COM connection, then edit the parameters in a PropertyGrid. The commit handlers of the first
 * two pages build ServiceParameters. For service types that need no connection, the first page
 * creates the parameters itself and suppresses the connection page. The last page shows
 * ServiceParameters in the grid and refuses to finish until Validate passes. EditationModeOnly
 * skips straight to that page so that parameters already set can be edited.
 */
using System.Windows.Forms;
using AeroWizard;
using EvraRen.UI.Controls;
using EvraRen.Domain.DataTypes.IO;
using EvraRen.Utilities.InputOutputHelper;

namespace EvraRen.UI.Base.Wizards
{
    public partial class ServiceWizard : Form
    {
        #region Private fields

        /// <summary>
        /// Group for radio buttons in wizard window page.
        /// </summary>
        readonly RadioButtonGroup _serviceRadioButtonGroup;

        #endregion

        #region .ctor

        /// <summary>
        /// Constructor for "normal" use - ServiceParameters has to be setted via private property.
        /// </summary>
        public ServiceWizard()
        {
            InitializeComponent();
            WindowLayoutEngine.PlaceWindowToCenter(this);
            // SelectedItem on this group returns whichever of the six service buttons is checked,
            // and all page handlers compare it by reference.
            _serviceRadioButtonGroup = new RadioButtonGroup(_analogOutputBtn, _digitalOutputBtn, _hpVideoBtn, _mercuryAPI,_doliSerial, _testRigOutput);
            RegisterUIEvents();
        }

        /// <summary>
        /// Constructor for special use where service parameters are get through parameters.
        /// </summary>
        /// <param name="serviceParams"></param>
        public ServiceWizard(ServiceParametersBase serviceParams) : this()
        {
            // Chaining to this() runs the UI setup before the parameters are stored, so
            // EditationModeOnly can then open directly on them.
            ServiceParameters = serviceParams;
        }

        #endregion

        #region Private and protected methods

        #region Methods for wizard events

        #region General methods


        /// <summary>
        /// Here is handled UI events on each wizard pages.
        /// </summary>
        private void RegisterUIEvents()
        {
            // The first page's Commit sets the connection page's Suppress flag before navigation,
            // which decides whether ApiConnectionPage_Commit runs at all.
            _chooseServicePage.Commit += ChooseServicePage_Commit;
            _serviceParametersPage.Initialize += ServiceParametersPage_Initialize;
            _serviceParametersPage.Commit += ServiceParametersPage_Commit;
            _apiConnectionPage.Commit += ApiConnectionPage_Commit;
        }

        #endregion

        #region Methods for particle wizard pages

        /// <summary>
        /// Select specific service service parameters.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChooseServicePage_Commit(object sender, WizardPageConfirmEventArgs e)
        {
            var rBtn = _serviceRadioButtonGroup.SelectedItem;

            // The analog, video, Doli serial and test rig choices create their parameters here and
            // skip the connection page. The digital output and Mercury choices leave
            // ServiceParameters to ApiConnectionPage_Commit.
            if (rBtn == _analogOutputBtn)
            {
                ServiceParameters = new AnalogOutputServiceParameters();
                _apiConnectionPage.Suppress = true;
            }
            else if (rBtn == _digitalOutputBtn)
                _apiConnectionPage.Suppress = false;
            else if (rBtn == _hpVideoBtn)
            {
                ServiceParameters = new RtssNgServiceParameters();
                _apiConnectionPage.Suppress = true;
            }
            else if (rBtn == _doliSerial)
            {
                ServiceParameters = new DoliSerialServiceParameters();
                _apiConnectionPage.Suppress = true;
            }
            else if (rBtn == _testRigOutput)
            {
                ServiceParameters = new TestRigOutputServiceParameters();
                _apiConnectionPage.Suppress = true;
            }
            else
                _apiConnectionPage.Suppress = false;

            // Titles the parameters page with the chosen button's text followed by the shared
            // serviceParameters resource.
            _serviceParametersPage.Text = rBtn.Text + " " + Properties.UIBaseResources.serviceParameters;
        }

        /// <summary>
        /// Get connection parameters (using TCP or COM sockets).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApiConnectionPage_Commit(object sender, WizardPageConfirmEventArgs e)
        {
            var rBtn = _serviceRadioButtonGroup.SelectedItem;

            DigitalConnectionParameters conPar;
            // COM is used whenever the TCP button is not checked, including when neither button is
            // checked.
            if (_tcpBtn.Checked)
                conPar = new InternetProtocolParameters();
            else
                conPar = new ComDataParameters();

            // Only these two choices reach this page; the others have already suppressed it, so
            // their parameters stay as set on the first page.
            if (rBtn == _mercuryAPI)
            {
                ServiceParameters = new ApiServiceParameters()
                {
                    ConnectionParameters = conPar
                };
            }
            else if (rBtn == _digitalOutputBtn)
            {
                ServiceParameters = new DigitalOutputServiceParameters()
                {
                    ConnectionParameters = conPar
                };
            }
        }

        /// <summary>
        /// Show specific service parameters it PropertyGrid on third wizard page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ServiceParametersPage_Initialize(object sender, WizardPageInitEventArgs e)
        {
            // Initialize fires each time the page is entered, so the grid shows the current
            // ServiceParameters, including parameters passed to the constructor.
            _servicePropertyGrid.SelectedObject = ServiceParameters;
            _servicePropertyGrid.ExpandAllGridItems();
        }

        /// <summary>
        /// Checks parameters saved in PropertyGrid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ServiceParametersPage_Commit(object sender, WizardPageConfirmEventArgs e)
        {
            // SelectedObject was set from ServiceParameters on entering the page. A failed
            // Validate sets e.Cancel, which keeps the wizard on this page so the user can correct
            // the values.
            var sosBase = (ServiceParametersBase)_servicePropertyGrid.SelectedObject;
            if (!sosBase.Validate())
            {
                MessageBox.Show(Properties.UIBaseResources.missingOrWrongServiceParams, Properties.UIBaseResources.wrongServiceParametersCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                e.Cancel = true;
            }
        }

        #endregion

        #endregion
        #endregion
        #region IWizard

        /// <summary>
        /// Gets service paremeters.
        /// </summary>
        public ServiceParametersBase ServiceParameters { get; private set; }

        /// <summary>
        /// This property is write-only and only forwards the text to the wizard control's title.
        /// </summary>
        public string Title
        {
            set { _wizard.Title = value; }
        }

        /// <summary>
        /// This mode hides the first two pages and blocks Back, leaving only the parameters page.
        /// ServiceParameters must already be set, for example through the second constructor,
        /// because no handler that creates it will run.
        /// </summary>
        public void EditationModeOnly()
        {
            _chooseServicePage.Suppress = true;
            _apiConnectionPage.Suppress = true;
            _serviceParametersPage.AllowBack = false;
            _serviceParametersPage.Text = Properties.UIBaseResources.edit + " " + Properties.UIBaseResources.serviceParameters;
        }

        /// <summary>
        /// The Mercury choice becomes unselectable, so the wizard cannot produce
        /// ApiServiceParameters.
        /// </summary>
        public void DisableApiServiceOption()
        {
            _mercuryAPI.Enabled = false;
        }

        #endregion
    }
}
