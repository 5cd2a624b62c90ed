using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using EvraRen.UI.Controls;
using EvraRen.Utilities;
using NUnit.Framework;
using WeifenLuo.WinFormsUI.Docking;

namespace EvraRen.Tests.UIControls
{
    /// <summary>
    /// The jobs of 032's controls, each in a shown window. WinForms needs a display: run the tests
    /// under xvfb-run.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class UIControlsTests
    {
        private Form _form;

        [SetUp]
        public void SetUp()
        {
            // A new form for each test. TearDown disposes it along with every control added to it.
            _form = new Form { Width = 800, Height = 600 };
        }

        [TearDown]
        public void TearDown()
        {
            _form.Dispose();
        }

        private void ShowForm()
        {
            _form.Show();
            Settle();
        }

        /// <summary>
        /// Mono's X11 driver takes a window's bounds back from each configure event of the X
        /// server, so events that come in while later resizes are still unanswered set a control
        /// back to an earlier size. PointToScreen waits for the server's answer: every event of
        /// the requests before it has come in when DoEvents handles them.
        /// </summary>
        private void Settle()
        {
            // The returned point is not used; only the wait for the server matters.
            _form.PointToScreen(Point.Empty);
            Application.DoEvents();
        }

        private class Document : DockableForm
        {
            public Document(string text)
            {
                Text = text;
            }
        }

        [Test]
        public void DockContainer_DocksTwoDocumentsAndFloatsOne()
        {
            var dock = new DockContainer { Dock = DockStyle.Fill };
            _form.Controls.Add(dock);
            ShowForm();

            var first = new Document("first");
            var second = new Document("second");
            var floating = new Document("floating");
            first.Show(dock, DockState.Document);
            second.Show(dock, DockState.Document);
            floating.Show(dock, DockState.Document);
            // The form is shown as a document first and then floated, which moves an existing
            // document into a float window.
            floating.DockState = DockState.Float;
            Application.DoEvents();

            Assert.That(dock.Documents.Count(d => d.DockHandler.DockState == DockState.Document), Is.EqualTo(2));
            Assert.That(dock.FloatWindows.Count, Is.EqualTo(1));
            Assert.That(floating.DockState, Is.EqualTo(DockState.Float));
            Assert.That(floating.Visible, Is.True);
            Assert.That(first.DockPanel, Is.SameAs(dock));

            // Locking the size goes through every float window, which must come from the
            // container's own factory.
            dock.SetResizeEnabled(false);
            // The cast fails if the float window came from any factory other than the container's.
            Assert.That(((IResizableFormMadeFixable)dock.FloatWindows[0]).ResizeEnabled, Is.False);
            Assert.That(dock.AllowEndUserDocking, Is.False);
        }

        [Test]
        public void DockableForm_ClosedByUserWhileFloating_DocksBackAsDocument()
        {
            var dock = new DockContainer { Dock = DockStyle.Fill };
            _form.Controls.Add(dock);
            ShowForm();
            var document = new Document("document");
            document.Show(dock, DockState.Float);
            Application.DoEvents();

            // Form.Close is what the window's close box does; DockableForm.Close is the program's.
            ((Form)document).Close();
            Application.DoEvents();

            // Closing through the close box does not dispose the form; it returns to the document
            // state instead.
            Assert.That(document.IsDisposed, Is.False);
            Assert.That(document.DockState, Is.EqualTo(DockState.Document));

            // The program's Close is the one that disposes the form.
            document.Close();
            Assert.That(document.IsDisposed, Is.True);
        }

        [Test]
        public void CollapsibleGroupControl_CollapsesAndExpands()
        {
            var group = new CollapsibleGroupControl { Caption = "group" };
            var content = new Button { Text = "inside" };
            group.WorkingArea.Controls.Add(content);
            _form.Controls.Add(group);
            ShowForm();

            group.Collapsed = true;
            Settle();
            // Measured only after Settle, so that no late configure event changes it afterwards.
            int collapsedHeight = group.Height;
            Assert.That(content.Visible, Is.False);

            group.Collapsed = false;
            Settle();
            Assert.That(content.Visible, Is.True);
            // The expanded height must really add room for the content, not just show it.
            Assert.That(group.Height, Is.GreaterThan(collapsedHeight + content.Height));

            group.Collapsed = true;
            Settle();
            // Collapsing again must give back exactly the earlier height.
            Assert.That(group.Height, Is.EqualTo(collapsedHeight));
        }

        [Test]
        public void DiskSpaceStatus_ShowsFreeSpaceOfFolder()
        {
            var viewer = new ToolStripDiskSpaceStatusViewer();
            var strip = new StatusStrip();
            strip.Items.Add(viewer);
            _form.Controls.Add(strip);
            ShowForm();

            var provider = new DiskSpaceInfoProvider();
            provider.SetDrive(Path.GetTempPath());
            // The free space is queried for the temp folder's drive. A null result fails the test.
            int? freeMB = provider.QueryFreeDiskSpaceMB();
            Assert.That(freeMB, Is.Not.Null);
            viewer.DiskSpaceStatusViewerControl.DiskInfo =
                DiskSpaceInfo.Create(freeMB, 10.0, TimeSpan.Zero, TimeSpan.Zero);

            // MB are shown as GB by dividing by 1024; for example, 2048 MB shows as 2 GB.
            Assert.That(viewer.Text, Does.StartWith((freeMB.Value / 1024d).ToStringInUI() + "GB @ "));
            Assert.That(viewer.Text, Does.Contain("MB/s = "));
            Assert.That(viewer.BackColor, Is.Not.EqualTo(SystemColors.Control));
        }

        [Test]
        public void DiskSpaceStatus_WithoutFlow_ShowsUnknownTimeAndRejectsNoInfo()
        {
            var viewer = new DiskSpaceStatusViewer();
            viewer.DiskInfo = new DiskSpaceInfo(2048);

            // With no flow values, both the rate and the time show as N/A, and the colour stays at
            // the default.
            Assert.That(viewer.Text, Does.EndWith("N/A = N/A"));
            Assert.That(viewer.BackColor, Is.EqualTo(SystemColors.Control));
            // Null is rejected, and the text shown before is kept.
            Assert.Throws<InvalidOperationException>(() => viewer.DiskInfo = null);
            Assert.That(viewer.Text, Does.StartWith(2d.ToStringInUI() + "GB"));
        }

        [Test]
        public void NumericPairUpDown_KeepsItsRange()
        {
            var pair = new NumericPairUpDown();
            pair.BeginInit();
            pair.Minimum = 10;
            pair.Maximum = 50;
            pair.MinimumOfBiggerValue = 20;
            pair.MaximumOfSmallerValue = 40;
            pair.EndInit();
            _form.Controls.Add(pair);
            ShowForm();

            // Both parts are out of range and are clamped: 5 becomes 10 and 90 becomes 50.
            pair.Text = "5/90";
            Assert.That(pair.Value.ToSize(), Is.EqualTo(new Size(10, 50)));

            // A hundred steps up leave the smaller value at MaximumOfSmallerValue (40) and the
            // bigger one at Maximum (50).
            for (int i = 0; i < 100; i++)
            {
                pair.UpButton();
            }
            Assert.That(pair.Value.ToSize(), Is.EqualTo(new Size(40, 50)));

            // A hundred steps down bring the smaller value back to Minimum (10).
            for (int i = 0; i < 100; i++)
            {
                pair.DownButton();
            }
            Assert.That(pair.Value.ToSize(), Is.EqualTo(new Size(10, 50)));

            // Narrowing the bounds pulls the value in with them.
            pair.Maximum = 30;
            // MaximumOfSmallerValue drops from 40 to 30 to stay within Maximum, and the bigger
            // value drops from 50 to 30.
            Assert.That(pair.MaximumOfSmallerValue, Is.EqualTo(30));
            Assert.That(pair.Value.ToSize(), Is.EqualTo(new Size(10, 30)));
            // MinimumOfBiggerValue rises from 20 to 25, and the smaller value rises from 10 to 25.
            pair.Minimum = 25;
            Assert.That(pair.MinimumOfBiggerValue, Is.EqualTo(25));
            Assert.That(pair.Value.ToSize(), Is.EqualTo(new Size(25, 30)));
            Assert.That(pair.Text, Is.EqualTo("25/30"));
        }

        [Test]
        public void FormMessagesRedirector_SendsMouseWheelToControlUnderCursor()
        {
            var focused = new NumericUpDown { Location = new Point(10, 10), Maximum = 1000, Value = 500 };
            var hovered = new NumericUpDown { Location = new Point(300, 10), Maximum = 1000, Value = 500 };
            _form.Controls.Add(focused);
            _form.Controls.Add(hovered);
            ShowForm();
            focused.Focus();
            // Focus stays on one control while the cursor rests over the other.
            Cursor.Position = hovered.PointToScreen(new Point(hovered.Width / 2, hovered.Height / 2));
            Application.DoEvents();

            // One notch up, as the focused control receives it.
            var message = Message.Create(focused.Handle, 0x020A, (IntPtr)(120 << 16), IntPtr.Zero);
            // True means the filter swallows the message. The hovered control reacts later, so the
            // loop polls for up to 50 × 20 ms = 1 s.
            bool blocked = new FormMessagesRedirector().PreFilterMessage(ref message);
            for (int i = 0; i < 50 && hovered.Value == 500; i++)
            {
                Thread.Sleep(20);
                Application.DoEvents();
            }

            Assert.That(blocked, Is.True);
            // One notch moves the value by one Increment; the focused control must not change.
            Assert.That(hovered.Value, Is.EqualTo(501));
            Assert.That(focused.Value, Is.EqualTo(500));
        }

        [Test]
        public void RangeSlider_ValueDragsTheRangeByMoreThanItsWidth()
        {
            using (var slider = new RangeSlider { IsRangeDefinedBySlider = true })
            {
                // The range 20–40 is 20 wide. Value 70 lies 30 past its end, and the range moves
                // so that it is centred on 70: 60–80.
                slider.RangeEnd = 40;
                slider.RangeStart = 20;

                slider.Value = 70;

                Assert.That(new[] { slider.RangeStart, slider.RangeEnd, slider.Value }, Is.EqualTo(new[] { 60, 80, 70 }));
            }
        }

        [Test]
        public void MutualGroupProbeButtons_ClickChecksOnlyTheClickedButton()
        {
            var a = new ToolStripButton("a") { CheckOnClick = true };
            var b = new ToolStripButton("b") { CheckOnClick = true };
            var group = new MutualGroupProbeButtons(a, b);
            int changes = 0;
            group.CheckedChanged += (s, e) => changes++;

            a.PerformClick();
            b.PerformClick();

            Assert.That(group.SelectedItem, Is.SameAs(b));
            Assert.That(a.Checked, Is.False);
            Assert.That(b.Checked, Is.True);
            // Each click raises CheckedChanged exactly once, even the second click, which also
            // unchecks a.
            Assert.That(changes, Is.EqualTo(2));

            group.UncheckAll();
            Assert.That(group.SelectedItem, Is.Null);
            Assert.That(group.Items.Any(item => item.Checked), Is.False);
        }
    }
}
