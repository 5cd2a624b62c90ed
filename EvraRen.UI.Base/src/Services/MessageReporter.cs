using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using EvraRen.Domain.Cameras;
using EvraRen.Presenter.Base.Services;
using EvraRen.UI.Controls;
using EvraRen.UI.Base.Properties;
using EvraRen.Utilities;
using OpenGLCanvasBase;
using DigitalImageCorrelation;
using EvraRen.Presenter.Base;

namespace EvraRen.UI.Base.Services
{
  /// <summary>
  /// Message reporter e.g. to show a message or to report progress.
  /// </summary>
  public sealed class MessageReporter : SingleInstanceClass<MessageReporter>, IMessageReporter, IDisposable
  {
    /// <summary>
    /// Logger for this class.
    /// </summary>
    private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    private readonly string _logFilePath;
    private readonly string _sessionStartString;

    private Control _governingControl;
    private ToolStripProgressBar _progressBar;
    private ToolStripStatusLabel _statusLabel;
    private int _blockingOps;
    private readonly BackgroundDialogService _backgroundDialogService = new BackgroundDialogService(() => new SimpleProgressDialog { StartPosition = FormStartPosition.CenterScreen, TopMost = true });
    private readonly List<Action> _pendingReports = new List<Action>();

    #region Constructor & Initialization

    /// <summary>
    /// Initializes a new instance of the <see cref="MessageReporter"/> class.
    /// </summary>
    internal MessageReporter(string logSessionStartString, string logFilePath)
    {
      if (string.IsNullOrEmpty(logSessionStartString)) throw new ArgumentException("logSessionStartString");
      if (string.IsNullOrEmpty(logFilePath)) throw new ArgumentException("logFilePath");
      _sessionStartString = logSessionStartString;
      _logFilePath = logFilePath;
    }

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting 
    /// unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      _backgroundDialogService.Dispose();
    }

    /// <summary>
    /// Set reporting objects.
    /// </summary>
    /// <param name="governingControl">A control on which the 'InvokeIfRequired' method can be invoked.</param>
    /// <param name="statusLabel">A status label for status messages.</param>
    /// <param name="progressBar">A progress bar for progress messages.</param>
    public void SetReportingObjects(Control governingControl, ToolStripStatusLabel statusLabel, ToolStripProgressBar progressBar)
    {
      if (governingControl == null) throw new ArgumentNullException("governingControl");
      if (statusLabel == null) throw new ArgumentNullException("statusLabel");
      if (progressBar == null) throw new ArgumentNullException("progressBar");

      _governingControl = governingControl;
      _statusLabel = statusLabel;
      _progressBar = progressBar;
      // The bar starts hidden; it only shows on auto-reporting or on progress below 100 percent.
      _progressBar.Visible = false;
    }

    #region Report Errors and Exceptions

    /// <summary>
    /// Identify exceptions which are reported often.
    /// </summary>
    /// <param name="ex">An exception.</param>
    /// <param name="defaultMessage">Fall back message if no match was found.</param>
    /// <returns>An enhanced error message describing the exception or an empty string.</returns>
    public static string IdentifyNotoriousExceptions(Exception ex, string defaultMessage = "")
    {
      var enhancedMessage = "";
      // Checks the exception and its direct inner exception only; deeper nesting falls through to
      // the default message.
      if (ex is OpenGLCanvasException || ex.InnerException is OpenGLCanvasException)
      {
        enhancedMessage = UIBaseResources.openGLCanvasCriticalError + Environment.NewLine + Environment.NewLine;

        // The first branch guarantees one of the two is an OpenGLCanvasException, so the cast
        // cannot fail here.
        var openGLEx = ex as OpenGLCanvasException ?? (OpenGLCanvasException)ex.InnerException;
        enhancedMessage += UIBaseResources.openGLDetectedVersion + Environment.NewLine + openGLEx.VersionInfo;
      }
      else if (CameraLibrary.IdentifyCameraException(ex) || CameraLibrary.IdentifyCameraException(ex.InnerException))
        enhancedMessage = UIBaseResources.cameraLibraryCriticalError;
      else if (IsExceptionTypeDic(ex) || IsExceptionTypeDic(ex.InnerException))
        enhancedMessage = UIBaseResources.computationLibraryCriticalError;
      else if (!String.IsNullOrEmpty(defaultMessage))
        enhancedMessage = defaultMessage;

      // Returns an empty string when nothing matched and no default was given.
      return enhancedMessage;
    }

    private static bool IsExceptionTypeDic(Exception ex)
    {
      return ex is DicException || ex is DicInformationException;
    }


    /// <summary>
    /// Show a message to the user. This is a convienience method to take care of localized methods!
    /// </summary>
    [Localizable(true)]
    public static DialogResult ShowInfoMessage(string message, string title)
    {
      return MessageBox.Show(
        message,
        title,
        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    /// <summary>
    /// Shows a warning message to the user. This is a convienience method to take care of localized methods!
    /// </summary>
    [Localizable(true)]
    public static DialogResult ShowWarnMessage(string message, string title)
    {
      return MessageBox.Show(
        message,
        title,
        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
    }

    /// <summary>
    /// Asks the user a yes/no question. This is a convienience method to take care of localized methods!
    /// </summary>
    [Localizable(true)]
    public static DialogResult ShowYesNoQuestion(string message, string title)
    {
      return MessageBox.Show(
        message,
        title,
        MessageBoxButtons.YesNo, MessageBoxIcon.Question);
    }
    #endregion

    #endregion

    #region Properties

    /// <summary>
    /// Is this instance initialized by setting the controls?
    /// </summary>
    public bool Initialized
    {
      // All three reporting objects are set together by SetReportingObjects, so they are either
      // all null or all set.
      get { return _governingControl != null && _statusLabel != null && _progressBar != null; }
    }

    /// <summary>
    /// Is the application currently responsive, i.e. not stuck in a blocking operatation.
    /// </summary>
    public bool Responsive
    {
      get
      {
        if (!Initialized)
          throw new InvalidOperationException(
            "Initialize message reporter by setting the reporting objects!");

        // The lambda may run on the UI thread; the local is read after InvokeIfRequired returns,
        // so the call must complete synchronously for the result to be valid.
        bool responsive = false;
        _governingControl.InvokeIfRequired(() =>
        {
          // A control cannot have focus or is else is not visible.
          responsive = _governingControl.CanFocus || !_governingControl.Visible;
        });
        return responsive;
      }
    }

    #endregion

    #region IMessageReporter-Implementation

    #region Progress-Reporting

    /// <summary>
    /// Runs a blocking operation while showing a progress dialog and the wait cursor.
    /// Reports issued meanwhile are shown after the operation has finished.
    /// </summary>
    /// <param name="blockingOperation">The operation to run.</param>
    /// <param name="infoMessage">The message shown in the progress dialog.</param>
    public void RunBlockingWithReporting(Action blockingOperation, string infoMessage = null)
    {
      if (!Initialized)
        throw new InvalidOperationException(
          "Initialize message reporter by setting the reporting objects!");

      Application.UseWaitCursor = true;
      Cursor.Current = Cursors.WaitCursor;

      try
      {
      // All of the blocking work runs on the UI thread of the governing control, so the progress
      // dialog and the pending-report flush happen there too.
      _governingControl.InvokeIfRequired(() =>
      {
        // The counter nests: a blocking operation started inside another one only increments it,
        // and queued reports wait until the outermost one has finished.
        _blockingOps++;
        _backgroundDialogService.Show(infoMessage);
        // If the operation throws, Hide, the decrement and the flush below still run.
        try
        {
          blockingOperation();
        }
        finally
        {
          _backgroundDialogService.Hide();
          _blockingOps--;

          // Only the outermost operation flushes, e.g. with two nested operations the counter goes
          // 1, 2, 1, 0 and the queue is replayed once, at 0.
          if (_blockingOps == 0)
          {
            // Replayed reports run in the order they were queued; each one is a modal box, so they
            // appear one after another.
            _pendingReports.ForEach(report => report());
            _pendingReports.Clear();
          }
        }
      });
      }
      finally
      {
      // The wait cursor is reset only after InvokeIfRequired returns, which covers the whole
      // operation.
      Application.UseWaitCursor = false;
      Cursor.Current = Cursors.Default;
      }
    }

    /// <summary>
    /// Initiates auto-reporting to indicate that something is happening. I.e. the progress bar 
    /// will be set to automatically report something is going on.
    /// </summary>
    public void StartProgressAutoReporting()
    {
      _governingControl.InvokeIfRequired(() =>
      {
        _progressBar.Style = ProgressBarStyle.Marquee;
        _progressBar.Visible = true;
      });
    }

    /// <summary>
    /// Hides the progress bar.
    /// </summary>
    public void HideProgressBar()
    {
      _governingControl.InvokeIfRequired(() =>
      {
        _progressBar.Visible = false;
      });
    }


    /// <summary>
    /// Reports the percentage done of an operation with the progress bar.
    /// </summary>
    /// <param name="percentage">The process in percent.</param>
    public void ReportOperationProgress(int percentage)
    {
      _governingControl.InvokeIfRequired(() =>
      {
        // The dialog is updated only if a blocking operation currently shows it, so this also
        // works outside RunBlockingWithReporting.
        _backgroundDialogService.UpdatePercentageIfShown(percentage);
        _progressBar.Style = ProgressBarStyle.Blocks;
        _progressBar.Value = percentage;
        // At 100 percent the bar is hidden; values outside the bar's Minimum..Maximum range make
        // the Value setter throw.
        _progressBar.Visible = percentage < 100;
      });
    }

    #endregion

    #region Status-Reporting

    /// <summary>
    /// Reports some information without a message box.
    /// </summary>
    /// <param name="infoMessage">The information message.</param>
    /// <param name="logInfo">Determines if the message should be logged.</param>
    public void ReportInfoSilent(string infoMessage, bool logInfo = true)
    {
      if (logInfo)
        _log.Info(infoMessage);
      _governingControl.InvokeIfRequired(() =>
      {
        // The status text also becomes the progress dialog title while the dialog is shown.
        _backgroundDialogService.UpdateTitleIfShown(infoMessage);
        _statusLabel.Text = infoMessage;
      });
    }

    #endregion

    #region Information- and Warning-Reporting

    /// <summary>
    /// Reports some information.
    /// </summary>
    /// <param name="infoMessage">The information message.</param>
    /// <param name="logInfo">Determines if the message should be logged.</param>
    public void ReportInfo(string infoMessage, bool logInfo = true)
    {
      if (logInfo)
        _log.Info(infoMessage);
      ReportOrEnqueue(() => MessageBox.Show(_governingControl, infoMessage, UIBaseResources.info, MessageBoxButtons.OK, MessageBoxIcon.Information));
    }

    /// <summary>
    /// Reports a warning.
    /// </summary>
    /// <param name="warningMessage">The warning message.</param>
    /// <param name="logWarning">Determines if the message should be logged.</param>
    public void ReportWarning(string warningMessage, bool logWarning = true)
    {
      if (logWarning)
        _log.Warn(warningMessage);
      ReportOrEnqueue(() => MessageBox.Show(_governingControl, warningMessage, UIBaseResources.warningHeader, MessageBoxButtons.OK, MessageBoxIcon.Warning));
    }

    /// <summary>
    /// Reports a warning.
    /// </summary>
    /// <param name="warningMessage">The warning message.</param>
    /// <param name="logWarning">Determines if the message should be logged.</param>
    public EnhancedDialogResult ReportWarningYesNo(string warningMessage, bool logWarning = true)
    {
      if (logWarning)
        _log.Warn(warningMessage);
      // A yes/no answer cannot be queued like the other reports, so asking during a blocking
      // operation is rejected rather than deferred.
      if (_blockingOps > 0)
        throw new InvalidOperationException("Cannot show a modal yes/no dialog during a blocking operation!");

      EnhancedDialogResult result = EnhancedDialogResult.None;
      // The cast relies on EnhancedDialogResult sharing the numeric values of DialogResult for Yes
      // and No.
      _governingControl.InvokeIfRequired(() =>result= (EnhancedDialogResult)MessageBox.Show(_governingControl, warningMessage, UIBaseResources.warningHeader, MessageBoxButtons.YesNo, MessageBoxIcon.Warning));
      return result;
    }


    /// <summary>
    /// Reports an error.
    /// </summary>
    /// <param name="errorMessage">The error message.</param>
    /// <param name="ex">The exception that caused the error.</param>
    public void ReportError(string errorMessage, Exception ex)
    {
      _log.Error(errorMessage, ex);

      var errorMsgExtended = errorMessage + Environment.NewLine + Environment.NewLine +
                             IdentifyNotoriousExceptions(ex);

      ReportOrEnqueue(() => CustomErrorReportingBox.Show(UIBaseResources.errorHeader, errorMsgExtended, _logFilePath, _sessionStartString, false));
    }

    /// <summary>
    /// Reports some errors.
    /// </summary>
    /// <param name="errorMessage">A descriptive error title.</param>
    /// <param name="errors">A list of errors.</param>
    public void ReportErrors(string errorMessage, IReadOnlyCollection<string> errors)
    {
      // Each error becomes a " - " line followed by a blank line; an empty collection leaves only
      // the title.
      var errorMsgFull = errorMessage + Environment.NewLine + Environment.NewLine;
      foreach (var e in errors)
        errorMsgFull += " - " + e + Environment.NewLine + Environment.NewLine;

      ReportOrEnqueue(() => CustomErrorReportingBox.Show(UIBaseResources.errorHeader, errorMsgFull, _logFilePath, _sessionStartString, false));
    }

    /// <summary>
    /// Show a yes/no dialog to the user that allows not to show the dialog again. If the 
    /// dialog should be shown, the user must confirm a property of a certain object.
    /// </summary>
    /// <param name="localizedMessage">The message of the yes/no dialog.</param>
    /// <param name="propertyObject">The object for which the confirmation property will be set.</param>
    /// <param name="doNotShowAgainProperty">The confirmation property to set.</param>
    /// <returns>Returns if the user confirmed that you can proceed.</returns>
    public bool ShowYesNoDialogIfNecessary<T>(string localizedMessage, T propertyObject, Expression<Func<T, bool>> doNotShowAgainProperty)
    {
      // The expression must be a plain property access such as x => x.Flag; any other body makes
      // the cast or the GetValue call fail.
      var propInfo = ((MemberExpression)doNotShowAgainProperty.Body).Member as PropertyInfo;
      // If the flag is already set, the question is skipped and the caller proceeds as if Yes was
      // answered.
      if ((bool)propInfo.GetValue(propertyObject, null))
        return true;

      var result = AskYesNoQuestion(localizedMessage, true);

      if (result.Result != EnhancedDialogResult.Yes)
        return false;
      
      // The do-not-show-again box is stored only together with a Yes, so a No never suppresses
      // later questions.
      if (result.IsChecked)
        propInfo.SetValue(propertyObject, true, null);
      return true;
    }

    #endregion

    #region Simple Dialogs

    public CustomDialogResult<EnhancedDialogResult> AskYesNoQuestion(string localizedQuestion, bool displayDoNotShowAgain = false)
    {
      return CustomMessageBox.Show(
        CommonButtonsFactory.CreateYesNoQuestion(localizedQuestion, displayDoNotShowAgain));
    }


    public CustomDialogResult<EnhancedDialogResult> AskOkCancelConfirmation(string localizedConfirmation, bool displayDoNotShowAgain = false)
    {
      return CustomMessageBox.Show(
        CommonButtonsFactory.CreateOkCancelConfirmation(localizedConfirmation, displayDoNotShowAgain));
    }

    #endregion

    #region Reporting Queue

    /// <summary>
    /// Info, warning and error boxes go through here; yes/no questions cannot be deferred because
    /// the caller needs the answer.
    /// </summary>
    private void ReportOrEnqueue(Action report)
    {
      // While a blocking operation runs, modal boxes are deferred instead of shown on top of the
      // progress dialog; the queue is emptied by RunBlockingWithReporting.
      if (_blockingOps == 0)
        _governingControl.InvokeIfRequired(report);
      else
        _pendingReports.Add(report);
    }

    #endregion

    #endregion
  }

  internal static class CommonButtonsFactory
  {
    private static string GetDoNotShowAgainLocalizedString(bool active)
    {
      // A null text tells MessageBoxInfo to leave out the do-not-show-again box.
      return active ? UIBaseResources.messageBoxDoNotShowAgain : null;
    }

    #region Yes/No-Question

    public static MessageBoxInfo<EnhancedDialogResult> CreateYesNoQuestion(string message, bool displayDoNotShowAgain = false, 
      bool yesToAll = false, bool never = false)
    {
      var msg = new MessageBoxInfo<EnhancedDialogResult>(message, UIBaseResources.messageBoxQuestion,
        CustomIcon.Question, GetDoNotShowAgainLocalizedString(displayDoNotShowAgain), false);
      // Buttons are added in display order: Yes, optional Yes to all, No, optional Never.
      msg.AddButton(UIBaseResources.messageBoxYes, EnhancedDialogResult.Yes, ActionButtonType.AcceptOnEnterDefault);
      if (yesToAll)
        msg.AddButton(UIBaseResources.messageBoxYesToAll, EnhancedDialogResult.YesToAll, ActionButtonType.None);
      msg.AddButton(UIBaseResources.messageBoxNo, EnhancedDialogResult.No, ActionButtonType.CancelOnEsc);
      if (never)
        msg.AddButton(UIBaseResources.messageBoxNever, EnhancedDialogResult.Never, ActionButtonType.None);

      return msg;
    }

    #endregion

    #region OK/Cancel-Question

    public static MessageBoxInfo<EnhancedDialogResult> CreateOkCancelConfirmation(string message, bool displayDoNotShowAgain = false)
    {
      var msg = new MessageBoxInfo<EnhancedDialogResult>(message, UIBaseResources.messageBoxConfirmation, 
        CustomIcon.Question, GetDoNotShowAgainLocalizedString(displayDoNotShowAgain), false);
      msg.AddButton(UIBaseResources.messageBoxOk, EnhancedDialogResult.OK, ActionButtonType.AcceptOnEnterDefault);
      msg.AddButton(UIBaseResources.messageBoxCancel, EnhancedDialogResult.Cancel, ActionButtonType.CancelOnEsc);

      return msg;
    }

    #endregion
  }
}
