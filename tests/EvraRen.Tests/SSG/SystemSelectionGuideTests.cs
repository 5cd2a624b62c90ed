using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using EvraRen.SSG;
using EvraRen.SSG.Controls;
using EvraRen.SSG.Hw;
using EvraRen.SSG.Sw;
using EvraRen.UI.Charts;
using NUnit.Framework;
using OxyPlot;

namespace EvraRen.Tests.SSG
{
    /// <summary>
    /// The jobs of 029's System Selection Guide, driven through its main window as a user would:
    /// one 50 mm sample with 20 % extension, norm grade "1". WinForms needs a display: run the
    /// tests under xvfb-run.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class SystemSelectionGuideTests
    {
        private MainForm _form;

        [SetUp]
        public void SetUp()
        {
            // Without an X display, WinForms cannot create the form. The tests are then ignored,
            // not failed.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                Assert.Ignore("No X display: run the tests under xvfb-run.");
            _form = new MainForm();
            _form.Show();
            // Lets the shown form handle its pending messages before controls are searched.
            Application.DoEvents();
        }

        [TearDown]
        public void TearDown()
        {
            _form?.Dispose();
        }

        private T Find<T>(string name, Control root = null) where T : Control
        {
            // Distinct tolerates the same control being found more than once. Single still fails
            // when the name is missing or names two different controls.
            return (T)(root ?? _form).Controls.Find(name, true).Distinct().Single();
        }

        /// <summary>
        /// The page title label is inside the HW selection control, so it is searched there.
        /// </summary>
        private string PageTitle => Find<Label>("_pageTitleLabel", Find<HwSelectionControl>("_hwSelectionControl")).Text;

        private void ClickNext()
        {
            Find<Button>("_nextButton").PerformClick();
            // The page change is handled before the next assertion or click.
            Application.DoEvents();
        }

        private void SelectTab(int index)
        {
            Find<TabControl>("_tabControl").SelectedIndex = index;
            Application.DoEvents();
        }

        /// <summary>
        /// HW tab: the first sample row (50 mm, 20 %) selected, elongation only, norm grade "1";
        /// ends on the list of configurations.
        /// </summary>
        private void RunWizardToConfigurations()
        {
            // Tab 1 is "HW Selection".
            SelectTab(1);
            Find<NumericUpDown>("_sampleLength1").Value = 50;
            Find<NumericUpDown>("_extension1").Value = 20;
            Find<CheckBox>("_sample1On").Checked = true;
            ClickNext();
            Assert.AreEqual("Sample Location", PageTitle);
            // The next three pages are passed with their defaults.
            ClickNext();
            ClickNext();
            ClickNext();
            // The norm grade is chosen by its name, "1".
            Find<ComboBox>("_testingStandard").SelectedItem = TestingNorm.GetByName("1");
            ClickNext();
        }

        private ListView ConfigurationsList => Find<ListView>("_foundSystemsList");

        /// <summary>
        /// Picks the two-camera configuration, enters a working distance of 500 mm and goes on to
        /// the HW overview.
        /// </summary>
        private void RunWizardToOverview()
        {
            RunWizardToConfigurations();
            // Single fails unless the configuration is listed exactly once.
            ConfigurationsList.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "BFLY/MCR050+BFLY/MCR050").Selected = true;
            // The selection is handled before Next reads it.
            Application.DoEvents();
            ClickNext();
            Assert.AreEqual("[ISO 9513 - 1] Working Distance", PageTitle);
            Find<NumericUpDown>("_workingDistanceMm").Value = 500;
            ClickNext();
        }

        /// <summary>
        /// The SW choices in display order: 0 the system type, 1 the time designation, 2 the area
        /// designation.
        /// </summary>
        private LabeledListComboBox[] SwChoices => Find<StretchFlowLayoutPanel>("_flowLayoutForSelection").Controls.Cast<LabeledListComboBox>().ToArray();

        private string[] Labels(string panelName)
        {
            return Find<StretchFlowLayoutPanel>(panelName).Controls.Cast<Control>().Select(c => c.Text).ToArray();
        }

        /// <summary>
        /// HW as in <see cref="RunWizardToOverview"/>, finished with "To SW", then post-processing
        /// over the full field.
        /// </summary>
        private void SelectHwAndSw()
        {
            RunWizardToOverview();
            ClickNext();
            // The choices cascade, so each one is handled before the next is set.
            SwChoices[1].SelectedItem = SystemTimeDesignation.PostProcess;
            Application.DoEvents();
            SwChoices[2].SelectedItem = SystemAreaDesignation.FullField;
            Application.DoEvents();
        }

        [Test]
        public void MainWindow_ShowsItsThreeTabs()
        {
            var tabs = Find<TabControl>("_tabControl");
            CollectionAssert.AreEqual(new[] { "Introduction", "HW Selection", "SW Selection" },
                tabs.TabPages.Cast<TabPage>().Select(p => p.Text));
            // The window title starts with the version.
            StringAssert.StartsWith("EvraRen [1.0 ", _form.Text);

            SelectTab(1);
            Assert.IsTrue(Find<CheckBox>("_sample1On").Visible);
            Assert.AreEqual("Sample Information", PageTitle);
            SelectTab(2);
            // Before any HW is chosen, only the system type choice exists, and it is disabled.
            Assert.AreEqual("Global HW System Type: ", SwChoices.Single().Text);
            Assert.IsFalse(SwChoices[0].Enabled);
        }

        [Test]
        public void HwWizard_ListsTheConfigurationsGroupedByCompliance()
        {
            RunWizardToConfigurations();

            Assert.AreEqual("[ISO 9513 - 1] Available System Configurations", PageTitle);
            Assert.AreEqual("66 mm", Find<TextBox>("_totalFieldOfViewMm").Text);
            // The simple view: per layout the cheapest and the fastest fully compliant system.
            var items = ConfigurationsList.Items.Cast<ListViewItem>().ToList();
            CollectionAssert.AreEquivalent(new[] { "MEVIX 200-1", "BFLY/MCR050-S", "BFLY/MCR050+BFLY/MCR050", "----/MCR030+----/MCR030" },
                items.Select(i => i.SubItems[1].Text));
            Assert.IsTrue(items.All(i => i.Group.Header == "FullyCompliant"));

            Find<CheckBox>("_advancedViewToggle").Checked = true;
            Application.DoEvents();
            var groups = ConfigurationsList.Items.Cast<ListViewItem>().ToLookup(i => i.Group.Header, i => i.SubItems[1].Text);
            // 30 fully compliant, 2 restricted and 1 short of resolution: the 33 configurations of
            // the configurator test.
            Assert.AreEqual(30, groups["FullyCompliant"].Count());
            CollectionAssert.AreEquivalent(new[] { "MEVIX 100-0.5", "MEVIX 200-0.5" }, groups["CompliantButSystemRestrictionsApply"]);
            CollectionAssert.AreEquivalent(new[] { "----/MCR030" }, groups["ResolutionIsNotCompliant"]);
        }

        [Test]
        public void HwWizard_GivesTheOverviewOfTheChosenSystem()
        {
            RunWizardToOverview();

            Assert.AreEqual("[ISO 9513 - 1] HW Overview", PageTitle);
            Assert.AreEqual("BFLY/MCR050", Find<TextBox>("_selectedCameraA").Text);
            Assert.AreEqual("BFLY/MCR050", Find<TextBox>("_selectedCameraB").Text);
            // Each camera sees about 33 mm at 500 mm: 4.8 mm sensor x 500 / 33 = 73 mm, the 75 mm lens.
            Assert.AreEqual("75 mm", Find<TextBox>("_focalLengthA").Text);
            Assert.AreEqual("75 mm", Find<TextBox>("_focalLengthB").Text);
            Assert.AreEqual("33", Find<TextBox>("_calibrationGridA").Text);
            Assert.AreEqual("33", Find<TextBox>("_calibrationGridB").Text);
            // A two-camera system: the fields for cameras C and D are hidden.
            Assert.IsFalse(Find<TextBox>("_selectedCameraC").Visible);
            Assert.IsFalse(Find<TextBox>("_selectedCameraD").Visible);
            CollectionAssert.AreEqual(new[] { "BFLY/MCR050", "BFLY/MCR050" }, Labels("_flowLayoutForHwSystems"));
        }

        [Test]
        public void HwWizard_RefusesNextWithNoSampleSelected()
        {
            SelectTab(1);
            string messageBoxCaption = null;
            // ClickNext blocks in the message box's own loop. This WinForms timer ticks on the UI
            // thread inside that loop, records the box's caption and closes it.
            var closer = new System.Windows.Forms.Timer { Interval = 200 };
            closer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != _form);
                // The box may not be open yet at the first tick.
                if (box == null) return;
                messageBoxCaption = box.Text;
                box.Close();
            };
            closer.Start();
            ClickNext();
            closer.Dispose();

            Assert.AreEqual("Info", messageBoxCaption);
            // Refused: the wizard stays on the first page.
            Assert.AreEqual("Sample Information", PageTitle);
        }

        [Test]
        public void AdvancedView_ShowsResolutionAgainstPosition()
        {
            RunWizardToConfigurations();
            var chart = Find<LineChart>("_resolutionChart");
            // The chart stays hidden until the advanced view is on and a configuration is
            // selected.
            Assert.IsFalse(chart.Visible);

            Find<CheckBox>("_advancedViewToggle").Checked = true;
            Application.DoEvents();
            ConfigurationsList.Items.Cast<ListViewItem>().First(i => i.SubItems[1].Text == "BFLY/MCR050-S").Selected = true;
            Application.DoEvents();

            Assert.IsTrue(chart.Visible);
            // The plot model is read from the private field _plotModel. Renaming that field breaks
            // this test.
            var model = (PlotModel)typeof(LineChart).GetField("_plotModel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(chart);
            CollectionAssert.AreEqual(new[] { "Sample 1", "Camera A" }, model.Series.Select(s => s.Title));
        }

        [Test]
        public void SwTab_CascadingChoicesGiveTheModules()
        {
            SelectHwAndSw();

            // "To SW" switches to tab 2.
            Assert.AreEqual(2, Find<TabControl>("_tabControl").SelectedIndex);
            // Two cameras side by side: the combined system type, set from the HW choice.
            Assert.AreEqual(HwSystemType.CombinedMcrBfly, SwChoices[0].SelectedItem);
            Assert.AreEqual(3, SwChoices.Length);
            CollectionAssert.AreEqual(new[] { "EvraRen", "Enter", "Plus", "FullField" }, Labels("_flowLayoutForSwModules"));
        }

        [Test]
        public void CopyToClipboard_OnlyWithHwAndSw_CopiesTheWholeSelection()
        {
            var copy = Find<Button>("_copyToClipboard");
            // Disabled at the start and with HW alone. It is enabled only once the SW choices are
            // made as well.
            Assert.IsFalse(copy.Enabled);
            RunWizardToOverview();
            Assert.IsFalse(copy.Enabled);
            ClickNext();
            SwChoices[1].SelectedItem = SystemTimeDesignation.PostProcess;
            SwChoices[2].SelectedItem = SystemAreaDesignation.FullField;
            Application.DoEvents();
            Assert.IsTrue(copy.Enabled);

            // Cleared first, so text left over from earlier cannot pass the assertions.
            Clipboard.Clear();
            copy.PerformClick();
            string text = Clipboard.GetText();

            StringAssert.Contains("[Norm and Grade] ISO 9513 - 1", text);
            StringAssert.Contains("L0[mm]: 50; Extension[%]: 20", text);
            StringAssert.Contains("[Camera A] BFLY/MCR050", text);
            StringAssert.Contains("[Camera B] BFLY/MCR050", text);
            // The modules are separated by tabs.
            StringAssert.Contains("[SW Modules] EvraRen\tEnter\tPlus\tFullField", text);
        }

        [Test]
        public void SystemConfigurator_GivesTheReportsForTheSample()
        {
            var scene = SpecimenScene.CreateAlignedSpecimens(new[] { new TestSpecimen(50, 20, 10) }, 0);
            var reports = new SystemConfigurator(TestingNorm.GetByName("1"), scene).CreateConfigurations(false);

            // Each of the 19 cameras alone, and the 14 combinable ones in pairs side by side; all
            // but the two cameras made for grade 0.5 and the one whose resolution falls short comply.
            Assert.AreEqual(33, reports.Count);
            var fullyCompliant = reports.Where(r => r.GetComplianceGroup() == SystemComplianceReport.ComplianceGroup.FullyCompliant).ToList();
            // 33 reports less the 3 that fall short.
            Assert.AreEqual(30, fullyCompliant.Count);
            // A fully compliant layout covers the whole field of view, 0 to 66 mm.
            foreach (var report in fullyCompliant)
            {
                // The lowest edge of the fields of view must be at or below the scene's start, and
                // the highest at or above its end.
                Assert.LessOrEqual(report.Layout.FoVs.Min(f => f.Min), scene.GetMinPositionMm());
                Assert.GreaterOrEqual(report.Layout.FoVs.Max(f => f.Max), scene.GetMaxPositionMm());
            }
        }

        [Test]
        public void SystemConfigurator_RestrictedCameraFallingShortOfResolutionIsNotCompliant()
        {
            // MEVIX 200-1 is made for grade 1, so under grade 0.5 it is restricted, and its
            // 0.77 um fall short of the 0.5 um limit.
            var scene = SpecimenScene.CreateAlignedSpecimens(new[] { new TestSpecimen(50, 20, 10) }, 0);
            // Single picks the layout with that camera alone, not the layouts that pair it.
            var report = new SystemConfigurator(TestingNorm.GetByName("0.5"), scene).CreateConfigurations(false)
                .Single(r => r.Layout.Cameras.Count == 1 && r.Layout.Cameras[0].Name == "MEVIX 200-1");
            Assert.AreEqual(SystemComplianceReport.ComplianceGroup.ResolutionIsNotCompliant, report.GetComplianceGroup());
        }
    }
}
