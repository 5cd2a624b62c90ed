using System.Drawing;
using System.Windows.Forms;
using EvraRen.LicenseManager;
using EvraRen.UI.Controls;

namespace EvraRen.UI.Base.Dialogs
{
	/// <summary>
	/// During the app start a splash screen can be shown.
	/// </summary>
	public partial class SplashScreen : Form
	{
		public SplashScreen()
		{
			InitializeComponent();

			// Design-time check!
			if (FormExtensions.IsInDesignMode())
				return;

			// This runs only outside the designer. The icon and image come from the current
			// license mapper.
			ILicenseMapper mapper = RegistrationManager.Instance.CurrentMapper;
			Icon = mapper.MainWindowIcon;
			_pictureBox.Image = mapper.SplashScreen;
		}
	}
}
