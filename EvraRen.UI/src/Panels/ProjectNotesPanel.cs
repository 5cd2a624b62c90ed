/*
 * Holds the project notes in a rich text box that grows with its content. Each edit marks the
 * notes dirty, and the full RTF goes to the presenter only when the box loses focus with a change
 * pending. Notes arrive either as RTF or as plain text, but they are always written back as RTF.
 */
using System;
using System.Windows.Forms;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels;
using EvraRen.Presenter.Panels.Views;
using EvraRen.UI.Controls;

namespace EvraRen.UI.Panels
{
    public partial class ProjectNotesPanel : UserControl, IProjectNotesView
    {
        #region Class Data Members

        /// <summary>
        /// Guards _notesChanged, which the TextChanged and LostFocus handlers share.
        /// </summary>
        private readonly object _changeLock = new object();
        private bool _notesChanged;

        #endregion


        public ProjectNotesPanel()
        {
            InitializeComponent();

            if (this.IsInDesignMode())
                return;

            RegisterUiEvents();
        }


        #region Panel Implementation

        #region Presenters

        private Lazy<ProjectNotesPresenter> Presenter;

        #endregion

        public void SetProjectNotes(string notes, bool rtfFormatted)
        {
            Link.RunBlocking(() =>
            {
                if (rtfFormatted) _notesTxt.Rtf = notes;
                else _notesTxt.Text = notes;
            });
        }

        #endregion


        #region Initialization

        #region RegisterUiEvents() Method

        private void RegisterUiEvents()
        {
            _notesTxt.ContentsResized += (s, e) =>
            {
                // Height follows the content: the new content height plus top and bottom margins
                // plus 5 pixels. For 100-pixel content and 3-pixel margins the panel becomes 111
                // pixels tall. Scroll bars are off, so this resizing is what keeps the whole text
                // visible.
                Height = e.NewRectangle.Height + Margin.Top + Margin.Bottom + 5;
            };
            _notesTxt.TextChanged += (s, e) => Link.RunEventHandler(() =>
            {
                lock (_changeLock)
                    _notesChanged = true;
            });
            _notesTxt.LostFocus += (s, e) => Link.RunEventHandler(() =>
            {
                lock (_changeLock)
                {
                    // Losing focus without an edit saves nothing.
                    if (!_notesChanged)
                        return;

                    Presenter.Value.UpdateProjectNotesFile(_notesTxt.Rtf);
                    // Cleared only after the presenter call returns, so an update that throws
                    // leaves the notes marked dirty.
                    _notesChanged = false;
                }
            });
        }

        #endregion

        #endregion


        #region IPanelView implementation

        public WindowId Id { get; set; }

        public IUserInterfaceLink Link { get; set; }

        public bool VetoWindowClose { get; set; }

        #endregion


        #region IViewBase implementation

        public void Reinitialize(IPresenterFactory factory)
        {
            #region Presenters

            Presenter = factory.CreatePresenter<ProjectNotesPresenter>();

            #endregion
        }

        public void ReleaseResources()
        {
        }

        #endregion


        #region IView implementation

        bool IView.Enabled { get { return Enabled; } set { Enabled = value; } }

        #endregion
    }
}
