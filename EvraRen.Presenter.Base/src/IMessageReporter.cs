using System;
using System.Collections.Generic;
using System.ComponentModel;
using EvraRen.Presenter.Base.Properties;
using EvraRen.UI.Controls;

namespace EvraRen.Presenter.Base
{
    /// <summary>
    /// Which result did the uesr pick in dialog with several buttons, e.g. Yes/Yes to All/No.
    /// </summary>
    public enum EnhancedDialogResult
    {
        /// <summary>
        /// Values 1 to 7 equal the System.Windows.Forms.DialogResult values of the same names, so
        /// those results can be cast across; YesToAll and Never have no DialogResult counterpart.
        /// </summary>
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7,
        YesToAll = 8,
        Never = 9,
        /// <summary>
        /// Frames downloaded and renamed (011's high-speed tool); no dialog returns it yet.
        /// </summary>
        OkDownloadRename = 10
    }
}

namespace EvraRen.Presenter.Base.Services
{
    /// <summary>
    /// Encapsulates user's message notifications.
    /// </summary><remarks>
    /// Used primarily to report info warnings and errors to user (called from application or service layer, e.g. presenters)
    /// </remarks>
    public interface IMessageReporter
    {
        /// <summary>
        /// True if service was binded to <see cref="IViewFactory" />.
        /// </summary>
        bool Initialized { get; }

        /// <summary>
        /// True if main application window is not null and responsive.
        /// </summary>
        bool Responsive { get; }

        /// <remarks>
        /// This can be entered only from main thread, because calls control invoke inside,
        /// that is killed if form is not responding.
        /// </remarks>
        [LocalizableAttribute(true)]
        void RunBlockingWithReporting(Action blockingOperation, string infoMessage = null);

        /// <summary>
        /// Starts progress bar and bind it to <see cref="ProjectStorageOrNull" /> <see cref="ProjectStorage.ProgressPercentage" />,
        /// which is updated by <see cref="AsyncMethodProgressReporter" /> in test method services in domain.
        /// </summary><remarks>
        /// This is optimized for progress bars that takes some time before reports its progress.
        /// Progress bar will be displayed after 2 s of non-zero progress, so progress bar will not come up in
        /// case of a fast computation.
        /// </remarks>
        void StartProgressAutoReporting();

        /// <summary>
        /// Hides the progress bar shown by StartProgressAutoReporting or ReportOperationProgress.
        /// </summary>
        void HideProgressBar();

        /// <summary>
        /// Reports progress directly as a percentage, expected in the 0 to 100 range.
        /// </summary>
        void ReportOperationProgress(int percentage);

        /// <summary>
        /// Reports info/status message and shows it in application's status bar for limited time (1 second).
        /// </summary>
        /// <param name="infoMessage">Info message.</param>
        /// <param name="logInfo">if set to <c>true</c> logs the message information.</param>
        [LocalizableAttribute(true)]
        void ReportInfoSilent(string infoMessage, bool logInfo = true);

        /// <summary>
        /// Reports info/status message and logs it.
        /// </summary>
        /// <param name="infoMessage">Info message.</param>
        /// <param name="logInfo">if set to <c>true</c> logs the message information.</param>
        [LocalizableAttribute(true)]
        void ReportInfo(string infoMessage, bool logInfo = true);

        /// <summary>
        /// Reports the warning.
        /// </summary><remarks>
        /// In case of non responsive main application object (call from service layer old window), uses dialog based reporting instead.
        /// </remarks>
        [LocalizableAttribute(true)]
        void ReportWarning(string warningMessage, bool logWarning = true);

        /// <summary>
        /// Reports a yes/no warning message.
        /// </summary>
        [LocalizableAttribute(true)]
        EnhancedDialogResult ReportWarningYesNo(string warningMessage, bool logWarning = true);

        /// <summary>
        /// Reports the error using application StatusBarNotificationServices object if not null otherwise
        /// displays error dialog using fallbackService, both error text and log are generated automatically 
        /// from <see cref="Exception" />.
        /// </summary>
        [LocalizableAttribute(true)]
        void ReportError(string errorMessage, Exception ex);

        /// <summary>
        /// Shows the error dialog and logs it; message and errors will be displayed in nice dialog,
        /// specifically dedicated for error display.
        /// </summary>
        [LocalizableAttribute(true)]
        void ReportErrors(string errorMessage, IReadOnlyCollection<string> errors);

        /// <summary>
        /// Checks <c>doNotShowAgainPropertyName</c> and if it's false shows yes/no dialog with <c>localizedMessage</c>
        /// text and displays yes/no dialog. It sets provided do not show again property to false.
        /// </summary>
        /// <typeparam name="T">Type containing do not show again property.</typeparam>
        /// <param name="localizedMessage">Localized message in yes/no dialog.</param>
        /// <param name="propertyObject">Object containing do not show again  property.</param>
        /// <param name="doNotShowAgainProperty"><c>doNotShowAgainProperty</c> property name.</param>
        /// <returns><c>true</c> if 'Yes' button was clicked or <c>doNotShowAgainProperty</c> was true.</returns>
        bool ShowYesNoDialogIfNecessary<T>(string localizedMessage, T propertyObject, System.Linq.Expressions.Expression<Func<T, bool>> doNotShowAgainProperty);

        /// <summary>
        /// Asks user a yes/no question that should not be ignored.
        /// Message is localized if possible: <see cref="Translation" />.
        /// </summary>
        /// <example>
        /// <code>
        /// <para>if (_messageService.AskYesNoQuestion("Do you want to overwrite it?").Canceled) return;</para>
        /// <para>OR</para>
        /// <para>if (_messageService.AskYesNoQuestion("Do you want to overwrite it?").Confirmed) DeleteItem();</para>
        /// </code>
        /// </example>
        [LocalizableAttribute(true)]
        CustomDialogResult<EnhancedDialogResult> AskYesNoQuestion(string localizedQuestion, bool displayDoNotShowAgain = false);

        /// <summary>
        /// Asks the user with message that has ok/cancel button.
        /// </summary>
        /// <param name="localizedConfirmation">The localized confirmation text.</param>
        /// <param name="displayDoNotShowAgain">if set to <c>true</c> display do not show again checkbox.</param>
        /// <returns><c>EnhancedDialogResult</c></returns>
        [LocalizableAttribute(true)]
        CustomDialogResult<EnhancedDialogResult> AskOkCancelConfirmation(string localizedConfirmation, bool displayDoNotShowAgain = false);
    }
}
