/*
 * Loads and saves the open project's notes as RTF text. On project open the notes file is read if
 * it exists, otherwise a fill-in template is used, and the view is told which of the two it got. A
 * read failure is logged, reported as a warning, and leaves the view unchanged. Saving writes the
 * whole text back inside a blocking reporting call, and the panel is disabled while a test or
 * recomputation starts or resumes and enabled when it pauses or stops.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Panels.Views;
using EvraRen.Presenter.Properties;


namespace EvraRen.Presenter.Panels
{
    public class ProjectNotesPresenter : MasterViewProjectLifetimeAwarePresenter<IProjectNotesView>
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        protected ProjectNotesPresenter(ApplicationUiServices appServices, IProjectNotesView view) : base(appServices, view)
        {
        }

        protected override void OnProjectOpened()
        {
            // The template is the default and is replaced only when the file exists and reads
            // without error.
            var fileContent = GetNotesTemplate();
            var fileLoaded = false;
            var isSuccess = true;

            try
            {
                if (File.Exists(ProjectStorageOrNull.FilePaths.NotesRtfFilePath))
                {
                    fileContent = File.ReadAllText(ProjectStorageOrNull.FilePaths.NotesRtfFilePath);
                    fileLoaded = true;
                }
            }
            catch (Exception reason)
            {
                _log.Error(PresenterStrings.notesLoadFailedInfo, reason);
                MessageReporter.ReportWarning(PresenterStrings.notesLoadFailedInfo);
                isSuccess = false;
            }

            // On a read failure nothing is pushed, so the view keeps whatever it showed before
            // rather than showing a template.
            if (isSuccess)
                _masterView.SetProjectNotes(fileContent, fileLoaded);
        }

        protected override void OnProjectClosing()
        {
        }

        protected override void OnTestStateChanged(object sender, TestStateEventArgs e)
        {
            base.OnTestStateChanged(sender, e);
            switch (e.TestState)
            {
                case DomainTestState.RecomputeStarting:
                case DomainTestState.TestStarting:
                case DomainTestState.TestResuming:
                    _masterView.EnableUi(false);
                    break;
                case DomainTestState.TestPaused:
                case DomainTestState.TestStopped:
                case DomainTestState.RecomputeStopped:
                    _masterView.EnableUi(true);
                    break;
            }
        }

        /// <summary>
        /// Throws when no project is open; a write failure is logged and shown as a warning but not
        /// rethrown, so callers cannot tell it apart from success.
        /// </summary>
        public void UpdateProjectNotesFile(string notesRtf)
        {
            if (!IsProjectOpen)
                throw new InvalidOperationException("Project is not open!");

            MessageReporter.RunBlockingWithReporting(() =>
            {
                try
                {
                    // Overwrites the existing file with the full notes text each time.
                    File.WriteAllText(ProjectStorageOrNull.FilePaths.NotesRtfFilePath, notesRtf);
                }
                catch (Exception reason)
                {
                    _log.Error(PresenterStrings.notesSaveFailedInfo, reason);
                    MessageReporter.ReportWarning(PresenterStrings.notesSaveFailedInfo);
                }
            });
        }

        /// <summary>
        /// Builds plain-text headings, each followed by a line of ten underscores and a blank line;
        /// the last heading ends at its underscores with no trailing newline.
        /// </summary>
        private string GetNotesTemplate()
        {
            return PresenterStrings.notesInfo + Environment.NewLine + Environment.NewLine +
                   PresenterStrings.notesTestName + Environment.NewLine + "__________" + Environment.NewLine +
                   Environment.NewLine + PresenterStrings.notesRevision + Environment.NewLine + "__________" +
                   Environment.NewLine + Environment.NewLine + PresenterStrings.notesCompany + Environment.NewLine +
                   "__________" + Environment.NewLine + Environment.NewLine + PresenterStrings.notesOperator +
                   Environment.NewLine + "__________" + Environment.NewLine + Environment.NewLine +
                   PresenterStrings.notesSpecimen + Environment.NewLine + "__________" + Environment.NewLine +
                   Environment.NewLine + PresenterStrings.notesMaterial + Environment.NewLine + "__________" +
                   Environment.NewLine + Environment.NewLine + PresenterStrings.notesISOStandards + Environment.NewLine + "__________";
        }
    }
}
