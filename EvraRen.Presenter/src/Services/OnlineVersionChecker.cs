using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.LicenseManager;
using EvraRen.Utilities;
using EvraRen.Utilities.DomainTools;
using log4net;

namespace EvraRen.Presenter.Services
{
    /// <summary>
    /// The result of a version check: whether the version page names a newer version (major or
    /// minor) or a newer revision (build or revision) of the same version.
    /// </summary>
    public class VersionCheckEventArgs : EventArgs
    {
        public VersionCheckEventArgs(Version currentVersion, Version newestVersion)
        {
            CurrentVersion = currentVersion;
            NewestVersion = newestVersion;
        }

        public Version CurrentVersion { get; }

        public Version NewestVersion { get; }

        public bool NewerVersionDetected =>
            NewestVersion.Major > CurrentVersion.Major ||
            (NewestVersion.Major == CurrentVersion.Major && NewestVersion.Minor > CurrentVersion.Minor);

        public bool NewerRevisionDetected =>
            NewestVersion.Major == CurrentVersion.Major && NewestVersion.Minor == CurrentVersion.Minor &&
            (Part(NewestVersion.Build) > Part(CurrentVersion.Build) ||
             (Part(NewestVersion.Build) == Part(CurrentVersion.Build) && Part(NewestVersion.Revision) > Part(CurrentVersion.Revision)));

        // A version written without build or revision has -1 there.
        private static int Part(int value) => Math.Max(value, 0);
    }

    /// <summary>
    /// Asks the product's version page (the licence mapper's ProductVersionPage) for the newest
    /// version, "major.minor[.build[.revision]]" in its text, keeps it in the hidden system info
    /// and tells VersionCheckFinished whether it is newer than the running program. The check runs
    /// on a worker thread. A page that cannot be read or names no version gives no result.
    /// </summary>
    public sealed class OnlineVersionChecker
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly Regex VersionPattern = new Regex(@"\d+\.\d+(\.\d+){0,2}");

        public static OnlineVersionChecker Instance { get; } = new OnlineVersionChecker();

        private OnlineVersionChecker()
        {
        }

        /// <summary>
        /// Raised on the worker thread when a check found a newer version or revision, or found
        /// none and the check was asked to tell so.
        /// </summary>
        public event EventHandler<VersionCheckEventArgs> VersionCheckFinished;

        /// <summary>
        /// Starts a check; the task ends with it.
        /// </summary>
        public Task PerformCheck(bool notifyVersionUpToDate)
        {
            string url = RegistrationManager.Instance.CurrentMapper.ProductVersionPage;
            if (string.IsNullOrWhiteSpace(url))
            {
                return Task.FromResult(0);
            }

            Version currentVersion = (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version;
            return Task.Run(() => Check(new Uri(url), currentVersion, notifyVersionUpToDate));
        }

        private void Check(Uri url, Version currentVersion, bool notifyVersionUpToDate)
        {
            Version newestVersion;
            try
            {
                Match match = VersionPattern.Match(WebHelper.GetResponse(url));
                if (!match.Success)
                {
                    _log.Warn("The version page " + url + " names no version.");
                    return;
                }
                newestVersion = new Version(match.Value);
            }
            catch (Exception ex)
            {
                _log.Warn("The version page " + url + " could not be read.", ex);
                return;
            }

            var hiddenInfo = SettingsLocator.Instance.GetSettings<SystemSettings>().HiddenSystemInfo;
            hiddenInfo.ActualMajorVersion = currentVersion.Major;
            hiddenInfo.ActualMinorVersion = currentVersion.Minor;
            hiddenInfo.NewestMajorVersion = newestVersion.Major;
            hiddenInfo.NewestMinorVersion = newestVersion.Minor;
            hiddenInfo.NewestBuild = Math.Max(newestVersion.Build, 0);
            hiddenInfo.NewestRevision = Math.Max(newestVersion.Revision, 0);

            var args = new VersionCheckEventArgs(currentVersion, newestVersion);
            if (args.NewerVersionDetected || args.NewerRevisionDetected || notifyVersionUpToDate)
            {
                VersionCheckFinished.SafeInvoke(this, args);
            }
        }
    }
}
