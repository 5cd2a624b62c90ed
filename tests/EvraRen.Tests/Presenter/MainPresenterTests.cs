using System;
using System.IO;
using System.Linq;
using System.Threading;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.Repository.Export;
using EvraRen.Domain.Repository.Import;
using EvraRen.Domain.Workflow;
using EvraRen.Presenter.Base;
using EvraRen.Presenter.Dialogs.Views;
using EvraRen.Presenter.Windows;
using EvraRen.Presenter.Wizards.Views;
using EvraRen.Tests.Domain;
using EvraRen.Tests.PresenterBase;
using NUnit.Framework;

namespace EvraRen.Tests.Presenter
{
    /// <summary>
    /// The main window's presenter as the program builds it (030's RunApplication: the main
    /// window's locator, 023's project manager), driven as its menus and buttons call it.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class MainPresenterTests
    {
        [Test]
        [RequiresThread(ApartmentState.STA)]
        public void ImagesAreImportedSavedAsAnotherProjectClosedAndOpened()
        {
            using (var env = new PresenterEnvironment())
            {
                var main = env.OpenMainWindow();
                // Three images make the three frames counted after the import.
                var images = DomainEnvironment.MakeImages(Path.Combine(env.Folder, "images"), 3, 1);
                var group = new SceneGroupConfig(SceneGroupConfigType.Mono);
                group.AddImportedCamera(string.Join(Environment.NewLine, images));
                var imported = Path.Combine(env.Folder, "imported.mpr");

                // The project is imported at 10 frames a second.
                main.ImportFilesOrVideo(imported, new PresentationSettings(), UiEnvironment.ComputationSettings, new SceneSetup(new[] { group }), new FpsTimestampProvider(10), true, false);

                Assert.IsTrue(main.CheckProjectOpen());
                Assert.AreEqual(3, env.Services.ProjectManager.ProjectUiServicesOrNull.ProjectStorage.FrameStorage.Count);
                // The import writes the project file at once, before any save.
                Assert.IsTrue(File.Exists(imported));

                // Save as: the Copy Project dialog copies the frames (images forced) to a new file.
                var copy = Path.Combine(env.Folder, "copy", "copy.mpr");
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                // This must be registered before SaveCurrentTestAs, which opens the dialog
                // modally; ModalData carries the presenter's copy result back.
                CopyProjectTestDialog dialog = null;
                env.Windows.Add<ICopyProjectDialogView>(() => dialog = new CopyProjectTestDialog
                {
                    OnShow = presenter => { dialog.ModalData = presenter.CopyProjectFromSelected(copy, dialog.ForceCopyImages, false); return EnhancedDialogResult.OK; }
                });
                main.SaveCurrentTestAs();
                // The presenter forces image copying for a save-as of an imported project.
                Assert.IsTrue(dialog.ForceCopyImages);
                // The dialog is pre-filled with the current project's path, not the target path.
                Assert.AreEqual(imported, dialog.FileNameAndDir);
                // After the copy, the open project is the copy and no longer the imported file.
                Assert.AreEqual(copy, env.Services.ProjectManager.ProjectUiServicesOrNull.ProjectStorage.FilePaths.ProjectFilePath);

                main.CloseProjectIfAny();
                Assert.IsFalse(main.CheckProjectOpen());
                // Closing must report no errors before the copy is reopened.
                CollectionAssert.IsEmpty(env.Reporter.Errors);

                main.LoadExistingProject(copy);
                Assert.IsTrue(main.CheckProjectOpen());
                var storage = env.Services.ProjectManager.ProjectUiServicesOrNull.ProjectStorage;
                Assert.AreEqual(3, storage.FrameStorage.Count);
                // The loaded project reads its frames from the copy's folder.
                Assert.IsTrue(storage.FrameStorage.CameraFrameFilesExist(2), "the copy holds its own images");
                CollectionAssert.IsEmpty(env.Reporter.Warnings);
            }
        }

        [Test]
        [RequiresThread(ApartmentState.STA)]
        public void NewTestingMachineProjectWithACameraAndNoTestRigWarnsAndMakesNoProject()
        {
            using (var env = new PresenterEnvironment(fakeCameraImages: 2))
            {
                var main = env.OpenMainWindow();

                // A fake camera is present but there is no test rig, so no arguments are returned
                // and no project is made.
                Assert.IsNull(main.GetNewProjectArgs(NewProjectType.TestingMachineController));

                // Exactly one warning is raised, so the refusal is not silent.
                Assert.AreEqual(1, env.Reporter.Warnings.Count, "the author's warning that there is no test rig");
            }
        }

        [Test]
        [RequiresThread(ApartmentState.STA)]
        public void NewLiveProjectRunsAStoppedLiveTestIsSavedAndItsGraphsExported()
        {
            using (var env = new PresenterEnvironment(fakeCameraImages: 4))
            {
                var main = env.OpenMainWindow();
                // This records three frames; the count is checked below.
                var path = env.RecordLiveProject(main, "live", 1, 3);

                Assert.IsTrue(File.Exists(path));
                var project = env.Project;
                Assert.AreEqual(3, project.ProjectStorage.FrameStorage.Count);
                main.SaveCurrentTestIfOpen();
                // The info text is matched exactly, including the trailing full stop.
                CollectionAssert.Contains(env.Reporter.Infos, "Project saved to " + path + ".");
                var csv = Path.Combine(env.Folder, "graphs.csv");
                main.ExportGraphDataToCsv(csv, main.GetAvailableGraphSeries(), new GraphDataCsvExportParameters());
                CollectionAssert.IsEmpty(env.Reporter.Errors);
                var lines = File.ReadAllLines(csv);
                // One header line plus one row per frame: 1 + 3 = 4.
                Assert.AreEqual(1 + 3, lines.Length, string.Join("\n", lines));
                StringAssert.StartsWith("Frame Id;", lines[0]);
                // The first semicolon-separated column holds frame ids 0, 1 and 2 in order.
                CollectionAssert.AreEqual(new[] { "0", "1", "2" }, lines.Skip(1).Select(line => line.Split(';')[0]));
            }
        }
    }
}
