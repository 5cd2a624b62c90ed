/*
 * Modal wrapper around TensoampSettingsPanel. The constructor loads the given channel
 * configurations into the panel, and GetChannelConfigurations reads back the panel's current
 * values.
 */
using System.Windows.Forms;
using EvraRen.Domain.Testers;

namespace EvraRen.UI.Dialogs
{
    public partial class TensoampSettingsDialog : Form
    {
        public TensoampSettingsDialog(TensoampChannelConfigs channelConfigs)
        {
            InitializeComponent();
            _tensoampSettingsPanel.SetChannelConfigurations(channelConfigs);
        }

        public TensoampChannelConfigs GetChannelConfigurations()
        {
            return _tensoampSettingsPanel.GetChannelConfigurations();
        }
    }
}
