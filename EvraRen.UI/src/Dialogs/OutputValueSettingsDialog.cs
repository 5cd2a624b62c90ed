/*
 * Lets the user pick a service from a list and shows that service's output values in a property
 * grid. The grid edits whatever object the storage returns for the selected service's Id. The
 * dialog itself stores nothing back.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.IO;
using EvraRen.LicenseManager;

namespace EvraRen.UI.Dialogs
{
    public partial class OutputValueSettingsDialog : Form
    {
        private readonly IOServiceOutputValuesStorage _serviceOutputValueStorage;

        public OutputValueSettingsDialog(IOServiceOutputValuesStorage valueStorage, IReadOnlyList<IService> services)
        {
            _serviceOutputValueStorage = valueStorage;
            InitializeComponent();
            Icon = RegistrationManager.Instance.CurrentMapper.MainWindowIcon;

            // Binding a non-empty list leaves an item selected. The grid is filled explicitly here
            // because the change handler is attached only afterwards.
            _serviceListBox.DataSource = services;
            if (_serviceListBox.SelectedItem != null)
            {
                SetSelectedObject(_serviceListBox.SelectedItem as IService);
            }

            RegisterUIEvents();
        }

        private void RegisterUIEvents()
        {
            _serviceListBox.SelectedIndexChanged += ServiceListBox_SelectedIndexChanged;
        }

        private void ServiceListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var service = _serviceListBox.SelectedItem as IService;
            SetSelectedObject(service);
        }

        private void SetSelectedObject(IService service)
        {
            // A null service, as with an empty list, leaves the grid showing whatever it held
            // before.
            if (service != null)
            {
                _propertyGrid.SelectedObject = _serviceOutputValueStorage.GetOutputValues(service.Id);
            }
        }
    }
}
