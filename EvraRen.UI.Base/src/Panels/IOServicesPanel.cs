/*
 * A WinForms user control that lists IO services, each with a coloured status circle, and offers
 * add, edit, delete, start/stop and output-calibration actions that it hands to a lazily created
 * presenter. The presenter pushes the service list in through UpdateUIServiceList, which rebinds
 * the list box through a fresh BindingSource. A timer set to one second in the designer
 * invalidates the list on every tick, so the owner-drawn items recompute their colours and make
 * busy services blink. Reinitialize must run before any handler touches Presenter.Value, and Link
 * must be set before the two update methods are called, because they marshal through
 * Link.RunBlocking.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.IO;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Base.Panels;
using EvraRen.Presenter.Base.Panels.Views;
using EvraRen.Presenter.Base.Services.IO;
using EvraRen.UI.Base.Properties;
using EvraRen.UI.Base.Services;
using EvraRen.UI.Base.Wizards;
using EvraRen.UI.Controls;
using EvraRen.Utilities;

namespace EvraRen.UI.Base.Panels
{
    public partial class IOServicesPanel : UserControl, IOServicesPanelView
    {
        /// <summary>
        /// Margin around the status circle on each side; with 2, a 16-pixel item gets a 12-pixel
        /// circle (16 - 2*2).
        /// </summary>
        private const int CirclePadding = 2;
        private readonly Bitmap StartIcon = UIBaseResources.playIcon.ToBitmap();
        private readonly Bitmap StopIcon = UIBaseResources.stopIcon.ToBitmap();

        /// <summary>
        /// Null until Reinitialize assigns it; the presenter itself is created on the first access
        /// to Value from a handler.
        /// </summary>
        private Lazy<IOServicesPanelPresenter> Presenter;

        private BindingSource _bindingSource;
        /// <summary>
        /// One flag per list index, recording whether that item was last drawn in the bright
        /// "sending" colour; GetCircleBrush indexes it by item index, so its length must equal the
        /// bound list's count.
        /// </summary>
        private bool[] _lastColorIsSending;
        /// <summary>
        /// Gates editing through the edit button and double click, and also decides whether left
        /// clicks reach the context-menu logic in ServiceListBox_MouseDown.
        /// </summary>
        private bool _editationEnabled = true;
        /// <summary>
        /// Remembers the item under the mouse so that the tooltip text is rebuilt only when the
        /// pointer moves onto a different service.
        /// </summary>
        private IService _lastHoveredService;

        public IOServicesPanel()
        {
            InitializeComponent();
            // Inside the designer, the event wiring and timer are skipped, so no drawing logic or
            // presenter access runs there.
            if (FormExtensions.IsInDesignMode())
                return;
            RegisterUIEvents();
            _timer.Start();
        }

        [DefaultValue(true)]
        public bool ButtonsVisible
        {
            // Reports true only when all four buttons are visible; the setter shows or hides all
            // four together.
            get { return _startStopService.Visible && _addService.Visible && _editService.Visible && _deleteService.Visible; }
            set { _startStopService.Visible = _addService.Visible = _editService.Visible = _deleteService.Visible = value; }
        }

        [DefaultValue(true)]
        public bool TitleVisible
        {
            get { return _title.Visible; }
            set { _title.Visible = value; }
        }

        [DefaultValue(true)]
        public bool EditationEnabled
        {
            get { return _editationEnabled; }
            set { _editationEnabled = value; }
        }

        private void RegisterUIEvents()
        {
            _addService.Click += AddService;
            _editService.Click += EditSelectedService;
            _deleteService.Click += DeleteSelectedService;

            _serviceListBox.DrawItem += ListBox_DrawItem;
            _serviceListBox.SelectedIndexChanged += ServiceListBox_SelectedIndexChanged;
            _serviceListBox.MouseDown += ServiceListBox_MouseDown;
            _serviceListBox.MouseMove += ServiceListBox_MouseMove;
            _serviceListBox.MouseDoubleClick += ServiceListBox_MouseDoubleClick;

            _startStopService.Click += StartStopService_Click;

            _outputCalibrationToolStripMenuItem.Click += OutputCalibrationToolStripMenuItem_Click;

            // Each tick only forces a repaint; the colours themselves are worked out again in
            // ListBox_DrawItem.
            _timer.Tick += (s, e) => InvalidateUIServiceList();
        }

        #region Interface

        public WindowId Id { get; set; }
        public IUserInterfaceLink Link { get; set; }
        public bool VetoWindowClose { get; set; }

        #endregion


        #region Implementation of IOServicesPanelView

        public void Reinitialize(IPresenterFactory factory)
        {
            Presenter = factory.CreatePresenter<IOServicesPanelPresenter>();
        }

        /// <summary>
        /// Disposes the current binding source and clears the field, so a second call does nothing.
        /// </summary>
        public void ReleaseResources()
        {
            if (_bindingSource != null)
            {
                _bindingSource.Dispose();
                _bindingSource = null;
            }
        }

        public void UpdateUIServiceList(IReadOnlyList<IService> services)
        {
            Link.RunBlocking(() =>
            {
                // Reallocated before rebinding, so that it matches the new item count the next
                // time the list is drawn, and every item starts as "not sending".
                _lastColorIsSending = new bool[services.Count];
                ReleaseResources();
                _bindingSource = new BindingSource { DataSource = services };
                _serviceListBox.DataSource = _bindingSource;

                // The list box is sized to fit every item plus fixed slack and room for a
                // horizontal scrollbar, e.g. 5 items of height 13 give 65 + 15 + scrollbar height.
                _serviceListBox.Height = _serviceListBox.Items.Count * _serviceListBox.ItemHeight + 15 +
                                         SystemInformation.HorizontalScrollBarHeight;

                UpdateHorizontalExtent();
                UpdateStartStopButton();
            });
        }

        public void InvalidateUIServiceList()
        {
            _serviceListBox.Invalidate();
        }

        public void UpdateStartStopButton()
        {
            Link.RunBlocking(() =>
            {
                // SelectedItem is null when nothing is selected or the list is empty, and the
                // button is then disabled.
                var service = _serviceListBox.SelectedItem as IService;
                if (service != null)
                {
                    _startStopService.Text = service.IsRunning ? UIBaseResources.stop : UIBaseResources.start;
                    _startStopService.Image = service.IsRunning ? StopIcon : StartIcon;
                    _startStopService.Enabled = true;
                }
                else
                {
                    _startStopService.Enabled = false;
                }
            });
        }
        #endregion

        #region Event handlers

        private void AddService(object sender, EventArgs e)
        {
            using (var wizard = new ServiceWizard())
            {
                wizard.Title = UIBaseResources.addIOService;
                // The API service option is greyed out in the wizard once the presenter reports
                // such a service already exists.
                if (Presenter.Value.IsApiServiceAlreadyPresent)
                {
                    wizard.DisableApiServiceOption();
                }
                
                if (wizard.ShowDialog() == DialogResult.OK)
                {
                    // On duplicate parameters the user is warned and the wizard reopens in
                    // edit-only mode; cancelling there abandons the add entirely.
                    if (!Presenter.Value.CheckServiceParametersUniqueness(wizard.ServiceParameters))
                    {
                        ShowWrongParametersMessage(wizard.ServiceParameters);
                        if (!EditService(wizard))
                            return;
                    }
                    Presenter.Value.AddAndStartNewService(wizard.ServiceParameters);
                    Presenter.Value.UpdateServiceList();
                }
            }
        }

        private void EditSelectedService(object sender, EventArgs e)
        {
            if (!EditationEnabled)
                return;

            var service = _serviceListBox.SelectedItem as IService;
            if (service == null)
                return;
            // The wizard is given the service's own parameter object, so a copy is taken first and
            // passed back to ChangeServiceParameters if editing is cancelled.
            var oldParameters = service.ServiceParameters.Clone() as ServiceParametersBase;

            using (var wizard = new ServiceWizard(service.ServiceParameters))
            {
                wizard.Title = UIBaseResources.editIOService;
                if (!EditService(wizard))
                {
                    service.ChangeServiceParameters(oldParameters);
                    return;
                    
                }
            }

            // Reached only after an accepted, unique edit; the restart lets the service run with
            // the new parameters.
            Presenter.Value.RestartService(service);
            Presenter.Value.UpdateServiceList();
        }

        private void DeleteSelectedService(object sender, EventArgs e)
        {
            var service = _serviceListBox.SelectedItem as IService;
            // The confirmation dialog appears only when a service is selected, because && stops at
            // the null check.
            if (service != null && MessageBox.Show(UIBaseResources.deleteServiceQuestion, UIBaseResources.deleteService, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Presenter.Value.DeleteService(service);
            }
        }

        private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // DrawItem can be raised with an index outside the list, for example -1 when the list
            // is empty, so such calls draw nothing.
            if (e.Index < 0 || e.Index >= _serviceListBox.Items.Count)
                return;

            var gfx = e.Graphics;

            var circleSize = GetCircleSize(e.Bounds.Height);
            bool selected = e.State.HasFlag(DrawItemState.Selected);

            e.DrawBackground();
            e.DrawFocusRectangle();

            // Antialiasing is switched on only for the circle and the previous mode is restored
            // before the text is drawn.
            var smoothingMode = gfx.SmoothingMode;
            gfx.SmoothingMode = SmoothingMode.AntiAlias;
            Brush brush = GetCircleBrush(e.Index);
            gfx.FillEllipse(brush,
                            new Rectangle(e.Bounds.X + CirclePadding, e.Bounds.Y + CirclePadding, circleSize, circleSize));
            gfx.SmoothingMode = smoothingMode;

            Brush textBrush = selected ? Brushes.White : Brushes.Black;
            var textRect = new Rectangle(e.Bounds.X + circleSize + CirclePadding, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
            gfx.DrawString(_serviceListBox.Items[e.Index].ToString(), e.Font, textBrush, textRect);
        }

        private void ServiceListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateStartStopButton();
        }

        void ServiceListBox_MouseDown(object sender, MouseEventArgs e)
        {
            // With editing enabled only right clicks go on; with editing disabled any button
            // selects the item and may open the menu.
            if (EditationEnabled && e.Button != MouseButtons.Right)
                return;

            int index = _serviceListBox.IndexFromPoint(e.Location);
            if (index != ListBox.NoMatches)
            {
                _serviceListBox.SelectedIndex = index;
                var service = _serviceListBox.SelectedItem as IService;
                // The menu opens only for services the presenter accepts for calibration, and
                // OutputCalibrationToolStripMenuItem_Click relies on that for its cast.
                if (service != null && Presenter.Value.CanCalibrateOutput(service))
                {
                    _listItemContextMenu.Show(System.Windows.Forms.Cursor.Position);
                }
            }
        }

        private void ServiceListBox_MouseMove(object sender, MouseEventArgs e)
        {
            // The tooltip is hit-tested from the current cursor position, converted to list-box
            // client coordinates.
            var pos = System.Windows.Forms.Cursor.Position;
            pos = _serviceListBox.PointToClient(pos);
            var index = _serviceListBox.IndexFromPoint(pos);
            if (index >= 0 && index < _serviceListBox.Items.Count)
            {
                var service = (IService)_serviceListBox.Items[index];
                if (!ReferenceEquals(_lastHoveredService, service))
                {
                    var toolTipText = service.ServiceState.GetDescription();
                    // Stalled services get their error message appended to the state description.
                    if (service.ServiceState == ServiceState.Stalled)
                    {
                        toolTipText += ": " + service.ErrorMessage;
                    }
                    _toolTip.SetToolTip(_serviceListBox, toolTipText);
                    _lastHoveredService = service;
                }
            }
            else
            {
                // Off any item the tooltip is cleared and the hover memory reset, so re-entering
                // the same item sets its text again.
                _toolTip.SetToolTip(_serviceListBox, "");
                _lastHoveredService = null;
            }
        }

        private void ServiceListBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            int index = _serviceListBox.IndexFromPoint(e.Location);
            // Double clicks on empty space below the items are ignored; the edit itself acts on
            // SelectedItem.
            if (index >= 0 && index < _serviceListBox.Items.Count)
                EditSelectedService(sender, e);
        }

        private void StartStopService_Click(object sender, EventArgs e)
        {
            var service = _serviceListBox.SelectedItem as IService;
            if (service != null)
            {
                if (service.IsRunning)
                {
                    Presenter.Value.StopService(service);
                }
                else
                {
                    Presenter.Value.StartService(service);
                }
            }
        }

        private void OutputCalibrationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Direct cast, relying on the menu having been shown only for a service that passed
            // CanCalibrateOutput.
            var service = (ICalibratableAnalogService) _serviceListBox.SelectedItem;
            if (!service.IsRunning)
            {
                MessageReporter.ShowWarnMessage(UIBaseResources.serviceMustRunWhenCalibrating, UIBaseResources.warningStr);
                return;
            }
            using (var wizard = new DigiGaugeCalibrationWizard(service))
            {
                wizard.ShowDialog();
            }
            
        }
        #endregion

        /// <summary>
        /// Switches the wizard to edit-only mode and reopens it until the parameters pass the
        /// uniqueness check (true) or the dialog ends without OK (false); every failed check shows
        /// the warning before the next attempt.
        /// </summary>
        private bool EditService(ServiceWizard wizard)
        {
            bool ok = false;
            wizard.EditationModeOnly();
            while (!ok)
            {
                if (wizard.ShowDialog() == DialogResult.OK)
                {
                    ok = Presenter.Value.CheckServiceParametersUniqueness(wizard.ServiceParameters);
                    if (!ok)
                        ShowWrongParametersMessage(wizard.ServiceParameters);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        private static void ShowWrongParametersMessage(ServiceParametersBase serviceParameters)
        {
            MessageBox.Show((serviceParameters.UniqueIdentifier + " " + UIBaseResources.wrongServiceParametersWarning),
                            UIBaseResources.wrongServiceParametersCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
        }

        private int GetCircleSize(int listboxItemHeight)
        {
            // For example, an item height of 16 gives a circle of 16 - 4 = 12.
            return listboxItemHeight - 2 * CirclePadding;
        }

        /// <summary>
        /// Maps the service state to a colour; for Started it alternates between LawnGreen and
        /// Green while data keeps arriving.
        /// </summary>
        private Brush GetCircleBrush(int serviceIndex)
        {
            var service = (IService)_serviceListBox.Items[serviceIndex];
            switch (service.ServiceState)
            {
                case ServiceState.Started:
                    // The counter is read and reset on every draw of a started service, even when
                    // the flag already blocks LawnGreen. With per-tick counts 3, 4, 0 the colours
                    // are LawnGreen, Green, Green, so steady traffic blinks once every two ticks.
                    if (service.GetAndResetDataCounter() > 0 && !_lastColorIsSending[serviceIndex])
                    {
                        _lastColorIsSending[serviceIndex] = true;
                        return Brushes.LawnGreen;
                    }
                    _lastColorIsSending[serviceIndex] = false;
                    return Brushes.Green;
                case ServiceState.Stopped:
                    return Brushes.LightGray;
                case ServiceState.Stalled:
                    return Brushes.Red;
                default:
                    // Any other state throws from inside the paint handler.
                    throw new ArgumentException("ServiceState is not implemented");
            }
        }

        /// <summary>
        /// Sets the scrollable width to the widest item that does not fit in the list box, or 0
        /// when all items fit.
        /// </summary>
        private void UpdateHorizontalExtent()
        {
            _serviceListBox.HorizontalExtent = 0;
            Font font = _serviceListBox.Font;
            foreach (object item in _serviceListBox.Items)
            {
                if (item is IService)
                {
                    var widthAndHeight = TextRenderer.MeasureText(((IService)item).ToString(), font);
                    // Text width plus a circle sized from the text height plus five paddings; text
                    // 200x13 gives 200 + 9 + 10 = 219, which on a 150-pixel list becomes the
                    // extent.
                    var width = (int)(widthAndHeight.Width + 0.5) + GetCircleSize((int)(widthAndHeight.Height + 0.5)) + CirclePadding * 5;
                    if (_serviceListBox.Width < width && _serviceListBox.HorizontalExtent < width)
                        _serviceListBox.HorizontalExtent = width;
                }
            }
        }
    }
}
