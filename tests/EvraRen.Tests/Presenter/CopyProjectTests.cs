using System;
using System.IO;
using System.Linq;
using System.Threading;
using EvraRen.Domain.DataTypes.ProjectInfo;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs;
using EvraRen.Presenter.Dialogs.Views;
using NUnit.Framework;

namespace EvraRen.Tests.Presenter
{
    /// <summary>
    /// The Copy Project dialog's presenter, opened by the main window's Save As on a recorded live
    /// project of three batches of two frames.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class CopyProjectTests
    {
        [Test]
        [RequiresThread(ApartmentState.STA)]
        public void ProjectIsCopiedEmptyWholeEveryNthAndFirstNOfEachBatchAndAnEmptyRangeIsRefused()
        {
            using (var env = new PresenterEnvironment(fakeCameraImages: 4))
            {
                var main = env.OpenMainWindow();
                var recorded = env.RecordLiveProject(main, "recorded", 3, 2);
                main.SaveCurrentTestIfOpen();
                // Three batches of two frames give batch ids 0, 0, 1, 1, 2, 2.
                CollectionAssert.AreEqual(new[] { 0, 0, 1, 1, 2, 2 }, BatchIds(env));

                Func<CopyProjectDialogPresenter, string, ICopyProjectInfo> choice = null;
                CopyProjectTestDialog dialog = null;
                env.Windows.Add<ICopyProjectDialogView>(() => dialog = new CopyProjectTestDialog
                {
                    OnShow = presenter => { dialog.ModalData = choice(presenter, dialog.FileNameAndDir); return EnhancedDialogResult.OK; }
                });
                Func<string, Func<CopyProjectDialogPresenter, string, ICopyProjectInfo>, int[]> copy = (name, howToCopy) =>
                {
                    // Save As leaves the copy open, so each copy reloads the recorded project
                    // first.
                    main.LoadExistingProject(recorded, false);
                    choice = (presenter, original) => howToCopy(presenter, Path.Combine(Path.GetDirectoryName(original), name + ".mpr"));
                    main.SaveCurrentTestAs();
                    // The open project must now be the copy just made.
                    Assert.AreEqual(name + ".mpr", Path.GetFileName(env.Project.ProjectStorage.FilePaths.ProjectFilePath));
                    return BatchIds(env);
                };

                CollectionAssert.IsEmpty(copy("empty", (p, path) => p.CopyProjectAsEmpty(path, false, false)));
                CollectionAssert.AreEqual(new[] { 0, 0, 1, 1, 2, 2 }, copy("range", (p, path) => p.CopyProjectFromSelected(path, true, false)));
                // Every 4th frame of six: frames 0 and 4; batches are not kept.
                CollectionAssert.AreEqual(new[] { 0, 0 }, copy("every4th", (p, path) => p.CopyProjectFromEveryNth(path, 4, true, false)));
                // Keeping the first frame of each batch leaves one frame per batch, with ids 0, 1
                // and 2.
                CollectionAssert.AreEqual(new[] { 0, 1, 2 }, copy("first1", (p, path) => p.CopyProjectFromFirstNOfEachBatch(path, 1, true, false)));
                CollectionAssert.IsEmpty(env.Reporter.Errors);

                // The empty copy has no frames: the dialog offers no frames to reuse, and a copy of
                // its (empty) selected range is refused with the reason.
                main.LoadExistingProject(Path.Combine(env.Folder, "empty.mpr"), false);
                choice = (presenter, original) => presenter.CopyProjectFromSelected(Path.Combine(env.Folder, "none.mpr"), true, false);
                main.SaveCurrentTestAs();
                // The empty project has no frames to reuse, so the dialog must offer none.
                Assert.IsTrue(dialog.ReuseFramesDisabled);
                StringAssert.StartsWith("Failed to copy project: ", env.Reporter.Errors.Single());
                // A refused copy leaves no project file behind.
                Assert.IsFalse(File.Exists(Path.Combine(env.Folder, "none.mpr")));
            }
        }

        private static int[] BatchIds(PresenterEnvironment env)
        {
            var frames = env.Project.ProjectStorage.FrameStorage;
            return Enumerable.Range(0, frames.Count).Select(i => frames.GetMeasuredData(i).BatchId).ToArray();
        }
    }
}
