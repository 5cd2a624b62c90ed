/*
 * Hosts a camera unit, with its add icon hidden, next to a check box that mirrors the unit's
 * IsEssential flag.
 */
using System;
using System.Windows.Forms;

namespace EvraRen.UI.Wizards.Controls
{
    public partial class CheckableCamerasUnit : UserControl
    {
        private readonly CamerasUnit _camerasUnit;

        public CheckableCamerasUnit(CamerasUnit camerasUnit)
        {
            InitializeComponent();
            _camerasUnit = camerasUnit;
            
            _camerasUnit.IsAddCameraIconVisible = false;
            _flowPanel.Controls.Add(camerasUnit);

            _isBlocking.Checked = camerasUnit.IsEssential;
            // Subscribed after seeding Checked, so the initial value is not written back to the
            // unit.
            _isBlocking.CheckedChanged += IsBlocking_CheckedChanged;
        }

        private void IsBlocking_CheckedChanged(object sender, EventArgs e)
        {
            _camerasUnit.IsEssential = _isBlocking.Checked;
        }
    }
}
